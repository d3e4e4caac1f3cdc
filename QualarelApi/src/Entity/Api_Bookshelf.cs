/*
 * Holds a shelf as a protobuf-net message: a required string sdid, a repeated list of Api_BookItem
 * entries and an optional long updateTag.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;
    using System.Collections.Generic;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_Bookshelf")]
    public class Api_Bookshelf : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Has no initializer, so it is null until set, unlike the "" defaults on the strings in
        /// Api_BookItem.
        /// </summary>
        private string _sdid;
        private long _updateTag;
        private global::ProtoBuf.IExtension extensionObject;

        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="sdid", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string sdid
        {
            get { return this._sdid; }
            set { this._sdid = value; }
        }
        /// <summary>
        /// Created once and exposed without a setter, so the serializer fills it by adding each
        /// item read from field 2. On write, each element goes out as its own field-2 entry, in
        /// list order.
        /// </summary>
        private readonly List<Api_BookItem> _item = new List<Api_BookItem>();
        [global::ProtoBuf.ProtoMember(2, Name="item", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public List<Api_BookItem> item
        {
            get { return this._item; }
        }

        [global::System.ComponentModel.DefaultValue((long) 0), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="updateTag", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long updateTag
        {
            get { return this._updateTag; }
            set { this._updateTag = value; }
        }
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
