using System;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// A promotional event that links to a chapter, a book list or an external page.
    /// </summary>
    public class Event : EntityBase
    {
        /// <summary>
        /// Together with BooklistId this ties the event to a book list when Link uses the book-list
        /// form.
        /// </summary>
        public int Id { get; set; }			//活动ID
        public int BooklistId{ get; set; }//相关的书单编号
        public string Name { get; set; }			//书单名称 
        
        /// <summary>
        /// 链接地址：1）图书章节：biz://SSJYCQJ/第一章/
        /// 2）书单：biz://34/
        /// 3）第三方应用：http://www.sina.com.cn/
        /// </summary>
        public string Link { get; set; }			
        /// <summary>
        /// Kept as a remote URL; the UI fetches the image itself.
        /// </summary>
        public string ImageUrl { get; set; }	//图书封面 url
        public string Desc { get; set; }	//描述
        public string ShortDesc { get; set; }	//简短描述
        /// <summary>
        /// 开始时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 过期时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public DateTime EndTime { get; set; }		
    }
}
