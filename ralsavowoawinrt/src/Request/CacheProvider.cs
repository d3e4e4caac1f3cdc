/*
 * Provides the cache that CacheClient uses, keyed by the string it is constructed with. As
 * written, Get returns default(T) for every key, and Save, Clear and the constructor keep nothing.
 * So CacheClient.Get with useCache true still sends a request each time and never reads back saved
 * data.
 */
namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 缓存提供程序
    /// </summary>
    class CacheProvider
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="key"></param>
        public CacheProvider(string key)
        {
        }

        /// <summary>
        /// 保存缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="item"></param>
        public void Save(string key, object item)
        {

        }

        /// <summary>
        /// 得到缓存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get<T>(string key)
        {
            return default(T);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void Clear()
        {

        }
    }
}
