/*
 * Wraps one optional string at protobuf-net tag 1. It starts as "" and, matching its DefaultValue,
 * an empty string is not written, so an empty str and an absent one both read back as "".
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_StringResponse")]
    public class Api_StringResponse : IExtensible
    {
        private string _str = "";
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"str", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string str
        {
            get { return _str; }
            set { _str = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
