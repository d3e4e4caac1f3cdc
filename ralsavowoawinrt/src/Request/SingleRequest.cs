/*
 * Base for one-shot API requests. Subclasses set Uri and RequestSetting in their constructors, and
 * Result holds the typed response once it is assigned.
 */
using ralsavo.woa.winrt.Interfaces;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 单次请求
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SingleRequest<T> : ISingleRequest<T> where T : new()
    {
        /// <summary>
        /// 请求Uri
        /// </summary>
        public string Uri { get; protected set; }

        /// <summary>
        /// 请求配置
        /// </summary>
        public RequestSettings RequestSetting { get; protected set; }

        /// <summary>
        /// 内部数据
        /// </summary>
        private T _result;

        /// <summary>
        /// 返回的结果
        /// </summary>
        public T Result
        {
            get
            {
                return this._result;
            }
            set
            {
                this._result = value;
            }
        }
    }
}
