/*
 * Holds a pair of integers, rpid and bookid, as a protobuf-net message with two optional varint
 * fields. Unknown fields read from the wire are kept in an extension object, so they survive a
 * later write.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_BookID")]
    public class Api_BookID : global::ProtoBuf.IExtensible
    {
        private int _rpid;
        private int _bookid;
        private global::ProtoBuf.IExtension extensionObject;
        public Api_BookID() { }
        /// <summary>
        /// A zero rpid equals the declared default, so it is left out of the output and reads back
        /// as 0. The value 5 encodes as key byte 8 followed by the byte 5.
        /// </summary>
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(1, IsRequired=false, Name="rpid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return this._rpid; }
            set { this._rpid = value; }
        }
        [global::System.ComponentModel.DefaultValue((int) 0), global::ProtoBuf.ProtoMember(2, IsRequired=false, Name="bookid", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return this._bookid; }
            set { this._bookid = value; }
        }
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
