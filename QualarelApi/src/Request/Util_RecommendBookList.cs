using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 图书推荐接口
	/// 提供与用户输入关键字相关的推荐图书信息。
	/// 注意：
	/// 由于目前缺少用户浏览习惯数据，推荐算法目前是随机的，非真正意义的推荐流程。
	/// </summary>
	public class Util_RecommendBookList : BaseRequest
	{
		/// <summary>
		/// Every parameter is optional; with both bookids and type unset, the server picks
		/// site-wide seed books.
		/// </summary>
		public Util_RecommendBookList() : base("util.recommendbooklist", 1, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// bookids存在时，全文作为推荐因子。与type参数为任意多个按顺序搭配，比如，第一个关键字第一种category类型，第二个bookid第二种category类型，第三个关键字是第3种category类型，等等；依次等等。
		/// bookids其他情况时，bookids只允许存在一个条图书Bookid。
		/// 所以，导致bookids存在情况比较多，尽量满足需求：
		/// 1、bookids只有一个值，此时，表明本bookids就是关键字，推荐用。
		/// 2、bookids有多个bookid，此时只使用第一个bookid。
		/// 3、bookids有qq,tw,meta:,等关键字，此值不变成为关键字（bookids的开始2个字符只能是qq,tw小写；meta:第一个字符可以不是小写）。
		/// 4、当bookids为空时，type有两个含义：
		/// 4.1   type>0时，表示只用本参数。
		/// 4.2   而type为0时，表示根据常见数据接口的参数决定，整本种子图书。否则，全站种子图书。
		/// 比如：客户端输入：“当楚留香”这个关键字，客户端将此字串作为bookids参数传入。
		/// </summary>
		public void setBookids(string bookids)
		{
			// Only the first id is used when several are given; a qq or tw prefix, or meta:, marks
			// a keyword instead of an id.
			list.Put("bookids", bookids);
		}
		/// <summary>
		/// 推荐因子种子类型，目前取值0到5，具体为：
		/// 0能力取种子图书,取值0时本参数才无效，bookids才起作用
		/// 1取作者种子图书，
		/// 2取出版社种子图书，
		/// 3 取类型种子图书，
		/// 4 取整本种子图书，
		/// 5取tag种子图书。
		/// 需要注意的是：
		/// type无论大于0，还是等于0，都不表示真的相应的图书信息，而是相应的图书种子。比如：type=1时，bookids填入一个作者名称或一个图书ID也只能取出作者种子图书，而不是图书ID对应的图书信息（图书信息使用book.getbooklist接口还得明确bookid；authorid，categoryid，publisherid等同理）。
		/// 
		/// 当bookids为空时，type有两个含义：
		/// 
		/// 1、type>0时，表示只用本参数；
		/// 
		/// 2、type为0时，表示根据常见数据接口的参数决定，整本种子图书。否则，全站种子图书。
		/// 
		/// 需要解释的是
		/// 当type不为0，且bookids有值时；type类型不变，bookids起因子作用，参考值如下：
		/// 
		/// 当type=1时，bookids保存作者名称（不再允许bookid），即所有的有该名称的作者空间的bookid图书均推荐出来；
		/// 
		/// 当type=2时，bookids保存出版社名称（不允许bookid）
		/// 
		/// 当type=3时，bookids保存类型名称（图书类型码0500130000），或亚马逊SalesRank（The Amazon Sales Rank）类型名称（字母+数字），形如：
		/// tw.Fiction>Literature&Fiction>General或0100100000
		/// 而不得为Fiction;
		/// 
		/// 当type=4时，bookids保存bookid图书（一般写法bookid="123456"，这个参数为先，bookid=123456非法，除非这种形式是参数2的意思）
		/// 
		/// 当type=5时，bookids保存tag名称。
		/// </summary>
		public void setType(int type)
		{
			// 0 lets bookids decide; 1 to 5 pick the kind of seed, and bookids must then hold a
			// matching value, for example an author name when the type is 1.
			list.Put("type", type.ToString());
		}
		/// <summary>
		/// 页码（页码起始值为0）
		/// </summary>
		public void setPageIndex(int pageIndex)
		{
			// Pages start at 0.
			list.Put("pageindex", pageIndex.ToString());
		}
		/// <summary>
		/// 每页条数
		/// </summary>
		public void setPageSize(int pageSize)
		{
			list.Put("pagesize", pageSize.ToString());
		}
		/// <summary>
		/// 返回结构类型：有几类返回结构，就分别填入相应数值。
		/// 对应：0，全量结构。包含：basicbookinfo、copyrightbookinfo、carrierbookinfo、resourcebookinfo、listingbookinfo五部分
		/// 1，basicbookinfo返回结构。包含：basicbookinfo部分信息
		/// 2，copyrightbookinfo返回结构。包括：basicbookinfo shopinfo部分信息
		/// 3，carrierbookinfo返回结构。包括：basicbookinfo bookinfo部分信息
		/// 4，resourcebookinfo返回结构。包括：basicbookinfo 作者与编辑推荐语information部分信息
		/// 5，listingbookinfo返回结构。包括：basicbookinfo author 与publish部分信息
		/// </summary>
		public void setSchema(int schema)
		{
			// Valid values are 0 to 5; the value is sent unchecked.
			list.Put("schema", schema.ToString());
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_BookInfo GetResponse()
		{
			Api_List_BookInfo output;
			// Null covers both an error code and an empty reply.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_BookInfo>(response.result);
			}
			catch(Exception e)
			{
			throw new QualarelException("deserialize failed.", e);
			}
			}
			else
			{
			return null;
			}
			return output;
		}
	}
}
