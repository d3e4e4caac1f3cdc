/*
 * Carries a single required string in field 1 as a protobuf-net message. Fields a peer sends that
 * this class does not declare are kept in the extension object and are written back out on
 * reserialization.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 登录返回后返回签名响应码与验证码
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_Challenge")]
  public partial class Api_Challenge : global::ProtoBuf.IExtensible
  {
    public Api_Challenge() {}
    
    /// <summary>
    /// Has no initializer, so the value is null until it is set or read from a message.
    /// </summary>
    private string _code;
    /// <summary>
    /// 验证码
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"code", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string code
    {
      get { return _code; }
      set { _code = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
