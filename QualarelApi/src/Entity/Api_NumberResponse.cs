/*
 * Carries a single int as protobuf-net tag 1. The value is required, so it is written even when
 * zero, and fields with unknown tags go to the extension object.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_NumberResponse")]
    public class Api_NumberResponse : IExtensible
    {
        private int _value;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int value
        {
            get { return _value; }
            set { _value = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
