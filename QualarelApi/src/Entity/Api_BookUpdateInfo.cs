/*
 * Carries per-book update state as a protobuf-net message. The required rpid and bookid pick the
 * book, and eight optional fields hold two long tags, two strings and four ints. Every optional
 * field is omitted while it holds 0 or "", so a reader cannot tell an explicit zero from an absent
 * one. No constructor is declared; the implicit parameterless one serves the serializer.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookUpdateInfo")]
    public class Api_BookUpdateInfo : global::ProtoBuf.IExtensible
    {
        private int _rpid;
        private int _bookid;
        /// <summary>
        /// The two tags are longs written as varints. Their default of 0 is never sent, and a
        /// negative tag costs ten bytes.
        /// </summary>
        private long _chapterInsertTag;
        private long _chapterUpdateTag;
        private string _updateTime = "";
        private int _newChapterCount;
        private int _auditStatus;
        /// <summary>
        /// chapterTag is a string, separate from the two long tags above; nothing here keeps them
        /// consistent.
        /// </summary>
        private string _chapterTag = "";
        private int _authcount;
        private int _subscribeStatus;
        private global::ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// Required, so it is written even as 0, under key byte 8; bookid follows under key byte
        /// 16.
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
        [global::System.ComponentModel.DefaultValue((long) 0), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="chapterInsertTag", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long chapterInsertTag
        {
            get { return this._chapterInsertTag; }
            set { this._chapterInsertTag = value; }
        }
        [global::System.ComponentModel.DefaultValue((long) 0), global::ProtoBuf.ProtoMember(4, IsRequired=false, Name="chapterUpdateTag", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long chapterUpdateTag
        {
            get { return this._chapterUpdateTag; }
            set { this._chapterUpdateTag = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="updateTime", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }
        /// <summary>
        /// newChapterCount and authcount are plain ints, not derived from the tags; this class does
        /// no counting.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(6, IsRequired=false, Name="newChapterCount", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int newChapterCount
        {
            get { return this._newChapterCount; }
            set { this._newChapterCount = value; }
        }
        /// <summary>
        /// Spelled auditStatus here but auditstatus in the other types. The binary form carries
        /// only the number 7, so the spelling matters just to tools that use the Name.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(7, IsRequired=false, Name="auditStatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int auditStatus
        {
            get { return this._auditStatus; }
            set { this._auditStatus = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(8, IsRequired=false, Name="chapterTag", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string chapterTag
        {
            get { return this._chapterTag; }
            set { this._chapterTag = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(9, IsRequired=false, Name="authcount", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int authcount
        {
            get { return this._authcount; }
            set { this._authcount = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(10, IsRequired=false, Name="subscribeStatus", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int subscribeStatus
        {
            get { return this._subscribeStatus; }
            set { this._subscribeStatus = value; }
        }

        /// <summary>
        /// The extension store is created only when createIfMissing is true, so it stays null until
        /// an unknown field is read.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
