/*
 * Records a reading position as a protobuf-net message. rpid, bookid and chapterid are all
 * required and so always written, while updateTime, chapterName, offset, device and deviceInfo are
 * optional. An offset of 0 and any empty string are left out on write and come back as 0 and "" on
 * read.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookmarkInfo")]
    public class Api_BookmarkInfo : global::ProtoBuf.IExtensible
    {
        private int _rpid;
        private int _bookid;
        private int _chapterid;
        private string _updateTime = "";
        private string _chapterName = "";
        /// <summary>
        /// offset is an int with no bounds check here. A negative value is stored and round-trips,
        /// costing ten bytes under TwosComplement.
        /// </summary>
        private int _offset;
        private string _device = "";
        private string _deviceInfo = "";
        private global::ProtoBuf.IExtension extensionObject;
        public Api_BookmarkInfo() { }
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
        /// The third required field, with key byte 24; a chapterid of 0 is still written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired=true, Name="chapterid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int chapterid
        {
            get { return this._chapterid; }
            set { this._chapterid = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(4, IsRequired=false, Name="updateTime", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="chapterName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string chapterName
        {
            get { return this._chapterName; }
            set { this._chapterName = value; }
        }
        /// <summary>
        /// An offset of 0 matches the default and is omitted, so a position at 0 and an unset
        /// offset look the same to a reader.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(6, IsRequired=false, Name="offset", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int offset
        {
            get { return this._offset; }
            set { this._offset = value; }
        }
        /// <summary>
        /// device and deviceInfo are independent free-form strings; nothing here checks or links
        /// them.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(7, IsRequired=false, Name="device", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string device
        {
            get { return this._device; }
            set { this._device = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(8, IsRequired=false, Name="deviceInfo", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string deviceInfo
        {
            get { return this._deviceInfo; }
            set { this._deviceInfo = value; }
        }
        /// <summary>
        /// The serializer keeps unknown fields here; the store is created only when createIfMissing
        /// is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

}
