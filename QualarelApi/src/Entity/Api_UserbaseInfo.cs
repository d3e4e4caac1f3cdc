/*
 * Carries a protobuf-net message of thirteen tags, in which tags 1 to 6 and 10 are required and
 * the rest are optional with defaults. The required strings start null and the optional strings
 * start "". The int and bool fields start at 0 and false, which match the defaults that let
 * protobuf-net skip the optional ones on write.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_UserbaseInfo")]
    [Serializable()]
    public class Api_UserbaseInfo : ProtoBuf.IExtensible
    {
        /// <summary>
        /// pt, sdid, nickname and createts have no initializer, so they are null on a fresh
        /// instance and remain null if their tag is absent from the input.
        /// </summary>
        private string _pt;

        private string _sdid;

        private string _nickname;

        private bool _cannicknamemodified;

        private string _createts;

        private string _headurl = "";

        /// <summary>
        /// balance and couponamount are required, so they are written even when 0, unlike level,
        /// which is skipped at 0.
        /// </summary>
        private int _balance;

        private int _level;

        private string _leveldesc = "";

        private int _couponamount;

        private bool _issdoactive;

        private bool _issdlactive;

        private bool _isuploadhead;
        private ProtoBuf.IExtension extensionObject;

        public Api_UserbaseInfo() { }

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"pt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string pt
        {
            get { return _pt; }
            set { _pt = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string sdid
        {
            get { return _sdid; }
            set { _sdid = value; }
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"nickname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        /// <summary>
        /// This is a required bool, written as a varint 0 or 1 even when false.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"cannicknamemodified", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool cannicknamemodified
        {
            get { return _cannicknamemodified; }
            set { _cannicknamemodified = value; }
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"createts", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string createts
        {
            get { return _createts; }
            set { _createts = value; }
        }

        /// <summary>
        /// headurl uses tag 7 but is declared before balance, which uses tag 6. The tag number
        /// alone identifies it on the wire, so source order can be rearranged freely, but changing
        /// the number would break data already encoded.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"headurl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string headurl
        {
            get { return _headurl; }
            set { _headurl = value; }
        }

        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"balance", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        /// <summary>
        /// level and leveldesc are independent fields, and nothing here keeps them consistent with
        /// each other.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"leveldesc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string leveldesc
        {
            get { return _leveldesc; }
            set { _leveldesc = value; }
        }

        [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"couponamount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int couponamount
        {
            get { return _couponamount; }
            set { _couponamount = value; }
        }

        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"issdoactive", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool issdoactive
        {
            get { return _issdoactive; }
            set { _issdoactive = value; }
        }

        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"issdlactive", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool issdlactive
        {
            get { return _issdlactive; }
            set { _issdlactive = value; }
        }

        /// <summary>
        /// DefaultValue(false) equals the default(bool) used on the other optional bools, so false
        /// is skipped here too.
        /// </summary>
        [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"isuploadhead", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(false)]
        public bool isuploadhead
        {
            get { return _isuploadhead; }
            set { _isuploadhead = value; }
        }

        /// <summary>
        /// Gives protobuf-net the store for tags outside 1 to 13; with createIfMissing false it may
        /// return null.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
