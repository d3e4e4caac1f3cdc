/*
 * Carries a protobuf-net message of thirteen tags in which only appId under tag 1 is required. The
 * rest are strings, one bool and one int that fall back to "", false and 0 when their tag is
 * missing, and they are skipped on write at those values. The class does no checking of its own;
 * it stores and returns each value, and any link between fields is not enforced here.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace Qualarel.Api.Entity
{
    [ProtoBuf.ProtoContract(Name = "Api_VersionInfo")]
    [Serializable()]
    public class Api_VersionInfo : ProtoBuf.IExtensible
    {
        /// <summary>
        /// _appId alone has no initializer and starts null. Every other string here starts as "",
        /// so a missing tag reads back as "".
        /// </summary>
        private string _appId;
        private string _channel = "";
        private string _desc = "";
        private string _downloadUrl = "";
        private string _backupUrl = "";
        private string _marketPkg = "";
        private string _version = "";
        /// <summary>
        /// forceUpdate starts false, matching DefaultValue(default(bool)), so only true is written.
        /// </summary>
        private bool _forceUpdate;
        private string _forceDesc = "";
        /// <summary>
        /// pkgSize is sent as a TwosComplement varint: a value of 300 takes two bytes, and 0 is not
        /// written at all.
        /// </summary>
        private int _pkgSize;
        /// <summary>
        /// This class does no parsing or comparison of forceMin and forceMax; they are carried as
        /// plain strings.
        /// </summary>
        private string _forceMin = "";
        private string _forceMax = "";
        private string _versionName = "";
        private ProtoBuf.IExtension extensionObject;

        public Api_VersionInfo() { }

        /// <summary>
        /// IsRequired means appId is never skipped for matching a default, unlike every other
        /// member of this message.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"appId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string appId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"channel", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        /// <summary>
        /// downloadUrl and backupUrl are independent; either may be "" and nothing here requires
        /// the other to be set.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"downloadUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string downloadUrl
        {
            get { return _downloadUrl; }
            set { _downloadUrl = value; }
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"backupUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string backupUrl
        {
            get { return _backupUrl; }
            set { _backupUrl = value; }
        }

        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"marketPkg", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string marketPkg
        {
            get { return _marketPkg; }
            set { _marketPkg = value; }
        }

        /// <summary>
        /// version and versionName under tag 13 are separate strings, and no link between them is
        /// kept here.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"version", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string version
        {
            get { return _version; }
            set { _version = value; }
        }

        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"forceUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool forceUpdate
        {
            get { return _forceUpdate; }
            set { _forceUpdate = value; }
        }

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"forceDesc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string forceDesc
        {
            get { return _forceDesc; }
            set { _forceDesc = value; }
        }

        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"pkgSize", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int pkgSize
        {
            get { return _pkgSize; }
            set { _pkgSize = value; }
        }

        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"forceMin", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string forceMin
        {
            get { return _forceMin; }
            set { _forceMin = value; }
        }

        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"forceMax", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string forceMax
        {
            get { return _forceMax; }
            set { _forceMax = value; }
        }

        [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"versionName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string versionName
        {
            get { return _versionName; }
            set { _versionName = value; }
        }

        /// <summary>
        /// Unknown tags, for example a tag 14 from a sender with a larger contract, are held in
        /// extensionObject and written again when this instance is serialized.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
