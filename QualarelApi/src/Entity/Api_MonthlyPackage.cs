/*
 * Describes one monthly package as a protobuf-net message: an int id and six strings at tags 1 to
 * 7. Every member is optional and begins at its DefaultValue (0 or ""). A message that omits a
 * field leaves that default in place, and writing skips any field still at its default. The four
 * time fields are kept as text; nothing here parses or compares them, so their format is set only
 * by whoever fills them in.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_MonthlyPackage")]
    public class Api_MonthlyPackage : IExtensible
    {
        private int _id = default(int);
        /// <summary>
        /// An id of 0 is never written because it matches the DefaultValue, so an id of 0 cannot be
        /// told apart from an absent id.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _name = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _info = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"info", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string info
        {
            get { return _info; }
            set { _info = value; }
        }
        /// <summary>
        /// startTime and endTime (tags 4 and 5) and authStartTime and authEndTime (tags 6 and 7)
        /// are four independent strings, with no check that a start comes before its end.
        /// </summary>
        private string _startTime = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"startTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string startTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        private string _endTime = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"endTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string endTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
        private string _authStartTime = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"authStartTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string authStartTime
        {
            get { return _authStartTime; }
            set { _authStartTime = value; }
        }
        private string _authEndTime = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"authEndTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string authEndTime
        {
            get { return _authEndTime; }
            set { _authEndTime = value; }
        }
        /// <summary>
        /// Holds fields with unknown tags, so a message read from a sender with more fields keeps
        /// them when written back out.
        /// </summary>
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
