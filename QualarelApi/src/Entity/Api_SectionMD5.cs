/*
 * Holds four optional values for protobuf-net: three ints (rpid, bookid, chpcount) at tags 1 to 3
 * and the string md5str at tag 4. Each begins at its DefaultValue and is omitted on write while it
 * holds it, so a zero id or count reads back the same as an absent one. Nothing here computes or
 * checks md5str; it is carried as given.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_SectionMD5")]
    public class Api_SectionMD5 : IExtensible
    {
        private int _rpid = default(int);
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int rpid
        {
            get { return _rpid; }
            set { _rpid = value; }
        }
        private int _bookid = default(int);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int bookid
        {
            get { return _bookid; }
            set { _bookid = value; }
        }
        /// <summary>
        /// chpcount uses TwosComplement varint encoding, so a small count takes one byte while a
        /// negative count would take ten.
        /// </summary>
        private int _chpcount = default(int);
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"chpcount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int chpcount
        {
            get { return _chpcount; }
            set { _chpcount = value; }
        }
        private string _md5str = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"md5str", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string md5str
        {
            get { return _md5str; }
            set { _md5str = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
