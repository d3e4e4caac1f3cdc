/*
 * Holds a sign-in result as a protobuf-net message: a required int state at tag 1 plus optional
 * startDate, endDate, amount and msg at tags 2 to 5. state is written even when 0. The optional
 * members start at their DefaultValue ("" or 0) and are left off the wire while they hold it. The
 * dates stay text and are not parsed here.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_SignInResult")]
    public class Api_SignInResult : IExtensible
    {
        /// <summary>
        /// This class does not define what each state number means; 0 is both the initial value and
        /// a value that gets written.
        /// </summary>
        private int _state;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int state
        {
            get { return _state; }
            set { _state = value; }
        }
        private string _startDate = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"startDate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string startDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }
        private string _endDate = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"endDate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string endDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        /// <summary>
        /// An amount of 0 is not written and reads back as 0, the same as a missing amount.
        /// </summary>
        private int _amount = default(int);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"amount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int amount
        {
            get { return _amount; }
            set { _amount = value; }
        }
        private string _msg = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"msg", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
