/*
 * Holds one first-level category as a protobuf-net message: its id, parent id, name, level and
 * book count, an optional nested book list, and the second-level categories under it. The
 * serializer reads and writes the seven numbered fields through the public properties. On the wire
 * the tag numbers identify each value, not the property names, so renumbering a field breaks
 * exchange with any peer that uses the current numbers. Fields a peer sends that this class does
 * not declare are kept in the extension object and are written back out on reserialization.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using ProtoBuf;

namespace Qualarel.Api.Entity
{
  /// <summary>
  /// 一级栏目，以及二级栏目列表
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name = @"Api_CategoryWithNTop")]
  public partial class Api_CategoryWithNTop : global::ProtoBuf.IExtensible
  {
    public Api_CategoryWithNTop() {}
    
    /// <summary>
    /// Field 1 is required, so the serializer writes it even when it is 0. TwosComplement is plain
    /// varint encoding: ids from 1 to 127 take one byte, and a negative id takes ten.
    /// </summary>
    private int _categoryid;
    /// <summary>
    /// 栏目ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"categoryid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int categoryid
    {
      get { return _categoryid; }
      set { _categoryid = value; }
    }
    /// <summary>
    /// Because of DefaultValue(0), a parentid of 0 is left out of the output. A message without
    /// field 2 also reads back as 0, so the receiver cannot tell 0 from absent.
    /// </summary>
    private int _parentid = default(int);
    /// <summary>
    /// 父栏目ID
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"parentid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int parentid
    {
      get { return _parentid; }
      set { _parentid = value; }
    }
    private string _categoryName = "";
    /// <summary>
    /// 栏目名
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"categoryName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
    public string categoryName
    {
      get { return _categoryName; }
      set { _categoryName = value; }
    }
    private int _level = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int level
    {
      get { return _level; }
      set { _level = value; }
    }
    private int _bookCount = default(int);
    /// <summary>
    /// 栏目下的书籍总数
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"bookCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
    public int bookCount
    {
      get { return _bookCount; }
      set { _bookCount = value; }
    }
    /// <summary>
    /// Stays null unless the incoming message carries field 6, so readers must check for null
    /// before using it.
    /// </summary>
    private global::Qualarel.Api.Entity.Api_List_BookInfo _booklist = null;
    [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"booklist", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue(null)]
    public global::Qualarel.Api.Entity.Api_List_BookInfo booklist
    {
      get { return _booklist; }
      set { _booklist = value; }
    }
    /// <summary>
    /// Readonly with a getter only, so the serializer adds decoded items to this existing list
    /// instead of replacing it. Deserializing into an object that already holds entries appends to
    /// them.
    /// </summary>
    private readonly List<global::Qualarel.Api.Entity.Api_CategoryInfo> _subCategory = new List<global::Qualarel.Api.Entity.Api_CategoryInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(7, Name=@"subCategory", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public List<global::Qualarel.Api.Entity.Api_CategoryInfo> subCategory
    {
      get { return _subCategory; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
