/*
 * Holds a single name/value string pair as a protobuf-net message; both fields are optional and
 * empty by default.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ExtensionItem")]
  public partial class Api_ExtensionItem : global::ProtoBuf.IExtensible
  {
    public Api_ExtensionItem() {}
    
    /// <summary>
    /// An empty name is not written, so a pair with name "" reaches the receiver as if field 1 were
    /// absent.
    /// </summary>
    private string _name = "";
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }
    private string _value = "";
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"value", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string value
    {
      get { return _value; }
      // Inside the setter, value is the keyword parameter, so this line copies the incoming string
      // into _value and does not read the property.
      set { _value = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
