/*
 * Carries one protobuf-net message of integer ids, type codes and prices next to text and image
 * URL strings, each bound to a fixed wire tag. The properties only store and return their backing
 * fields, and the attributes decide tags, encodings and which values are skipped. A value equal to
 * its declared default is left out of the output, and a missing tag reads back as that same
 * default. Tags this class does not declare are kept in the extension object, so they survive a
 * read followed by a write.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    /// <summary>
    /// The contract name is used when protobuf-net describes the message as a schema, but the
    /// binary form carries only tag numbers, so renaming this class or its properties does not
    /// change the encoded bytes.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = "Api_TipsInfo")]
    [Serializable()]
    public class Api_TipsInfo : ProtoBuf.IExtensible
    {
        /// <summary>
        /// The integer backing fields have no initializer, so they start at 0, which matches every
        /// DefaultValue(default(int)) below; an int of 0 is therefore not written, and an absent
        /// tag reads back as 0.
        /// </summary>
        private int _recomType;
        private int _id;
        private int _recomBook;
        private int _bookid;
        private int _rpid;
        private int _authorid;
        private int _bookListid;
        private int _originalPrice;
        private int _currentPrice;
        private int _promotionType;
        /// <summary>
        /// Holds the tags this class does not declare, captured while reading and emitted again
        /// while writing; it stays null until a store is requested with createIfMissing set.
        /// </summary>
        private ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// protobuf-net needs a parameterless constructor to create the instance before filling in
        /// the fields it reads; the field initializers run here, which is why absent string tags
        /// end up as "" rather than null.
        /// </summary>
        public Api_TipsInfo() { }


        /// <summary>
        /// TwosComplement writes the int as a plain varint: values from 0 to 127 take one byte,
        /// while a negative value such as -1 is sign-extended to 64 bits and takes ten bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"recomType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int recomType
        {
            get { return _recomType; }
            set { _recomType = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The string fields start as "" to match DefaultValue(""), so an empty string is not
        /// written. A message without tag 3 reads back as "". Setting null also skips the tag, and
        /// the value then comes back as "" rather than null.
        /// </summary>
        private string _imageUrl = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"imageUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        private string _bigImageUrlForIphone = "";
        /// <summary>
        /// Tags 14 to 16 sit between tags 3 and 4 in the source, but the number, not the position,
        /// identifies the field on the wire. Renumbering them to follow declaration order would
        /// break data already encoded.
        /// </summary>
        [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"bigImageUrlForIphone", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bigImageUrlForIphone
        {
            get { return _bigImageUrlForIphone; }
            set { _bigImageUrlForIphone = value; }
        }

        private string _imageUrlForIpad = "";
        [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"imageUrlForIpad", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string imageUrlForIpad
        {
            get { return _imageUrlForIpad; }
            set { _imageUrlForIpad = value; }
        }

        private string _bigImageUrlForIpad = "";
        [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"bigImageUrlForIpad", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bigImageUrlForIpad
        {
            get { return _bigImageUrlForIpad; }
            set { _bigImageUrlForIpad = value; }
        }

        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"recomBook", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int recomBook
        {
            get { return _recomBook; }
            set { _recomBook = value; }
        }

        private string _title = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"title", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _desription = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"desription", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string desription
        {
            get { return _desription; }
            set { _desription = value; }
        }

        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int bookid
        {
            get { return _bookid; }
            set { _bookid = value; }
        }

        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int rpid
        {
            get { return _rpid; }
            set { _rpid = value; }
        }

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"authorid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int authorid
        {
            get { return _authorid; }
            set { _authorid = value; }
        }

        private string _authorName = "";
        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"authorName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string authorName
        {
            get { return _authorName; }
            set { _authorName = value; }
        }

        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"bookListid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int bookListid
        {
            get { return _bookListid; }
            set { _bookListid = value; }
        }

        /// <summary>
        /// originalPrice and currentPrice default to 0, so a price of 0 is omitted and cannot be
        /// told apart on read from a message that never set it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"originalPrice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int originalPrice
        {
            get { return _originalPrice; }
            set { _originalPrice = value; }
        }

        [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"currentPrice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int currentPrice
        {
            get { return _currentPrice; }
            set { _currentPrice = value; }
        }

        private string _longDescription = "";
        [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"longDescription", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string longDescription
        {
            get { return _longDescription; }
            set { _longDescription = value; }
        }

        [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"promotionType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int promotionType
        {
            get { return _promotionType; }
            set { _promotionType = value; }
        }

        private string _promotionStart = "";
        /// <summary>
        /// promotionStart and promotionEnd are carried as plain strings; nothing in this class
        /// parses or checks them.
        /// </summary>
        [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"promotionStart", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string promotionStart
        {
            get { return _promotionStart; }
            set { _promotionStart = value; }
        }

        private string _promotionEnd = "";
        [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"promotionEnd", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string promotionEnd
        {
            get { return _promotionEnd; }
            set { _promotionEnd = value; }
        }

        private string _billingtype = "";
        [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"billingtype", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string billingtype
        {
            get { return _billingtype; }
            set { _billingtype = value; }
        }

        private string _link = "";
        [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"link", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string link
        {
            get { return _link; }
            set { _link = value; }
        }

        /// <summary>
        /// This is an explicit IExtensible member. With createIfMissing false it returns the
        /// current store, which may be null. With true it first allocates a store into
        /// extensionObject if none exists.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
