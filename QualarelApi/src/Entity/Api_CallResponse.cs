/*
 * Returns a required long systime together with a list of Api_CallStatus results, each written as
 * a separate field-2 entry in list order.
 */
namespace Qualarel.Api.Entity
{
    using global::System;
    using ProtoBuf;
    using System.Collections.Generic;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Api_CallResponse")]
    public class Api_CallResponse : global::ProtoBuf.IExtensible
    {
        private long _systime;
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Readonly and created with the object, so callers add to it rather than replace it. An
        /// empty list writes nothing for field 2.
        /// </summary>
        private readonly List<Api_CallStatus> _response = new List<Api_CallStatus>();
        public Api_CallResponse() { }
        /// <summary>
        /// Required, so systime is written on every serialization, even as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired=true, Name="systime", DataFormat=global::ProtoBuf.DataFormat.TwosComplement)]
        public long systime
        {
            get { return this._systime; }
            set { this._systime = value; }
        }
        [global::ProtoBuf.ProtoMember(2, Name="response", DataFormat=global::ProtoBuf.DataFormat.Default)]
        public List<Api_CallStatus> response
        {
            get { return this._response; }
        }
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
