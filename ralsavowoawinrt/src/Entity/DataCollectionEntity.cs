/*
 * Holds the three result fields of a response: a status string where succ marks success, a result
 * code and a description. It has no logic and does not derive from BaseEntity.
 */
namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// DataCollectionEntity
    /// </summary>
    public class DataCollectionEntity
    {
        /// <summary>
        /// 结果，head节点，值为succ表示成功，其他值表示失败
        /// </summary>
        public string Result
        {
            get;
            set;
        }
        /// <summary>
        /// 结果码，login节点，其返回值的含义可参考错误码列表
        /// </summary>
        public string ResultCode
        {
            get;
            set;
        }
        /// <summary>
        /// 结果描述,head节点，其返回值的含义可参考错误码列表
        /// </summary>
        public string ResultMsg
        {
            get;
            set;
        }
    }
}
