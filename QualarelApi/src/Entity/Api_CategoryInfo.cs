/*
 * Describes one category as a protobuf-net message in which categoryid is required. The other five
 * fields are optional and omitted while 0 or "". parentid and level are plain ints with no link
 * checked here. A parentid that names no category, or one equal to categoryid, is stored as given.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_CategoryInfo")]
    public class Api_CategoryInfo : global::ProtoBuf.IExtensible
    {
        private int _categoryid;
        private string _categoryName = "";
        private int _parentid;
        private int _level;
        private int _bookCount;
        private string _categoryPath = "";
        private global::ProtoBuf.IExtension extensionObject;
        public Api_CategoryInfo() { }
        /// <summary>
        /// Required, so categoryid is written even when 0, under key byte 8.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="categoryid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int categoryid
        {
            get { return this._categoryid; }
            set { this._categoryid = value; }
        }
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(2, IsRequired=false, Name="categoryName", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string categoryName
        {
            get { return this._categoryName; }
            set { this._categoryName = value; }
        }
        /// <summary>
        /// A parentid of 0 equals the default and is not written, so a reader cannot tell it from
        /// an absent parent.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="parentid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int parentid
        {
            get { return this._parentid; }
            set { this._parentid = value; }
        }
        /// <summary>
        /// No range check on level: any int, including negatives, round-trips unchanged.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(4, IsRequired=false, Name="level", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int level
        {
            get { return this._level; }
            set { this._level = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="bookCount", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookCount
        {
            get { return this._bookCount; }
            set { this._bookCount = value; }
        }
        /// <summary>
        /// Stored separately from parentid; nothing here builds or checks it against the chain of
        /// parents.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(""), global::ProtoBuf.ProtoMember(6, IsRequired=false, Name="categoryPath", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string categoryPath
        {
            get { return this._categoryPath; }
            set { this._categoryPath = value; }
        }
        /// <summary>
        /// Unknown fields are kept in extensionObject, which is created only when createIfMissing
        /// is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
