/*
 * Describes a reader client release as a protobuf-net message: two required strings for appid and
 * version, plus an optional download address and description.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 阅读器升级信息实体
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ClientVersionInfo")]
  public partial class Api_ClientVersionInfo : global::ProtoBuf.IExtensible
  {
    public Api_ClientVersionInfo() {}
    
    /// <summary>
    /// Has no initializer, so appid starts null, as does version. These two are the only required
    /// members of this message.
    /// </summary>
    private string _appid;
    /// <summary>
    /// 阅读器appid
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"appid", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string appid
    {
      get { return _appid; }
      set { _appid = value; }
    }
    private string _version;
    /// <summary>
    /// 阅读器版本号
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"version", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string version
    {
      get { return _version; }
      set { _version = value; }
    }
    /// <summary>
    /// Defaults to an empty string, which is not written on serialization. To the receiver, an
    /// empty value and a missing field 3 look the same.
    /// </summary>
    private string _downloadUrl = "";
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"downloadUrl", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string downloadUrl
    {
      get { return _downloadUrl; }
      set { _downloadUrl = value; }
    }
    /// <summary>
    /// Free text; nothing here limits its length or content.
    /// </summary>
    private string _desc = "";
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"desc", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string desc
    {
      get { return _desc; }
      set { _desc = value; }
    }
    /// <summary>
    /// Keeps fields this class does not declare, so they are preserved when the object is
    /// serialized again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
