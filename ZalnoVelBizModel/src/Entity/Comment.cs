/*
 * Represents one comment on a book as plain settable properties, with the creation time kept as a
 * string rather than a DateTime.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class Comment : EntityBase
    {
        public int CommentId { get; set; } //评论编号
        public int RcId { get; set; }//作者编号
        public int RpId { get; set; }//集团编号
        public int BookId { get; set; }//书籍编号
        public string SDID { get; set; }//设备编号
        public string NickName { get; set; }//作者昵称
        public string Title { get; set; }//评论标题（暂不开放）
        public string Content { get; set; }//评论内容
        public int ReplyCount { get; set; }//评论回复数
        public string Creates { get; set; }//评论时间
        public int Rate { get; set; }//评分
        /// <summary>
        /// ItemWidth and ItemHeight are layout values for showing the comment; nothing here sets
        /// them, so they stay 0 until other code assigns them.
        /// </summary>
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
    }
}
