/*
 * Runs "book.search" and decodes the matching books into an Api_List_BookInfo. Every filter is
 * optional and is set after the parameterless constructor. String filters such as key, authorname
 * or sort go in verbatim, while integer filters become decimal text.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_Search : BaseRequest
	{
		public Book_Search() : base("book.search", 1, "protobuf", null, null, false, false)
		{
			
		}
		/// <summary>
		/// key is stored as given, with no trimming or escaping here.
		/// </summary>
		public void setKey(string key)
		{
			this.list.Put("key", key);
		}
		public void setCateid(int cateid)
		{
			this.list.Put("cateid", cateid.ToString());
		}
		/// <summary>
		/// isVip and isfinish take strings rather than bools, so the caller chooses the exact text
		/// sent.
		/// </summary>
		public void setIsVip(string isVip)
		{
			this.list.Put("isvip", isVip);
		}
		public void setPageIndex(int pageIndex)
		{
			this.list.Put("pageindex", pageIndex.ToString());
		}
		public void setPageSize(int pageSize)
		{
			this.list.Put("pagesize", pageSize.ToString());
		}
		public void setIsfinish(string isfinish)
		{
			this.list.Put("isfinish", isfinish);
		}
		public void setAuthorname(string authorname)
		{
			this.list.Put("authorname", authorname);
		}
		public void setBookname(string bookname)
		{
			this.list.Put("bookname", bookname);
		}
		public void setCopyrightname(string copyrightname)
		{
			this.list.Put("copyrightname", copyrightname);
		}
		public void setSort(string sort)
		{
			this.list.Put("sort", sort);
		}
		public void setBookFormat(int bookFormat)
		{
			this.list.Put("bookformat", bookFormat.ToString());
		}
		public void setSchema(int schema)
		{
			this.list.Put("schema", schema.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		/// <summary>
		/// An empty body gives null rather than an empty list, even when the code is zero.
		/// </summary>
		public Api.Entity.Api_List_BookInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_BookInfo>(this.response.result);
				}
				catch (Exception e)
				{
					throw new QualarelException("deserialize failed.", e);
				}
			}
			return null;
		}
	}
}
