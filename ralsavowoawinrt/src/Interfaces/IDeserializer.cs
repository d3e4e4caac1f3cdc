namespace ralsavo.woa.winrt.Interfaces
{
    /// <summary>
    /// 反序列化接口
    /// </summary>
    public interface IDeserializer
    {
        /// <summary>
        /// 日期格式
        /// </summary>
        string DateFormat { get; set; }

        /// <summary>
        /// 根节点
        /// </summary>
        string RootElement { get; set; }

        /// <summary>
        /// 命名空间
        /// </summary>
        string Namespace { get; set; }

        /// <summary>
        /// Turns the reply text into T.
        /// </summary>
        T Deserialize<T>(string responseContent) where T : new();
    }
}
