/*
 * Carries the chapter-sync state of one book as a protobuf-net message: two required ids, two long
 * tags, a string tag, and a repeated list of Api_ChapterInfo entries in field 6. This class
 * carries the tags back and forth unchanged and never compares or advances them. Fields this class
 * does not declare are held in the extension object and written back out.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 章节同步
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ChapterSyncInfo")]
  public partial class Api_ChapterSyncInfo : global::ProtoBuf.IExtensible
  {
    public Api_ChapterSyncInfo() {}
    
    private int _rpid;
    /// <summary>
    /// 渠道ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int rpid
    {
      get { return _rpid; }
      set { _rpid = value; }
    }
    private int _bookid;
    /// <summary>
    /// 书籍ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int bookid
    {
      get { return _bookid; }
      set { _bookid = value; }
    }
    /// <summary>
    /// A long encoded as varint: values up to 127 take one byte, and the full 64-bit range stays
    /// available. 0 is both the default and the value read when field 3 is missing.
    /// </summary>
    private long _chapterInsertTag = default(long);
    /// <summary>
    /// 章节增量标签(新章节添加过后返回的下一个章节增量标签)
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"chapterInsertTag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(long))]
    public long chapterInsertTag
    {
      get { return _chapterInsertTag; }
      set { _chapterInsertTag = value; }
    }
    private long _chapterUpdateTag = default(long);
    /// <summary>
    /// 章节修改标签(章节内容修改过后返回的下一个修改标签)
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"chapterUpdateTag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(long))]
    public long chapterUpdateTag
    {
      get { return _chapterUpdateTag; }
      set { _chapterUpdateTag = value; }
    }
    private string _chapterTag = "";
    /// <summary>
    /// 章节标签
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"chapterTag", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string chapterTag
    {
      get { return _chapterTag; }
      set { _chapterTag = value; }
    }
    /// <summary>
    /// Never null, because the list is created with the object and cannot be reassigned. Decoded
    /// chapters are appended to it, and callers fill it with Add, not by setting the property.
    /// </summary>
    private readonly List<global::Qualarel.Api.Entity.Api_ChapterInfo> _item = new List<global::Qualarel.Api.Entity.Api_ChapterInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(6, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public List<global::Qualarel.Api.Entity.Api_ChapterInfo> item
    {
      get { return _item; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
