/*
 * Describes one book entry as a protobuf-net message, used as the element type of
 * Api_Bookshelf.item, with rpid and bookid required and ten optional fields. Several members
 * repeat those of Api_BookInfo under different field numbers: bookStatus, for example, is 4 here
 * and 8 there. Bytes written for one type must therefore not be read as the other. No constructor
 * is declared, so the compiler's parameterless one is what the serializer uses.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;


}
namespace Qualarel.Api.Entity {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookItem")]
    public class Api_BookItem : global::ProtoBuf.IExtensible
    {
        private int _rpid;
        private int _bookid;
        private string _bookName = "";
        private int _bookStatus;
        private string _updateTime = "";
        private int _authorid;
        private string _authorName = "";
        private int _bookFormat;
        private string _performer = "";
        private int _auditstatus;
        private int _resVersion;
        /// <summary>
        /// The only long member here. It starts at 0, is written as a varint and so holds values up
        /// to 2^63−1 without loss.
        /// </summary>
        private long _updatetsForCmp;
        private global::ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// Required, so rpid is written on every serialization, even as 0, under key byte 8.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="rpid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return this._rpid; }
            set { this._rpid = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired=true, Name="bookid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return this._bookid; }
            set { this._bookid = value; }
        }

        /// <summary>
        /// Optional strings such as bookName start as "" and are skipped on write while empty, so a
        /// missing field reads back as "" rather than null.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="bookName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string bookName
        {
            get { return this._bookName; }
            set { this._bookName = value; }
        }

        /// <summary>
        /// At field 4, bookStatus has key byte 32. It is omitted when 0, so a reader cannot tell a
        /// sent 0 from an absent field.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(4, IsRequired=false, Name="bookStatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookStatus
        {
            get { return this._bookStatus; }
            set { this._bookStatus = value; }
        }

        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="updateTime", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }

        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(6, IsRequired=false, Name="authorid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int authorid
        {
            get { return this._authorid; }
            set { this._authorid = value; }
        }

        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(7, IsRequired=false, Name="authorName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string authorName
        {
            get { return this._authorName; }
            set { this._authorName = value; }
        }

        /// <summary>
        /// bookFormat and performer are a plain int and a plain string; nothing in this class ties
        /// a performer value to any particular bookFormat.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(8, IsRequired=false, Name="bookFormat", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookFormat
        {
            get { return this._bookFormat; }
            set { this._bookFormat = value; }
        }

        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(9, IsRequired=false, Name="performer", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string performer
        {
            get { return this._performer; }
            set { this._performer = value; }
        }

        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(10, IsRequired=false, Name="auditstatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int auditstatus
        {
            get { return this._auditstatus; }
            set { this._auditstatus = value; }
        }

        /// <summary>
        /// An int with no range check; any value round-trips, and a negative one costs ten bytes
        /// under TwosComplement.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(11, IsRequired=false, Name="resVersion", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int resVersion
        {
            get { return this._resVersion; }
            set { this._resVersion = value; }
        }

        /// <summary>
        /// As a long varint, 1,000,000,000,000 needs 40 bits and therefore six bytes, while any
        /// negative value takes ten.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((long) 0), global::ProtoBuf.ProtoMember(12, IsRequired=false, Name="updatetsForCmp", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long updatetsForCmp
        {
            get { return this._updatetsForCmp; }
            set { this._updatetsForCmp = value; }
        }

        /// <summary>
        /// Gives the serializer a place to keep unknown fields: the store is created only when
        /// createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
