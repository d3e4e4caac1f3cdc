/*
 * Carries package details over protobuf-net: a required url at tag 1 and optional hashValue and
 * chapterids strings at tags 2 and 3. The optional strings start as "" and are left off the wire
 * while empty. url has no initializer, so it stays null until it is set or read.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_PackageInfo")]
    public class Api_PackageInfo : IExtensible
    {
        private string _url;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"url", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }
        private string _hashValue = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"hashValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string hashValue
        {
            get { return _hashValue; }
            set { _hashValue = value; }
        }
        /// <summary>
        /// chapterids is a single string, not a list; any splitting into separate ids is left to
        /// the code that reads it.
        /// </summary>
        private string _chapterids = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"chapterids", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string chapterids
        {
            get { return _chapterids; }
            set { _chapterids = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
