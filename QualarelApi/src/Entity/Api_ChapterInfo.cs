/*
 * Describes one chapter as a protobuf-net message with thirteen numbered fields: the required
 * chapterid plus optional name, word count, flags, price, times, volume data, order, a hash string
 * and a creation status. Every optional member has a DefaultValue equal to its initializer. A
 * value of 0 or "" is therefore not written, and a missing field reads back as that same default.
 * Times and the hash travel as strings, and this class never parses or checks them.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 章节信息实体
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ChapterInfo")]
  public partial class Api_ChapterInfo : global::ProtoBuf.IExtensible
  {
    public Api_ChapterInfo() {}
    
    /// <summary>
    /// Required field 1 is written even when it holds 0.
    /// </summary>
    private int _chapterid;
    /// <summary>
    /// 章节ID 
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"chapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int chapterid
    {
      get { return _chapterid; }
      set { _chapterid = value; }
    }
    private string _chapterName = "";
    /// <summary>
    /// 章节名
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"chapterName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string chapterName
    {
      get { return _chapterName; }
      set { _chapterName = value; }
    }
    private int _wordCount = default(int);
    /// <summary>
    /// 章节字数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"wordCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int wordCount
    {
      get { return _wordCount; }
      set { _wordCount = value; }
    }
    private int _isVip = default(int);
    /// <summary>
    /// 是否VIP， 0 非  1 是 
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"isVip", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int isVip
    {
      get { return _isVip; }
      set { _isVip = value; }
    }
    /// <summary>
    /// A plain int flag with no range check. Any integer set here is serialized as is, and 0 is
    /// omitted from the output like the other defaults.
    /// </summary>
    private int _isFree = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"isFree", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int isFree
    {
      get { return _isFree; }
      set { _isFree = value; }
    }
    /// <summary>
    /// Uses the same varint encoding as the ids, where each byte carries seven bits: a price of 100
    /// fits in one byte, and 200 needs two.
    /// </summary>
    private int _price = default(int);
    /// <summary>
    /// 章节价格
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int price
    {
      get { return _price; }
      set { _price = value; }
    }
    /// <summary>
    /// Kept as text and never checked for format. An empty string is both the initial value and
    /// what an absent field reads back as.
    /// </summary>
    private string _updateTime = "";
    /// <summary>
    /// 更新时间
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = false, Name=@"updateTime", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string updateTime
    {
      get { return _updateTime; }
      set { _updateTime = value; }
    }
    private int _volumeCode = default(int);
    /// <summary>
    /// 卷Code
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"volumeCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int volumeCode
    {
      get { return _volumeCode; }
      set { _volumeCode = value; }
    }
    private string _volumeName = "";
    /// <summary>
    /// 所属卷名
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name=@"volumeName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string volumeName
    {
      get { return _volumeName; }
      set { _volumeName = value; }
    }
    /// <summary>
    /// Only a stored number; nothing in this class sorts chapters by it.
    /// </summary>
    private int _displayOrder = default(int);
    /// <summary>
    /// 章节列表序号
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(10, IsRequired = false, Name=@"displayOrder", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int displayOrder
    {
      get { return _displayOrder; }
      set { _displayOrder = value; }
    }
    /// <summary>
    /// Stored as an opaque string; no hashing happens in this class.
    /// </summary>
    private string _updateMD5 = "";
    /// <summary>
    /// 章节更新MD5
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(11, IsRequired = false, Name=@"updateMD5", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string updateMD5
    {
      get { return _updateMD5; }
      set { _updateMD5 = value; }
    }
    private string _rpcreateTime = ""; 
    /// <summary>
    /// 章节上传时间
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(12, IsRequired = false, Name=@"rpcreateTime", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string rpcreateTime
    {
      get { return _rpcreateTime; }
      set { _rpcreateTime = value; }
    }
    /// <summary>
    /// Defaults to 0, so a message that omits field 13 reads back as the first listed state, not as
    /// the normal one.
    /// </summary>
    private int _status = default(int);
    /// <summary>
    /// 章节创建状态：0，创建中（无法下载） 1,创建正常 2，创建失败（无法下载）
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(13, IsRequired = false, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int status
    {
      get { return _status; }
      set { _status = value; }
    }
    /// <summary>
    /// Extensible.GetExtensionObject creates this object lazily when the serializer needs to store
    /// undeclared fields. On write the object is handed back, so those fields are not lost.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
