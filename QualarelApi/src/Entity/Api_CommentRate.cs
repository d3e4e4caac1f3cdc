/*
 * Summarizes ratings as a protobuf-net message: a required total count and average, then one
 * optional counter for each score, from five down to one, in fields 3 to 7. Nothing in this class
 * computes voteCount or avgrate from the five counters or checks that they agree, so a caller that
 * sets them must keep them consistent. Counters left at 0 are not serialized and read back as 0.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 评分统计结果信息实体
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_CommentRate")]
  public partial class Api_CommentRate : global::ProtoBuf.IExtensible
  {
    public Api_CommentRate() {}
    
    /// <summary>
    /// Required, so it is written even when it is 0. For example, five=3, four=1 and the rest at 0
    /// describe four votes, but voteCount stays at whatever the sender set.
    /// </summary>
    private int _voteCount;
    /// <summary>
    /// 评价总数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"voteCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int voteCount
    {
      get { return _voteCount; }
      set { _voteCount = value; }
    }
    private double _avgrate;
    /// <summary>
    /// 随机平均评分
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"avgrate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double avgrate
    {
      get { return _avgrate; }
      set { _avgrate = value; }
    }
    /// <summary>
    /// The score counters run from the highest score at field 3 to the lowest at field 7, so field
    /// order is the reverse of score order.
    /// </summary>
    private int _five = default(int);
    /// <summary>
    /// 给分为5的个数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"five", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int five
    {
      get { return _five; }
      set { _five = value; }
    }
    private int _four = default(int);
    /// <summary>
    /// 给分为4的个数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"four", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int four
    {
      get { return _four; }
      set { _four = value; }
    }
    private int _three = default(int);
    /// <summary>
    /// 给分为3的个数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"three", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int three
    {
      get { return _three; }
      set { _three = value; }
    }
    private int _two = default(int);
    /// <summary>
    /// 给分为2的个数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"two", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int two
    {
      get { return _two; }
      set { _two = value; }
    }
    private int _one = default(int);
    /// <summary>
    /// 给分为1的个数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = false, Name=@"one", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int one
    {
      get { return _one; }
      set { _one = value; }
    }
    /// <summary>
    /// Keeps fields this class does not declare, so they survive reserialization.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
