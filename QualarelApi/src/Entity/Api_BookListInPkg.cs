/*
 * Wraps a single Api_List_BookInfo together with a long updateTime and an int pkgid in one
 * protobuf-net message.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookListInPkg")]
    public class Api_BookListInPkg : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// booklist starts null, and the serializer writes field 1 only after it has been set.
        /// </summary>
        private Api_List_BookInfo _booklist;
        /// <summary>
        /// A number here, unlike the string updateTime in the other book types, so values cannot be
        /// copied between them without conversion.
        /// </summary>
        private long _updateTime;
        private int _pkgid;
        private global::ProtoBuf.IExtension extensionObject;
        public Api_BookListInPkg() { }
        [global::System.ComponentModel.DefaultValue((string) null), global::ProtoBuf.ProtoMember(1, IsRequired=false, Name="booklist", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public Api_List_BookInfo booklist
        {
            get { return this._booklist; }
            set { this._booklist = value; }
        }
        [global::System.ComponentModel.DefaultValue((long) 0), global::ProtoBuf.ProtoMember(2, IsRequired=false, Name="updateTime", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }
        /// <summary>
        /// pkgid is omitted when 0, like updateTime, so a reader sees 0 for both when they are
        /// absent.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(3, IsRequired=false, Name="pkgid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int pkgid
        {
            get { return this._pkgid; }
            set { this._pkgid = value; }
        }
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
