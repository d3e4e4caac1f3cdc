/*
 * Gives every table entity its integer Id column, the only Column here whose second argument is
 * true.
 */
using ZalnoVel.Common.Attributes;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizModel.Entity
{
    public abstract class TableBase:EntityBase
    {
        /// <summary>
        /// 自增主键
        /// 有ID的进行是否是unique的判断，ID不重复
        /// 没有ID的在所有属性满足unique约束条件，属性完全相等
        /// </summary>
        [Column("ID", true)]
        public int Id
        {
            get;
            set;
        }
    }
}
