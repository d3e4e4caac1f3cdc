/*
 * Holds a card deposit reply as a protobuf-net message of four optional strings at tags 1 to 4.
 * Each starts as "" and is omitted on write while empty. CardValue and PayValue are strings, so
 * amounts travel as text and nothing here parses them.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    /// <summary>
    /// The contract name differs from the class name. The binary format carries only tag numbers,
    /// so the name shows up only where a schema is produced from these contracts.
    /// </summary>
    [Serializable, ProtoContract(Name = @"Api_MobileDepositResponse")]
    public class Api_SelravikCardDepositResponse : IExtensible
    {
        private string _CardNo = "";
        [ProtoMember(1, IsRequired = false, Name = @"CardNo", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string CardNo
        {
            get { return _CardNo; }
            set { _CardNo = value; }
        }
        private string _CardValue = "";
        [ProtoMember(2, IsRequired = false, Name = @"CardValue", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string CardValue
        {
            get { return _CardValue; }
            set { _CardValue = value; }
        }
        private string _PayType = "";
        [ProtoMember(3, IsRequired = false, Name = @"PayType", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string PayType
        {
            get { return _PayType; }
            set { _PayType = value; }
        }
        private string _PayValue = "";
        [ProtoMember(4, IsRequired = false, Name = @"PayValue", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string PayValue
        {
            get { return _PayValue; }
            set { _PayValue = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
