/*
 * Holds one reply as a protobuf-net message: a required commentid at tag 1, an optional replyid at
 * tag 2, and five optional strings at tags 3 to 7. Optional members begin at their DefaultValue (0
 * or "") and are omitted on write while they hold it, so an unset replyid reads back as 0.
 * createts is kept as text and is not parsed here.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_ReplyInfo")]
    public class Api_ReplyInfo : IExtensible
    {
        /// <summary>
        /// commentid has no initializer and no DefaultValue: it is 0 until assigned, and because it
        /// is required that 0 still goes on the wire.
        /// </summary>
        private int _commentid;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"commentid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int commentid
        {
            get { return _commentid; }
            set { _commentid = value; }
        }
        /// <summary>
        /// A replyid of 0 and a missing replyid read back the same, so 0 cannot mark a distinct
        /// reply.
        /// </summary>
        private int _replyid = default(int);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"replyid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int replyid
        {
            get { return _replyid; }
            set { _replyid = value; }
        }
        private string _nickname = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"nickname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }
        private string _content = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"content", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
        private string _createts = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"createts", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string createts
        {
            get { return _createts; }
            set { _createts = value; }
        }
        private string _sdid = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string sdid
        {
            get { return _sdid; }
            set { _sdid = value; }
        }
        private string _pt = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"pt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string pt
        {
            get { return _pt; }
            set { _pt = value; }
        }
        /// <summary>
        /// Store for fields with tags other than 1 to 7, created lazily through the explicit
        /// IExtensible member below.
        /// </summary>
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
