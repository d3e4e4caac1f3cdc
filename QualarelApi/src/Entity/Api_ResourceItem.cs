/*
 * Holds one resource entry as a protobuf-net message: a required ResId at tag 1 and optional
 * Description and Content strings at tags 2 and 3. The optional strings start as "" and are
 * skipped on write while empty. ResId has no initializer, so it stays null until it is set or
 * read.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_ResourceItem")]
    public class Api_ResourceItem : IExtensible
    {
        private string _ResId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ResId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string ResId
        {
            get { return _ResId; }
            set { _ResId = value; }
        }
        /// <summary>
        /// The Name string only labels the member; in the binary format the tag number alone
        /// identifies it.
        /// </summary>
        private string _Description = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Description", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        private string _Content = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Content", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
