using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class UserVipChapterInfo : EntityBase
    {
        /// <summary>
        /// Server-side chapter identifier.
        /// </summary>
        public int ChapterId { get; set; }//章节编号
        public string ChapterName { get; set; }//章节名称
        public bool IsFree { get; set; }//是否免费

        /// <summary>
        /// 价格变更为： 幅度10万虚拟币 ，对应人民币10万元单位
        /// </summary>
        public int Price { get; set; }//章节价格
        /// <summary>
        /// Kept as an int rather than a bool so that every purchase state the server sends can be
        /// stored.
        /// </summary>
        public int IsOrdered { get; set; }//兼容所有的章节购买状态
    }
}
