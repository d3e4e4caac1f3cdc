/*
 * Represents one comment as a protobuf-net message with eighteen numbered fields. They hold the
 * required commentid, source and device strings, the author's nickname, the title and body,
 * counters, a rating, the creation time, the book name and the object the comment targets. All
 * optional members default to 0 or "" and are omitted on write when they hold that value, so a
 * receiver cannot tell an explicit zero count from a missing one. Counts and the rating are plain
 * ints with no checks.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 评价信息实体
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_CommentInfo")]
  public partial class Api_CommentInfo : global::ProtoBuf.IExtensible
  {
    public Api_CommentInfo() {}
    
    /// <summary>
    /// Field 1 is the only required member and is written even when it holds 0.
    /// </summary>
    private int _commentid;
    /// <summary>
    /// 评价ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"commentid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int commentid
    {
      get { return _commentid; }
      set { _commentid = value; }
    }
    /// <summary>
    /// rcid and rpid are separate fields, 2 and 4. Both default to 0 and are skipped on write when
    /// they hold that value.
    /// </summary>
    private int _rcid = default(int);
    /// <summary>
    /// 渠道ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"rcid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int rcid
    {
      get { return _rcid; }
      set { _rcid = value; }
    }
    private string _rcName = "";
    /// <summary>
    /// 渠道名称
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"rcName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string rcName
    {
      get { return _rcName; }
      set { _rcName = value; }
    }
    private int _rpid = default(int);
    /// <summary>
    /// 渠道产品ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int rpid
    {
      get { return _rpid; }
      set { _rpid = value; }
    }
    private int _bookid = default(int);
    /// <summary>
    /// 书籍ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int bookid
    {
      get { return _bookid; }
      set { _bookid = value; }
    }
    private string _pt = "";
    /// <summary>
    /// 手机型号
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"pt", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string pt
    {
      get { return _pt; }
      set { _pt = value; }
    }
    /// <summary>
    /// Held as an opaque string of any length; this class does not validate it.
    /// </summary>
    private string _sdid = "";
    /// <summary>
    /// 手机码：iphone手机码， android用 设备唯一编码
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = false, Name=@"sdid", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string sdid
    {
      get { return _sdid; }
      set { _sdid = value; }
    }
    private string _nickname = "";
    /// <summary>
    /// 评论者昵称
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"nickname", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string nickname
    {
      get { return _nickname; }
      set { _nickname = value; }
    }
    /// <summary>
    /// Empty by default. Because "" matches the DefaultValue, an empty title is not serialized at
    /// all.
    /// </summary>
    private string _title = "";
    /// <summary>
    /// 评论内容标题 可为空
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name=@"title", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string title
    {
      get { return _title; }
      set { _title = value; }
    }
    private string _content = "";
    /// <summary>
    /// 评论内容
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(10, IsRequired = false, Name=@"content", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string content
    {
      get { return _content; }
      set { _content = value; }
    }
    /// <summary>
    /// The sender sets replyCount, usefulCount and evaluateCount, and this class does not keep them
    /// in step. Incrementing one here changes only the local copy.
    /// </summary>
    private int _replyCount = default(int);
    /// <summary>
    /// 回复数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(11, IsRequired = false, Name=@"replyCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int replyCount
    {
      get { return _replyCount; }
      set { _replyCount = value; }
    }
    /// <summary>
    /// Nothing enforces the 1 to 5 range. A value of 0 is also the default, so it is dropped on
    /// write and reads back as 0: an unrated comment and a missing rate field look alike.
    /// </summary>
    private int _rate = default(int);
    /// <summary>
    /// 评分，由1到5  ‘1-5
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(12, IsRequired = false, Name=@"rate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int rate
    {
      get { return _rate; }
      set { _rate = value; }
    }
    private int _usefulCount = default(int);
    /// <summary>
    /// 此评论觉得有用的人数，用于“点击了解我的人数” （根据点击“有用” “没用”的状态设置）
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(13, IsRequired = false, Name=@"usefulCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int usefulCount
    {
      get { return _usefulCount; }
      set { _usefulCount = value; }
    }
    private int _evaluateCount = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(14, IsRequired = false, Name=@"evaluateCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int evaluateCount
    {
      get { return _evaluateCount; }
      set { _evaluateCount = value; }
    }
    /// <summary>
    /// A text timestamp that is never parsed here; the empty default is not sent.
    /// </summary>
    private string _createTime = "";
    [global::ProtoBuf.ProtoMemberAttribute(15, IsRequired = false, Name=@"createTime", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string createTime
    {
      get { return _createTime; }
      set { _createTime = value; }
    }
    /// <summary>
    /// Carried alongside bookid in field 5; this class does nothing to keep the two consistent.
    /// </summary>
    private string _bookName = "";
    [global::ProtoBuf.ProtoMemberAttribute(16, IsRequired = false, Name=@"bookName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string bookName
    {
      get { return _bookName; }
      set { _bookName = value; }
    }
    /// <summary>
    /// When objType and objid both hold their default of 0, neither is written, so the receiver
    /// sees no target at all.
    /// </summary>
    private int _objType = default(int);
    /// <summary>
    /// 评论对象类型 1书籍 2主播
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(17, IsRequired = false, Name=@"objType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int objType
    {
      get { return _objType; }
      set { _objType = value; }
    }
    private int _objid = default(int);
    /// <summary>
    /// 评论对象对应的id
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(18, IsRequired = false, Name=@"objid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int objid
    {
      get { return _objid; }
      set { _objid = value; }
    }
  
    /// <summary>
    /// Lazily filled with any fields this class does not declare, so those fields are preserved
    /// when the comment is written again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
