/*
 * Reports one outcome as a protobuf-net message of four required fields: code, message, start and
 * length. All four are written on every serialization, even when they are zero.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_CallStatus")]
    public class Api_CallStatus : global::ProtoBuf.IExtensible
    {
        private int _code;
        /// <summary>
        /// Has no initializer and starts null, unlike the "" defaults on the optional strings in
        /// the other types.
        /// </summary>
        private string _message;
        private int _start;
        private int _length;
        private global::ProtoBuf.IExtension extensionObject;
        public Api_CallStatus() { }
        /// <summary>
        /// As field 1 with varint wire type, code takes key byte 8. A code of -1 takes ten value
        /// bytes, because TwosComplement writes plain varints.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="code", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int code
        {
            get { return this._code; }
            set { this._code = value; }
        }
        [global::ProtoBuf.ProtoMember(2, IsRequired=true, Name="message", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public string message
        {
            get { return this._message; }
            set { this._message = value; }
        }
        /// <summary>
        /// start and length are ints with no relation enforced here. Either may be negative or
        /// exceed the other, and a negative value costs ten bytes on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired=true, Name="start", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int start
        {
            get { return this._start; }
            set { this._start = value; }
        }
        [global::ProtoBuf.ProtoMember(4, IsRequired=true, Name="length", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public int length
        {
            get { return this._length; }
            set { this._length = value; }
        }
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
