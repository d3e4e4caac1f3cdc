/*
 * Declares protobuf-net message contracts for book, chapter, comment, order, authorization,
 * coupon, package and ranking data exchanged by the API. Each class maps public properties to wire
 * field numbers through ProtoMember tags. Most classes wrap one or more repeated lists of other
 * Api_ message types, sometimes with a count, code or price field. No class holds logic:
 * protobuf-net fills the private fields and appends to the read-only lists when reading, and reads
 * the same properties back in tag order when writing. Every class implements IExtensible, so
 * fields with tags it does not declare are kept per instance and written out again.
 */
using System;
using System.Collections.Generic;


namespace Qualarel.Api.Entity
{
	/// <summary>
	/// One element of Api_List_FreeAuth's item list: a required chapter id plus two optional
	/// strings. The ProtoContract Name only sets the message name used in schema text, because
	/// binary protobuf carries field numbers, never type or field names.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Api_FreeAuthInfo")]
	public class Api_FreeAuthInfo : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// protobuf-net builds instances through this parameterless constructor before it fills any
		/// field, so the field initializers below have already run. A string the input does not
		/// contain therefore stays "" rather than null.
		/// </summary>
		public Api_FreeAuthInfo() {}

		private int _chapterid;
		/// <summary>
		/// IsRequired makes protobuf-net write tag 1 on every serialize, including when chapterid
		/// is 0. TwosComplement encodes the int as a plain varint: 1 takes one byte, but a negative
		/// value such as -1 is sign-extended to 64 bits and takes ten bytes.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"chapterid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int chapterid
		{
			get { return _chapterid; }
			set { _chapterid = value; }
		}
		/// <summary>
		/// The "" initializer and the DefaultValue("") attribute match, so an empty url is skipped
		/// on write and an absent field reads back as "". On the wire an empty url and a missing
		/// url cannot be told apart.
		/// </summary>
		private string _url = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"url", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string url
		{
			get { return _url; }
			set { _url = value; }
		}
		private string _authkey = "";
		/// <summary>
		/// Field 3 follows the same optional-string rule as url, so only a non-empty authkey adds
		/// bytes to the message.
		/// </summary>
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"authkey", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string authkey
		{
			get { return _authkey; }
			set { _authkey = value; }
		}

		/// <summary>
		/// Explicit IExtensible implementation that protobuf-net calls to reach unknown-field
		/// storage. Passing the field by ref lets the library helper assign a new extension object
		/// only when createIfMissing is true, so an instance that never meets an unknown tag keeps
		/// the field null.
		/// </summary>
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		/// <summary>
		/// Per-instance store for bytes of tags this class does not declare; it starts null and is
		/// not shared between instances.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Result record carried in Api_List_IAPAuthResult. All five fields are optional, so a message
	/// holding only default values serializes to zero bytes.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_IAPAuthResult")]
	public class Api_IAPAuthResult : global::ProtoBuf.IExtensible
	{
		public Api_IAPAuthResult() {}

