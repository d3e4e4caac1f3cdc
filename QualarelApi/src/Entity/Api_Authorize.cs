/*
 * Protobuf-net message holding an auth name, a key and a start/end pair; wire names and tags are
 * fixed by the ProtoContract and ProtoMember attributes, and unknown fields are kept in an
 * extension object so they survive a round trip.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [Serializable, ProtoBuf.ProtoContract(Name = @"Api_Authorize")]
    public class Api_Authorize : global::ProtoBuf.IExtensible
    {

        private string _authName;
        /// <summary>
        /// Required members are written on every serialization; tags 1 and 2 must not change, or
        /// the peer will misread the message.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"authName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string authName
        {
            get { return _authName; }
            set { _authName = value; }
        }
        private string _authKey;

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"authKey", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string authKey
        {
            get { return _authKey; }
            set { _authKey = value; }
        }
        private long _startTime;

        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"startTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long startTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        private long _endTime;

        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"endTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long endTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }



        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
