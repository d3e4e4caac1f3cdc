/*
 * Returns the outcome of a chapter order as a protobuf-net message: three required ints for
 * chapter, amount and status, plus an optional nested Api_Authorize item. The required ints are
 * written even when they hold 0, while item is written only when it is not null.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 章节订购结果信息
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ChapterOrderResp")]
  public partial class Api_ChapterOrderResp : global::ProtoBuf.IExtensible
  {
    public Api_ChapterOrderResp() {}
    
    private int _chapterid;
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"chapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int chapterid
    {
      get { return _chapterid; }
      set { _chapterid = value; }
    }
    private int _amount;
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"amount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int amount
    {
      get { return _amount; }
      set { _amount = value; }
    }
    /// <summary>
    /// No status codes are defined in this class; the int passes through unchanged.
    /// </summary>
    private int _status;
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int status
    {
      get { return _status; }
      set { _status = value; }
    }
    /// <summary>
    /// Null when the message has no field 4. With DefaultValue(null), a null item is skipped on
    /// write, so callers must check it before dereferencing.
    /// </summary>
    private global::Qualarel.Api.Entity.Api_Authorize _item = null;
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue(null)]
    public global::Qualarel.Api.Entity.Api_Authorize item
    {
      get { return _item; }
      set { _item = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
