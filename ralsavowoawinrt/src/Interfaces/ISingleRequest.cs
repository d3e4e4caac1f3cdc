using ralsavo.woa.winrt.Request;

namespace ralsavo.woa.winrt.Interfaces
{
    /// <summary>
    /// 单次请求接口
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ISingleRequest<T>
    {
        /// <summary>
        /// 请求Uri, relative to the base domain
        /// </summary>
        string Uri { get; }

        /// <summary>
        /// 请求配置
        /// </summary>
        RequestSettings RequestSetting { get; }

        /// <summary>
        /// 返回的结果
        /// </summary>
        T Result { get; set; }
    }
}
