/*
 * Holds an SMS deposit reply for protobuf-net: a required OrderID at tag 1 and optional CheckCode,
 * TargetCode and DepositDesc strings at tags 2 to 4. OrderID has no initializer and stays null
 * until it is set or read. The optional strings start as "" and are omitted on write while empty.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_SmsDepositResponse")]
    public class Api_SmsDepositResponse : IExtensible
    {
        /// <summary>
        /// OrderID is required and has no DefaultValue, so it is written whatever its value. It is
        /// the only member here that does not start as "".
        /// </summary>
        private string _OrderID;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"OrderID", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string OrderID
        {
            get { return _OrderID; }
            set { _OrderID = value; }
        }
        private string _CheckCode = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"CheckCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string CheckCode
        {
            get { return _CheckCode; }
            set { _CheckCode = value; }
        }
        private string _TargetCode = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"TargetCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string TargetCode
        {
            get { return _TargetCode; }
            set { _TargetCode = value; }
        }
        private string _DepositDesc = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"DepositDesc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string DepositDesc
        {
            get { return _DepositDesc; }
            set { _DepositDesc = value; }
        }
        /// <summary>
        /// Keeps fields with tags other than 1 to 4, so they are written back out unchanged.
        /// </summary>
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
