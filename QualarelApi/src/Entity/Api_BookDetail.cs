/*
 * Protobuf-net contract for one book record with 43 members, tags 1 through 43. Only rpid and
 * bookid are required. Every other member is optional and carries a DefaultValue, so a value equal
 * to that default is left off the wire and the reader falls back to the field initializer. String
 * fields start as empty text, so a missing string arrives as empty rather than null. The class
 * does no checks or conversions; it is plain storage that the serializer fills and reads through
 * the public properties.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [Serializable, ProtoBuf.ProtoContract(Name = @"Api_BookDetail")]
    public class Api_BookDetail : global::ProtoBuf.IExtensible
    {

        /// <summary>
        /// Tag 1, required: written on every serialization even when 0, as a plain varint, so a
        /// negative id costs ten bytes.
        /// </summary>
        private int _rpid;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return _rpid; }
            set { _rpid = value; }
        }
        private int _bookid;

        /// <summary>
        /// Tag 2 is the second required member; rpid and bookid are the only ones serialized
        /// whatever their value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return _bookid; }
            set { _bookid = value; }
        }
        /// <summary>
        /// Initialized to match its DefaultValue, so a name the peer leaves out stays empty text
        /// after reading.
        /// </summary>
        private string _bookName = "";


        /// <summary>
        /// DefaultValue("") tells the serializer that empty text is the default, so an empty name
        /// costs no bytes.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"bookName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string bookName
        {
            get { return _bookName; }
            set { _bookName = value; }
        }
        private string _description = "";

        /// <summary>
        /// Length-delimited UTF-8 text at tag 4; the class imposes no length limit.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"description", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }
        private int _authorid;

        /// <summary>
        /// Optional int at tag 5: 0 is treated as the default and omitted, so a reader cannot tell
        /// a zero id from no id.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"authorid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int authorid
        {
            get { return _authorid; }
            set { _authorid = value; }
        }
        private string _authorName = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"authorName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string authorName
        {
            get { return _authorName; }
            set { _authorName = value; }
        }
        private string _updateTime = "";

        /// <summary>
        /// Time kept as text; nothing here parses it, so its format is whatever the sender
        /// produced.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"updateTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string updateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }
        private int _bookType;

        /// <summary>
        /// Tag 8, optional varint; this class gives its numbers no meaning and accepts any int.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"bookType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookType
        {
            get { return _bookType; }
            set { _bookType = value; }
        }
        private string _billingType = "";

        /// <summary>
        /// billingType is a string while bookType is an int; both travel as sent, unchecked.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"billingType", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string billingType
        {
            get { return _billingType; }
            set { _billingType = value; }
        }
        /// <summary>
        /// The explicit default(int) initializer is the same as leaving it out; it keeps the field
        /// in step with its DefaultValue.
        /// </summary>
        private int _bookFormat = default(int);

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"bookFormat", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookFormat
        {
            get { return _bookFormat; }
            set { _bookFormat = value; }
        }
        private int _bookStatus = default(int);

        /// <summary>
        /// Status ints at tags 11 and 12 are stored as received; no set of allowed values is
        /// enforced.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"bookStatus", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookStatus
        {
            get { return _bookStatus; }
            set { _bookStatus = value; }
        }
        private int _auditStatus;

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"auditStatus", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int auditStatus
        {
            get { return _auditStatus; }
            set { _auditStatus = value; }
        }
        private int _originalPrice;

        /// <summary>
        /// No scaling or rounding is applied here; the int is stored exactly as received.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"originalPrice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int originalPrice
        {
            get { return _originalPrice; }
            set { _originalPrice = value; }
        }
        private int _unitPrice = default(int);

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name=@"unitPrice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int unitPrice
        {
            get { return _unitPrice; }
            set { _unitPrice = value; }
        }
        private int _categoryid;

        /// <summary>
        /// Optional category id at tag 15; 0 doubles as absent.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"categoryid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int categoryid
        {
            get { return _categoryid; }
            set { _categoryid = value; }
        }
        private int _lastUpdateChapterid = default(int);

        /// <summary>
        /// Tags 16 to 18 and 19 to 21 form two parallel id/name/time triples; each member is
        /// independent on the wire, so one can arrive without the others.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name=@"lastUpdateChapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lastUpdateChapterid
        {
            get { return _lastUpdateChapterid; }
            set { _lastUpdateChapterid = value; }
        }
        private string _lastUpdateChapterName = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"lastUpdateChapterName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string lastUpdateChapterName
        {
            get { return _lastUpdateChapterName; }
            set { _lastUpdateChapterName = value; }
        }
        private string _lastUpdateChapterTime = "";

        /// <summary>
        /// Same text-time convention as updateTime; no parsing or time zone handling is done here.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"lastUpdateChapterTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string lastUpdateChapterTime
        {
            get { return _lastUpdateChapterTime; }
            set { _lastUpdateChapterTime = value; }
        }
        private int _lastUpdateVipChapterid;

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"lastUpdateVipChapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lastUpdateVipChapterid
        {
            get { return _lastUpdateVipChapterid; }
            set { _lastUpdateVipChapterid = value; }
        }
        private string _lastUpdateVipChapterName = "";

        /// <summary>
        /// Counterparts of tags 16 to 18 at tags 19 to 21, encoded the same way.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"lastUpdateVipChapterName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string lastUpdateVipChapterName
        {
            get { return _lastUpdateVipChapterName; }
            set { _lastUpdateVipChapterName = value; }
        }
        private string _lastUpdateVipChapterTime = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"lastUpdateVipChapterTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string lastUpdateVipChapterTime
        {
            get { return _lastUpdateVipChapterTime; }
            set { _lastUpdateVipChapterTime = value; }
        }
        private int _isVip = default(int);

        /// <summary>
        /// Held as an int rather than a bool, so values other than 0 and 1 pass through unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name=@"isVip", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int isVip
        {
            get { return _isVip; }
            set { _isVip = value; }
        }
        private string _editorWords = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"editorWords", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string editorWords
        {
            get { return _editorWords; }
            set { _editorWords = value; }
        }
        private int _recommentCount = default(int);

        /// <summary>
        /// Counters at tags 24 to 28 are 32-bit; a value above int.MaxValue cannot be held by this
        /// class.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name=@"recommentCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int recommentCount
        {
            get { return _recommentCount; }
            set { _recommentCount = value; }
        }
        private int _clickCount;

        /// <summary>
        /// clickCount has no explicit initializer but starts at 0 like the others; the difference
        /// from the default(int) fields has no effect.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(25, IsRequired = false, Name = @"clickCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int clickCount
        {
            get { return _clickCount; }
            set { _clickCount = value; }
        }
        private int _collectCount = default(int);

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(26, IsRequired = false, Name=@"collectCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int collectCount
        {
            get { return _collectCount; }
            set { _collectCount = value; }
        }
        private int _wordsCount;

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(27, IsRequired = false, Name = @"wordsCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int wordsCount
        {
            get { return _wordsCount; }
            set { _wordsCount = value; }
        }
        private int _chapterCount = default(int);

        /// <summary>
        /// chapterCount is a plain member; nothing here counts chapters or checks it against the
        /// chapter ids above.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(28, IsRequired = false, Name=@"chapterCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int chapterCount
        {
            get { return _chapterCount; }
            set { _chapterCount = value; }
        }
        private long _lastChapterInsertTag = default(long);

        /// <summary>
        /// Tags 29 and 30 are 64-bit varints; as with the ints, 0 is the default and is not
        /// written.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::ProtoBuf.ProtoMember(29, IsRequired = false, Name=@"lastChapterInsertTag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long lastChapterInsertTag
        {
            get { return _lastChapterInsertTag; }
            set { _lastChapterInsertTag = value; }
        }
        private long _lastChapterUpdateTag = default(long);

        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::ProtoBuf.ProtoMember(30, IsRequired = false, Name=@"lastChapterUpdateTag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long lastChapterUpdateTag
        {
            get { return _lastChapterUpdateTag; }
            set { _lastChapterUpdateTag = value; }
        }
        private string _chapterTag = "";

        /// <summary>
        /// String at tag 31, separate from the numeric tags at 29 and 30; the class does not relate
        /// them.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(31, IsRequired = false, Name = @"chapterTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string chapterTag
        {
            get { return _chapterTag; }
            set { _chapterTag = value; }
        }
        private int _promotionType;

        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(32, IsRequired = false, Name = @"promotionType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int promotionType
        {
            get { return _promotionType; }
            set { _promotionType = value; }
        }
        private int _price;

        /// <summary>
        /// price at tag 33 sits beside originalPrice and unitPrice; the class keeps all three
        /// without relating or validating them.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(33, IsRequired = false, Name = @"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int price
        {
            get { return _price; }
            set { _price = value; }
        }
        private string _promotionStart = "";

        /// <summary>
        /// Promotion start and end are plain strings; nothing checks that start precedes end.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(34, IsRequired = false, Name = @"promotionStart", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string promotionStart
        {
            get { return _promotionStart; }
            set { _promotionStart = value; }
        }
        private string _promotionEnd = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(35, IsRequired = false, Name = @"promotionEnd", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string promotionEnd
        {
            get { return _promotionEnd; }
            set { _promotionEnd = value; }
        }
        private string _appleProductid = "";

        /// <summary>
        /// Text at tag 36, empty when the peer leaves it out.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(36, IsRequired = false, Name = @"appleProductid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string appleProductid
        {
            get { return _appleProductid; }
            set { _appleProductid = value; }
        }
        private string _categoryName = "";

        /// <summary>
        /// categoryName and categoryPath are independent of categoryid; the class never derives one
        /// from another.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(37, IsRequired = false, Name = @"categoryName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string categoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }
        private string _categoryPath = "";

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(38, IsRequired = false, Name = @"categoryPath", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string categoryPath
        {
            get { return _categoryPath; }
            set { _categoryPath = value; }
        }
        private double _rate;

        [global::System.ComponentModel.DefaultValue(default(double))]
        [global::ProtoBuf.ProtoMember(39, IsRequired = false, Name = @"rate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public double rate
        {
            get { return _rate; }
            set { _rate = value; }
        }
        private int _rateNum;

        /// <summary>
        /// Count at tag 40, optional like the rest; zero is never put on the wire.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(40, IsRequired = false, Name = @"rateNum", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int rateNum
        {
            get { return _rateNum; }
            set { _rateNum = value; }
        }
        private string _lastChapterInsertTimeStr = "";

        /// <summary>
        /// A text form beside the numeric tag 29; both are sent if set, and nothing keeps them
        /// consistent.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(41, IsRequired = false, Name = @"lastChapterInsertTimeStr", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string lastChapterInsertTimeStr
        {
            get { return _lastChapterInsertTimeStr; }
            set { _lastChapterInsertTimeStr = value; }
        }
        private string _recommendReason = "";

        /// <summary>
        /// Text at tag 42, left as empty text when absent on the wire.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(42, IsRequired = false, Name = @"recommendReason", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string recommendReason
        {
            get { return _recommendReason; }
            set { _recommendReason = value; }
        }
        private int _duration;

        /// <summary>
        /// Tag 43 is the highest in use; a new member needs a fresh tag number, since existing
        /// peers would read a reused one as the old member.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(default(int))]
        [global::ProtoBuf.ProtoMember(43, IsRequired = false, Name = @"duration", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        /// <summary>
        /// Holds fields with tags this class does not declare, so data from a newer peer survives
        /// deserialize and re-serialize.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Explicit IExtensible member that lets protobuf-net create the extension store on demand
        /// when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
