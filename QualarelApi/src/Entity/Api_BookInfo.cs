/*
 * Describes one book as a protobuf-net message of 28 numbered fields, where only rpid and bookid
 * are required. Every other field is optional, with a DefaultValue that matches its initial value.
 * Because each string starts as "" and each number as 0, a reader that receives only the two
 * required fields still gets an object with no null strings. The serializer reads and writes the
 * properties through their ProtoMember numbers. A new member needs a number not used here, and
 * changing an existing number breaks bytes already written with the old one.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookInfo")]
    public class Api_BookInfo : global::ProtoBuf.IExtensible
    {
        private int _rpid;
        private int _bookid;
        /// <summary>
        /// String backing fields start as "" rather than null, matching the DefaultValue("") on
        /// their properties. An unset string is therefore omitted on write and comes back as empty
        /// instead of null when the field is absent.
        /// </summary>
        private string _bookName = "";
        private int _authorid;
        private string _authorName = "";
        private string _editorWords = "";
        private string _description = "";
        private int _bookStatus;
        private string _lastUpdateChapterName = "";
        private string _updateTime = "";
        private int _isVip;
        private int _price;
        private int _originalPrice;
        private string _billingtype = "";
        private int _promotionType;
        private string _promotionStart = "";
        private string _promotionEnd = "";
        private double _rate;
        private int _rateNum;
        private int _collectCount;
        private int _wordsCount;
        private string _appleProductid = "";
        private int _categoryid;
        private string _categoryName = "";
        private string _lastChapterInsertTimeStr = "";
        private string _recommendReason = "";
        private int _duration;
        private int _auditstatus;
        /// <summary>
        /// Store for fields the serializer meets on read but has no member for; it stays null until
        /// GetExtensionObject is asked to create it.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Parameterless constructor the serializer uses to create an instance before it assigns
        /// the fields read from the wire.
        /// </summary>
        public Api_BookInfo() { }
        /// <summary>
        /// Required, so rpid is written on every serialization even when it is 0. As field 1 with
        /// varint wire type, its key is the single byte 8.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="rpid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return this._rpid; }
            set { this._rpid = value; }
        }
        /// <summary>
        /// Also required, with key byte 16 for field 2. A negative bookid such as -1 takes ten
        /// bytes, because TwosComplement writes a plain varint, not a zigzag one.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired=true, Name="bookid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return this._bookid; }
            set { this._bookid = value; }
        }
        /// <summary>
        /// Field 3 is length-delimited with key byte 26. "Hello" would be written as 26, then 5,
        /// then its five UTF-8 bytes, while "" matches the default and is skipped entirely.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="bookName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string bookName
        {
            get { return this._bookName; }
            set { this._bookName = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(4, IsRequired=false, Name="authorid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int authorid
        {
            get { return this._authorid; }
            set { this._authorid = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="authorName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string authorName
        {
            get { return this._authorName; }
            set { this._authorName = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(6, IsRequired=false, Name="editorWords", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string editorWords
        {
            get { return this._editorWords; }
            set { this._editorWords = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(7, IsRequired=false, Name="description", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        /// <summary>
        /// Stored as a raw int, so any status value round-trips unchanged; 0 is the one value never
        /// written.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(8, IsRequired=false, Name="bookStatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookStatus
        {
            get { return this._bookStatus; }
            set { this._bookStatus = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(9, IsRequired=false, Name="lastUpdateChapterName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string lastUpdateChapterName
        {
            get { return this._lastUpdateChapterName; }
            set { this._lastUpdateChapterName = value; }
        }
        /// <summary>
        /// Kept as text: nothing here parses or validates the time format, so whatever string the
        /// sender used comes back unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(10, IsRequired=false, Name="updateTime", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }
        /// <summary>
        /// isVip is an int, not a bool: any nonzero value is written and read back exactly, and 0
        /// is left out.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(11, IsRequired=false, Name="isVip", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int isVip
        {
            get { return this._isVip; }
            set { this._isVip = value; }
        }
        /// <summary>
        /// price and originalPrice are independent ints; nothing in this class relates one to the
        /// other or checks their range.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(12, IsRequired=false, Name="price", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int price
        {
            get { return this._price; }
            set { this._price = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(13, IsRequired=false, Name="originalPrice", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int originalPrice
        {
            get { return this._originalPrice; }
            set { this._originalPrice = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(14, IsRequired=false, Name="billingtype", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string billingtype
        {
            get { return this._billingtype; }
            set { this._billingtype = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(15, IsRequired=false, Name="promotionType", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int promotionType
        {
            get { return this._promotionType; }
            set { this._promotionType = value; }
        }
        /// <summary>
        /// From this field on, each key needs two varint bytes. promotionStart is field 16 and
        /// length-delimited, so its key 130 encodes as the bytes 130 and 1, whereas field 15 above
        /// still fits in the single byte 120.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(16, IsRequired=false, Name="promotionStart", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string promotionStart
        {
            get { return this._promotionStart; }
            set { this._promotionStart = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(17, IsRequired=false, Name="promotionEnd", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string promotionEnd
        {
            get { return this._promotionEnd; }
            set { this._promotionEnd = value; }
        }
        /// <summary>
        /// The only floating-point member. A rate of exactly 0.0 equals the declared default and is
        /// not written; any other value is.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(double)), global::ProtoBuf.ProtoMember(18, IsRequired=false, Name="rate", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public double rate
        {
            get { return this._rate; }
            set { this._rate = value; }
        }
        /// <summary>
        /// rateNum, collectCount and wordsCount are plain ints, so they top out at 2,147,483,647
        /// and are not checked for negatives here.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(19, IsRequired=false, Name="rateNum", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int rateNum
        {
            get { return this._rateNum; }
            set { this._rateNum = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(20, IsRequired=false, Name="collectCount", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int collectCount
        {
            get { return this._collectCount; }
            set { this._collectCount = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(21, IsRequired=false, Name="wordsCount", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int wordsCount
        {
            get { return this._wordsCount; }
            set { this._wordsCount = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(22, IsRequired=false, Name="appleProductid", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string appleProductid
        {
            get { return this._appleProductid; }
            set { this._appleProductid = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(23, IsRequired=false, Name="categoryid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int categoryid
        {
            get { return this._categoryid; }
            set { this._categoryid = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(24, IsRequired=false, Name="categoryName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string categoryName
        {
            get { return this._categoryName; }
            set { this._categoryName = value; }
        }
        /// <summary>
        /// A second text timestamp, separate from updateTime in field 10; this class does not keep
        /// the two in step.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(25, IsRequired=false, Name="lastChapterInsertTimeStr", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string lastChapterInsertTimeStr
        {
            get { return this._lastChapterInsertTimeStr; }
            set { this._lastChapterInsertTimeStr = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(26, IsRequired=false, Name="recommendReason", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string recommendReason
        {
            get { return this._recommendReason; }
            set { this._recommendReason = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(27, IsRequired=false, Name="duration", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int duration
        {
            get { return this._duration; }
            set { this._duration = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(28, IsRequired=false, Name="auditstatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int auditstatus
        {
            get { return this._auditstatus; }
            set { this._auditstatus = value; }
        }
        /// <summary>
        /// Extensible.GetExtensionObject creates the store in extensionObject only when
        /// createIfMissing is true, and otherwise returns what is there, possibly null. Through
        /// this the serializer keeps fields it has no member for and writes them out again.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

}
