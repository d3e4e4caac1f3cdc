/*
 * Carries a protobuf-net message of two required integer ids plus optional name, status, category,
 * description and price fields. The properties only store and return values, and protobuf-net
 * reads the attributes to decide tags, encodings and which values to skip. Unknown tags are kept
 * in the extension object.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_TopListBook")]
    [Serializable()]
    public class Api_TopListBook : ProtoBuf.IExtensible
    {
        private int _rpid;

        private int _bookid;

        private string _bookname = "";

        private string _authorname = "";

        private int _bookstatus;

        private string _clcategoryname = "";

        private string _desc = "";

        private int _price;

        /// <summary>
        /// The field is initialized to -1 to match DefaultValue(-1) on originalprice, so -1 is not
        /// written and an absent tag 9 reads back as -1, while 0 is an ordinary value that is
        /// written. If the initializer and the attribute ever differ, a value equal to the
        /// attribute would be skipped on write and come back as the initializer.
        /// </summary>
        private int _originalprice = -1;
        private ProtoBuf.IExtension extensionObject;

        public Api_TopListBook() { }

        /// <summary>
        /// IsRequired = true makes protobuf-net write tag 1 even when rpid is 0, because there is
        /// no DefaultValue to match and skip.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return _rpid; }
            set { _rpid = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return _bookid; }
            set { _bookid = value; }
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"bookname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bookname
        {
            get { return _bookname; }
            set { _bookname = value; }
        }

        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"authorname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string authorname
        {
            get { return _authorname; }
            set { _authorname = value; }
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"bookstatus", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int bookstatus
        {
            get { return _bookstatus; }
            set { _bookstatus = value; }
        }

        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"clcategoryname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string clcategoryname
        {
            get { return _clcategoryname; }
            set { _clcategoryname = value; }
        }

        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        /// <summary>
        /// price defaults to 0, so a price of 0 is omitted, whereas originalprice is skipped only
        /// at -1 and a 0 there is written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int price
        {
            get { return _price; }
            set { _price = value; }
        }

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"originalprice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(-1)]
        public int originalprice
        {
            get { return _originalprice; }
            set { _originalprice = value; }
        }

        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
