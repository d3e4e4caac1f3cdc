/*
 * Describes one coupon as a protobuf-net message with thirteen optional fields. They hold the
 * amount, validity window, usage condition type and amount, device strings, availability,
 * condition kind and its detail string, description, code and promotion id. None is required, so
 * an instance with every member at its 0 or "" default serializes to an empty message, and the
 * receiver reads back those same defaults. Dates are strings, and no field is checked against
 * another.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 优惠券列表
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_CouponItem")]
  public partial class Api_CouponItem : global::ProtoBuf.IExtensible
  {
    public Api_CouponItem() {}
    
    /// <summary>
    /// Unlike most entities here, even the first field is optional, so a coupon amount of 0 is not
    /// written.
    /// </summary>
    private int _amount = default(int);
    /// <summary>
    /// 优惠券金额
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"amount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int amount
    {
      get { return _amount; }
      set { _amount = value; }
    }
    /// <summary>
    /// Start and end dates are plain strings; nothing here parses them or checks that the start
    /// comes before the end.
    /// </summary>
    private string _validstartdate = "";
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"validstartdate", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string validstartdate
    {
      get { return _validstartdate; }
      set { _validstartdate = value; }
    }
    private string _validenddate = "";
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"validenddate", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string validenddate
    {
      get { return _validenddate; }
      set { _validenddate = value; }
    }
    /// <summary>
    /// useconditiontype and useconditionamount travel as raw ints. This class gives their values no
    /// meaning and does not relate them to amount.
    /// </summary>
    private int _useconditiontype = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"useconditiontype", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int useconditiontype
    {
      get { return _useconditiontype; }
      set { _useconditiontype = value; }
    }
    private int _useconditionamount = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"useconditionamount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int useconditionamount
    {
      get { return _useconditionamount; }
      set { _useconditionamount = value; }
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
    /// <summary>
    /// status defaults to 0, so a coupon whose field 8 is missing reads back as not usable, not as
    /// usable.
    /// </summary>
    private int _status = default(int);
    /// <summary>
    /// 是否可用 0 否 1 是
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int status
    {
      get { return _status; }
      set { _status = value; }
    }
    /// <summary>
    /// Likewise, a missing field 9 reads back as 0, the first condition kind listed above.
    /// </summary>
    private int _conditiontype = default(int);
    /// <summary>
    /// 优惠劵使用条件 0 渠道 1 手机
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name=@"conditiontype", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int conditiontype
    {
      get { return _conditiontype; }
      set { _conditiontype = value; }
    }
    /// <summary>
    /// Kept as one opaque string, never split or parsed here. An empty value is not written.
    /// </summary>
    private string _portcodes = "";
    /// <summary>
    /// 优惠劵使用条件具体内容  
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(10, IsRequired = false, Name=@"portcodes", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string portcodes
    {
      get { return _portcodes; }
      set { _portcodes = value; }
    }
    private string _couponDesc = "";
    /// <summary>
    /// 活动描述
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(11, IsRequired = false, Name=@"couponDesc", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string couponDesc
    {
      get { return _couponDesc; }
      set { _couponDesc = value; }
    }
    /// <summary>
    /// An opaque voucher string, serialized like any other text field and not written when empty.
    /// </summary>
    private string _couponCode = "";
    /// <summary>
    /// 优惠券凭证
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(12, IsRequired = false, Name=@"couponCode", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string couponCode
    {
      get { return _couponCode; }
      set { _couponCode = value; }
    }
    /// <summary>
    /// A varint int like the other ids. On the wire, a promotionId of 0 cannot be told apart from
    /// no promotion.
    /// </summary>
    private int _promotionId = default(int);
    /// <summary>
    /// 活动ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(13, IsRequired = false, Name=@"promotionId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int promotionId
    {
      get { return _promotionId; }
      set { _promotionId = value; }
    }
    /// <summary>
    /// Holds fields received that this class does not declare, so writing the coupon again keeps
    /// them.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
