/*
 * Reports, for one chapter, whether it is ordered and its price, as a protobuf-net message in
 * which all three int fields are required.
 */
using System;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 章节订购信息
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_ChapterOrderInfo")]
  public partial class Api_ChapterOrderInfo : global::ProtoBuf.IExtensible
  {
    public Api_ChapterOrderInfo() {}
    
    private int _chapterid;
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"chapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int chapterid
    {
      get { return _chapterid; }
      set { _chapterid = value; }
    }
    /// <summary>
    /// Because it is required, isOrdered is written even when it is 0. The optional flags in the
    /// other entities here drop their zero values instead.
    /// </summary>
    private int _isOrdered;
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"isOrdered", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int isOrdered
    {
      get { return _isOrdered; }
      set { _isOrdered = value; }
    }
    /// <summary>
    /// Varint-encoded like the other fields, so a negative price would take ten bytes on the wire.
    /// </summary>
    private int _price;
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int price
    {
      get { return _price; }
      set { _price = value; }
    }
    /// <summary>
    /// Keeps fields this class does not declare, so they survive a read-then-write round trip.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
