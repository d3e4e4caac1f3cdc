/*
 * Holds a login reply as a protobuf-net message with eight numbered members, each read and written
 * through a plain property over a private field. The optional strings start as "" and expire
 * starts at 0. Each of these carries a matching DefaultValue, so protobuf-net leaves it off the
 * wire while it still holds that default, and a reader sees "" or 0 either way. The extension list
 * is the only repeated member. Fields with tags this class does not declare are kept in the
 * extension object, so they survive a read followed by a write.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_LoginResponse")]
    public class Api_LoginResponse : IExtensible
    {
        private string _token = "";
        /// <summary>
        /// Tag 1 is this member's identity in the binary format. Renumbering it breaks reading data
        /// written with the old number, while renaming the property does not.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"token", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        private long _expire = default(long);
        /// <summary>
        /// TwosComplement writes expire as a plain varint, so a small positive value takes one or
        /// two bytes and a negative value takes ten.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"expire", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long expire
        {
            get { return _expire; }
            set { _expire = value; }
        }
        private string _sdid = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string sdid
        {
            get { return _sdid; }
            set { _sdid = value; }
        }
        private string _pt = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"pt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string pt
        {
            get { return _pt; }
            set { _pt = value; }
        }
        private string _oauserid = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"oauserid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string oauserid
        {
            get { return _oauserid; }
            set { _oauserid = value; }
        }
        private string _oatoken = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"oatoken", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string oatoken
        {
            get { return _oatoken; }
            set { _oatoken = value; }
        }
        /// <summary>
        /// The list is readonly and has only a getter, so protobuf-net appends each incoming tag-7
        /// item to this existing list instead of replacing it. Merging into an object that already
        /// holds items keeps those items.
        /// </summary>
        private readonly List<Api_ExtensionItem> _extension = new List<Api_ExtensionItem>();
        /// <summary>
        /// There is no DefaultValue or IsRequired here: an empty list writes nothing, and each
        /// element is written as its own tag-7 entry.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, Name = @"extension", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<Api_ExtensionItem> extension
        {
            get { return _extension; }
        }
        private string _nickname = "";
        /// <summary>
        /// nickname takes tag 8, so any new member needs a number not yet used in this class, 9 or
        /// above.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"nickname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }
        /// <summary>
        /// Stays null until protobuf-net asks for it with createIfMissing true, for example when
        /// reading a field whose tag this class does not declare.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// This is an explicit interface member, so it is reachable only through an IExtensible
        /// reference. Extensible.GetExtensionObject creates the store lazily through the ref
        /// parameter.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
