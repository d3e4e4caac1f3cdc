/*
 * Holds a protobuf-net message of three required identifiers under tags 1 to 3 and three optional
 * values that are skipped when they are 0 or false.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_UserBookState")]
    [Serializable()]
    public class Api_UserBookState : ProtoBuf.IExtensible
    {
        private int _rpid;

        private int _bookid;

        /// <summary>
        /// _sdid has no initializer and so starts null, unlike the optional strings in the other
        /// messages here; an instance built from input without tag 3 leaves sdid null.
        /// </summary>
        private string _sdid;

        private int _paiedChapterCount;

        /// <summary>
        /// A bool is encoded as a one-byte varint of 0 or 1. With DefaultValue(false), only true is
        /// written, and a missing tag reads back as false.
        /// </summary>
        private bool _paied;
        private bool _isOnBookshelf;
        private ProtoBuf.IExtension extensionObject;

        public Api_UserBookState() { }

        /// <summary>
        /// The required ids are written even when they are 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int rpid
        {
            get { return _rpid; }
            set { _rpid = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int bookid
        {
            get { return _bookid; }
            set { _bookid = value; }
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string sdid
        {
            get { return _sdid; }
            set { _sdid = value; }
        }

        /// <summary>
        /// A count of 0 is omitted from the output and reads back as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"paiedChapterCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int paiedChapterCount
        {
            get { return _paiedChapterCount; }
            set { _paiedChapterCount = value; }
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"paied", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool paied
        {
            get { return _paied; }
            set { _paied = value; }
        }

        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"isOnBookshelf", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool isOnBookshelf
        {
            get { return _isOnBookshelf; }
            set { _isOnBookshelf = value; }
        }

        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
