/*
 * Pairs an Api_BookDetail and an Api_UserBookState as two optional nested protobuf-net messages
 * under tags 1 and 2.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_UserBookDetail")]
    [Serializable()]
    public class Api_UserBookDetail : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Both references start null and stay null when their tag is absent, so either can be
        /// missing after deserialization and callers need to check each one separately.
        /// </summary>
        private Api_BookDetail _book = null;
        private Api_UserBookState _state = null;
        private ProtoBuf.IExtension extensionObject;

        public Api_UserBookDetail() { }

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"book", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public Api_BookDetail book
        {
            get { return _book; }
            set { _book = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public Api_UserBookState state
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Unknown tags read into this message are kept in extensionObject and written back out on
        /// the next serialization.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
