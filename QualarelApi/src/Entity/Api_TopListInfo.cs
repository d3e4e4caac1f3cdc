/*
 * Wraps an integer id, three text fields and a nested Api_List_BookInfo message as one
 * protobuf-net message. Only tag 1 is required. The strings start as "" and the nested message
 * starts null, and each is skipped on write while it still holds that default.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_TopListInfo")]
    [Serializable()]
    public class Api_TopListInfo : ProtoBuf.IExtensible
    {
        private int _toplistid;

        private string _toplistName = "";
    
        private string _toplistDesc = "";

        private string _groupName = "";

        /// <summary>
        /// The list stays null unless tag 5 is present in the input, so readers of list must check
        /// for null. DefaultValue(null) keeps a null reference out of the output.
        /// </summary>
        private Api_List_BookInfo _list = null;
        private ProtoBuf.IExtension extensionObject;

        public Api_TopListInfo() { }

        /// <summary>
        /// The field is required, so the id is written even when it is 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"toplistid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int toplistid
        {
            get { return _toplistid; }
            set { _toplistid = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"toplistName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string toplistName
        {
            get { return _toplistName; }
            set { _toplistName = value; }
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"toplistDesc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string toplistDesc
        {
            get { return _toplistDesc; }
            set { _toplistDesc = value; }
        }

        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"groupName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string groupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"list", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public Api_List_BookInfo list
        {
            get { return _list; }
            set { _list = value; }
        }

        /// <summary>
        /// Returns the store for tags not declared here, and creates it only when createIfMissing
        /// is true.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