		private int _rpid = default(int);
		/// <summary>
		/// The initializer and DefaultValue are both 0, so rpid 0 is never written, and a message
		/// without tag 1 reads back as 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"rpid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int rpid
		{
			get { return _rpid; }
			set { _rpid = value; }
		}
		private int _bookid = default(int);
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"bookid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int bookid
		{
			get { return _bookid; }
			set { _bookid = value; }
		}
		private string _origTransId = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"origTransId", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string origTransId
		{
			get { return _origTransId; }
			set { _origTransId = value; }
		}
		/// <summary>
		/// Unlike the other ints, bindResult starts at 2 and its DefaultValue is 2. Worked example:
		/// bindResult 2 is omitted on write and a reader that finds no tag 4 gets 2 back;
		/// bindResult 0 differs from the default, so it is written as tag 4 with value 0.
		/// </summary>
		private int _bindResult = 2;
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"bindResult", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(2)]
		public int bindResult
		{
			get { return _bindResult; }
			set { _bindResult = value; }
		}
		private string _sdid = "";
		/// <summary>
		/// Optional string under tag 5, omitted while it is "".
		/// </summary>
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"sdid", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string sdid
		{
			get { return _sdid; }
			set { _sdid = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Authorization list response with two repeated fields, item and extension, plus an auth code
	/// and count.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_Authorize")]
	public class Api_List_Authorize : global::ProtoBuf.IExtensible
	{
		public Api_List_Authorize() {}

		/// <summary>
		/// The list is readonly with a getter only, so the instance is never replaced; protobuf-net
		/// decodes each tag 1 entry and appends it to this list. Deserializing into an object that
		/// already holds items adds to them: an instance with 2 items merged with a message
		/// carrying 3 ends with 5.
		/// </summary>
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_Authorize> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_Authorize>();
		/// <summary>
		/// Repeated fields take no IsRequired or DefaultValue. An empty list writes nothing, and
		/// each element is written as its own length-delimited sub-message under tag 1.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_Authorize> item
		{
			get { return _item; }
		}
  
		/// <summary>
		/// This extension list is a declared field of Api_ExtensionItem messages under tag 2. It is
		/// distinct from extensionObject, which only holds tags the class does not declare.
		/// </summary>
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ExtensionItem> _extension = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ExtensionItem>();
		[global::ProtoBuf.ProtoMember(2, Name=@"extension", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ExtensionItem> extension
		{
			get { return _extension; }
		}
  
		private string _authCode = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"authCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string authCode
		{
			get { return _authCode; }
			set { _authCode = value; }
		}
		private int _authCount = default(int);
		/// <summary>
		/// authCount is a separate optional int, omitted when 0. Nothing in this class ties it to
		/// item.Count, so the two can differ.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"authCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int authCount
		{
			get { return _authCount; }
			set { _authCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Book listing response with four repeated lists under tags 2 through 5, a recid string and a
	/// totalCount under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_BookInfo")]
	public class Api_List_BookInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_BookInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookInfo> _info = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookInfo>();
		/// <summary>
		/// Field numbers start at 2 here because tag 1 belongs to totalCount, which is declared at
		/// the end of the class.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, Name=@"info", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookInfo> info
		{
			get { return _info; }
		}
  
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem>();
		[global::ProtoBuf.ProtoMember(3, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem> item
		{
			get { return _item; }
		}
  
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookDetail> _detail = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookDetail>();
		[global::ProtoBuf.ProtoMember(4, Name=@"detail", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookDetail> detail
		{
			get { return _detail; }
		}
  
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookID> _id = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookID>();
		[global::ProtoBuf.ProtoMember(5, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookID> id
		{
			get { return _id; }
		}
  
		private string _recid = "";
		/// <summary>
		/// Optional string under tag 6, skipped while empty.
		/// </summary>
		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"recid", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string recid
		{
			get { return _recid; }
			set { _recid = value; }
		}
		private int _totalCount = default(int);
		/// <summary>
		/// totalCount is declared last but carries tag 1. protobuf-net orders members by tag number
		/// rather than declaration order, so moving this declaration does not change the format,
		/// while changing the number does.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Wrapper around one repeated Api_BookItem field. With an empty list the whole message
	/// serializes to zero bytes, the same as an absent message.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_BookItem")]
	public class Api_List_BookItem : global::ProtoBuf.IExtensible
	{
		public Api_List_BookItem() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookItem> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Same single-list shape as Api_List_BookItem, but with Api_BookmarkInfo elements. Because the
	/// bytes name no type, the reader must pick the right wrapper class before decoding.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_BookmarkInfo")]
	public class Api_List_BookmarkInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_BookmarkInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookmarkInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookmarkInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookmarkInfo> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_BookUpdateInfo under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_BookUpdateInfo")]
	public class Api_List_BookUpdateInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_BookUpdateInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookUpdateInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookUpdateInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_BookUpdateInfo> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_CategoryInfo under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_CategoryInfo")]
	public class Api_List_CategoryInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_CategoryInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryInfo> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_CategoryWithNTop under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_CategoryWithNTop")]
	public class Api_List_CategoryWithNTop : global::ProtoBuf.IExtensible
	{
		public Api_List_CategoryWithNTop() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryWithNTop> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryWithNTop>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_CategoryWithNTop> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Chapter list with an optional totalCount under tag 2 that follows the list's tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_ChapterInfo")]
	public class Api_List_ChapterInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_ChapterInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterInfo> item
		{
			get { return _item; }
		}
  
		private int _totalCount = default(int);
		/// <summary>
		/// Optional count omitted when 0; it is set independently of item.Count.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Chapter order details: three required scalars, then a repeated list of Api_ChapterOrderInfo
	/// elements under tag 4.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_ChapterOrderInfo")]
	public class Api_List_ChapterOrderInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_ChapterOrderInfo() {}

		private int _priceMode;
		/// <summary>
		/// priceMode and unpaidAmount are required ints, so both are written even when 0; a
		/// negative value costs ten bytes under TwosComplement.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"priceMode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int priceMode
		{
			get { return _priceMode; }
			set { _priceMode = value; }
		}
		private int _unpaidAmount;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"unpaidAmount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int unpaidAmount
		{
			get { return _unpaidAmount; }
			set { _unpaidAmount = value; }
		}
		/// <summary>
		/// billingType has no initializer, so a new instance holds null here, unlike the optional
		/// strings in this file that start as "".
		/// </summary>
		private string _billingType;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"billingType", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string billingType
		{
			get { return _billingType; }
			set { _billingType = value; }
		}
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderInfo>();
		[global::ProtoBuf.ProtoMember(4, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderInfo> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Order response with a required order id, paid amount and balance, an optional authCode and
	/// authCount, and a repeated list of Api_ChapterOrderResp elements.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_ChapterOrderResp")]
	public class Api_List_ChapterOrderResp : global::ProtoBuf.IExtensible
	{
		public Api_List_ChapterOrderResp() {}

		private string _orderid;
		/// <summary>
		/// Required string with no initializer, so it reads null until a value is assigned or
		/// decoded.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"orderid", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string orderid
		{
			get { return _orderid; }
			set { _orderid = value; }
		}
		private int _paidAmount;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"paidAmount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int paidAmount
		{
			get { return _paidAmount; }
			set { _paidAmount = value; }
		}
		private int _balance;
		/// <summary>
		/// balance is a required int, so tag 3 appears in every serialized response, including when
		/// the balance is 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"balance", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int balance
		{
			get { return _balance; }
			set { _balance = value; }
		}
		private string _authCode = "";
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"authCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string authCode
		{
			get { return _authCode; }
			set { _authCode = value; }
		}
		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderResp> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderResp>();
		[global::ProtoBuf.ProtoMember(5, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ChapterOrderResp> item
		{
			get { return _item; }
		}
  
		private int _authCount = default(int);
		/// <summary>
		/// Optional count omitted when 0 and not derived from the item list.
		/// </summary>
		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"authCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int authCount
		{
			get { return _authCount; }
			set { _authCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Comment list whose required totalCount carries tag 1 while the list sits at tag 2.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_CommentInfo")]
	public class Api_List_CommentInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_CommentInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_CommentInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_CommentInfo>();
		[global::ProtoBuf.ProtoMember(2, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_CommentInfo> item
		{
			get { return _item; }
		}
  
		private int _totalCount;
		/// <summary>
		/// Because this totalCount is required, tag 1 is always written, even when it is 0.
		/// Api_List_FreeAuth's optional totalCount under the same tag 1 is left out when it is 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_CouponItem under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_CouponItem")]
	public class Api_List_CouponItem : global::ProtoBuf.IExtensible
	{
		public Api_List_CouponItem() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_CouponItem> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_CouponItem>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_CouponItem> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// List of Api_FreeAuthInfo entries under tag 2 with an optional count under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_FreeAuth")]
	public class Api_List_FreeAuth : global::ProtoBuf.IExtensible
	{
		public Api_List_FreeAuth() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_FreeAuthInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_FreeAuthInfo>();
		[global::ProtoBuf.ProtoMember(2, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_FreeAuthInfo> item
		{
			get { return _item; }
		}
  
		private int _totalCount = default(int);
		/// <summary>
		/// Optional, so a zero count adds no bytes and an absent tag 1 reads back as 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_IAPAuthResult records, each with bindResult defaulting to 2 when
	/// absent.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_IAPAuthResult")]
	public class Api_List_IAPAuthResult : global::ProtoBuf.IExtensible
	{
		public Api_List_IAPAuthResult() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_IAPAuthResult> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_IAPAuthResult>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_IAPAuthResult> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_MonthlyPackage under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_MonthlyPackage")]
	public class Api_List_MonthlyPackage : global::ProtoBuf.IExtensible
	{
		public Api_List_MonthlyPackage() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_MonthlyPackage> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_MonthlyPackage>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_MonthlyPackage> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_PackageInfo under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_PackageInfo")]
	public class Api_List_PackageInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_PackageInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_PackageInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_PackageInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_PackageInfo> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Reply list with the same layout as Api_List_CommentInfo: items under tag 2 and a required
	/// totalCount under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_ReplyInfo")]
	public class Api_List_ReplyInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_ReplyInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ReplyInfo> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ReplyInfo>();
		[global::ProtoBuf.ProtoMember(2, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ReplyInfo> item
		{
			get { return _item; }
		}
  
		private int _totalCount;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Single repeated list of Api_ResourceItem under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_ResourceItem")]
	public class Api_List_ResourceItem : global::ProtoBuf.IExtensible
	{
		public Api_List_ResourceItem() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_ResourceItem> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_ResourceItem>();
		[global::ProtoBuf.ProtoMember(1, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_ResourceItem> item
		{
			get { return _item; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// The list property here is named tipsInfo rather than item. Binary decoding uses only the
	/// tag, so this name matters only where members are matched by name.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_TipsInfo")]
	public class Api_List_TipsInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_TipsInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_TipsInfo> _tipsInfo = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_TipsInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"tipsInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_TipsInfo> tipsInfo
		{
			get { return _tipsInfo; }
		}
  
		private int _totalCount = default(int);
		/// <summary>
		/// Optional count under tag 2, omitted when 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"totalCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int totalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// Ranking book list: items under tag 2 and a required count under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_TopListBook")]
	public class Api_List_TopListBook : global::ProtoBuf.IExtensible
	{
		public Api_List_TopListBook() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListBook> _item = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListBook>();
		[global::ProtoBuf.ProtoMember(2, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListBook> item
		{
			get { return _item; }
		}
  
		private int _totalcount;
		/// <summary>
		/// This count is spelled totalcount, all lower case. It still decodes through tag 1 alone,
		/// and because it is required it is written even when 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"totalcount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int totalcount
		{
			get { return _totalcount; }
			set { _totalcount = value; }
		}

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// The single repeated field is named list, under tag 1, holding Api_TopListInfo elements.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_TopListInfo")]
	public class Api_List_TopListInfo : global::ProtoBuf.IExtensible
	{
		public Api_List_TopListInfo() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListInfo> _list = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListInfo>();
		[global::ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_TopListInfo> list
		{
			get { return _list; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
	/// <summary>
	/// The single repeated field is named state, under tag 1, holding Api_UserBookState elements;
	/// like the other lists it can only be added to, never replaced.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"Api_List_UserBookState")]
	public class Api_List_UserBookState : global::ProtoBuf.IExtensible
	{
		public Api_List_UserBookState() {}

		private readonly System.Collections.Generic.List<Qualarel.Api.Entity.Api_UserBookState> _state = new System.Collections.Generic.List<Qualarel.Api.Entity.Api_UserBookState>();
		[global::ProtoBuf.ProtoMember(1, Name=@"state", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<Qualarel.Api.Entity.Api_UserBookState> state
		{
			get { return _state; }
		}
  
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		private global::ProtoBuf.IExtension extensionObject;
	}
	
}
