/*
 * Holds a registration reply as a protobuf-net message. certificate, token and expire (tags 1 to
 * 3) are required, so they are written whatever their value; they have no initializers, so the two
 * strings start null and expire starts at 0. The strings at tags 4, 5, 6 and 8 are optional, start
 * as "" and are skipped on write while empty. The extension list at tag 7 is repeated. Several
 * names match Api_LoginResponse, but the tag numbers differ, so the two are not interchangeable on
 * the wire.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
    [global::System.Serializable, ProtoContract(Name = @"Api_RegistResponse")]
    public class Api_RegistResponse : IExtensible
    {
        private string _certificate;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"certificate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string certificate
        {
            get { return _certificate; }
            set { _certificate = value; }
        }
        private string _token;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"token", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        private long _expire;
        /// <summary>
        /// Because expire is required, a value of 0 is still written, unlike the optional expire in
        /// Api_LoginResponse.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"expire", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long expire
        {
            get { return _expire; }
            set { _expire = value; }
        }
        private string _sdid = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string sdid
        {
            get { return _sdid; }
            set { _sdid = value; }
        }
        private string _pt = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"pt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string pt
        {
            get { return _pt; }
            set { _pt = value; }
        }
        private string _oauserid = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"oauserid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string oauserid
        {
            get { return _oauserid; }
            set { _oauserid = value; }
        }
        /// <summary>
        /// Items read from the wire are added to this existing list. There is no setter, so callers
        /// fill it through Add.
        /// </summary>
        private readonly List<Api_ExtensionItem> _extension = new List<Api_ExtensionItem>();
        [global::ProtoBuf.ProtoMember(7, Name = @"extension", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<Api_ExtensionItem> extension
        {
            get { return _extension; }
        }
        /// <summary>
        /// oatoken takes tag 8 here but tag 6 in Api_LoginResponse, so values move between the two
        /// only through their properties, not as raw bytes.
        /// </summary>
        private string _oatoken = "";
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"oatoken", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string oatoken
        {
            get { return _oatoken; }
            set { _oatoken = value; }
        }
        private IExtension extensionObject;
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
