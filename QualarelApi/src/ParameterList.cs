using System;
using System.Collections.Generic;

namespace Qualarel.Api
{
    /// <summary>
    /// 参数列表，使用HashMap存储参数。
    /// </summary>
    public class ParameterList
    {
        /// <summary>
        /// 用于存储参数想的HashMap。
        /// </summary>
        private Dictionary<string, string> paramList;

        /// <summary>
        /// 默认构造。
        /// </summary>
        public ParameterList() 
        {
            // The comparer is the default one and is case-sensitive. Put lowercases names, but Get
            // and ContainsKey do not, so lookups must already use lowercase.
            paramList = new Dictionary<string, string>();
        }

        /// <summary>
        /// 初始化参数列表。
        /// </summary>
        /// <param name="capacity">初始化的数量</param>
        public ParameterList(int capacity) 
        {
            paramList = new Dictionary<string, string>(capacity);
        }

        /// <summary>
        /// 添加参数到列表中。
        /// </summary>
        /// <param name="name">参数名称。</param>
        /// <param name="value">参数的值。</param>
        public void Put(string name, string value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key. Names that differ only
            // in case collide after ToLower. A null name throws NullReferenceException here.
            paramList.Add(name.ToLower(), value);
        }

        /// <summary>
        /// 添加参数到列表中。
        /// </summary>
        /// <param name="name">参数名称。</param>
        /// <param name="value">参数的值。</param>
        public void Put(string name, bool value)
        {
            // bool.ToString gives "True" or "False", with a capital first letter.
            paramList.Add(name.ToLower(), value.ToString());
        }

        /// <summary>
        /// 添加参数列表到列表中。
        /// </summary>
        /// <param name="ps">参数列表。</param>
        public void Put(ParameterList ps)
        {
           // Copies the keys as they are, already lowercased by the source list. Any key already
           // present throws partway through, leaving the earlier entries added.
           Dictionary<string,string>.Enumerator enumerator = ps.paramList.GetEnumerator();
           while (enumerator.MoveNext())
           {
               paramList.Add(enumerator.Current.Key, enumerator.Current.Value);
           }
        }

        /// <summary>
        /// 获得所有名称集合。
        /// </summary>
        /// <returns>名字集合。</returns>
        public IEnumerable<string> KeySet() 
        { 
          // A live view of the keys, not a copy. Calling Put while enumerating it makes the
          // enumeration throw.
          return paramList.Keys;
        }

        /// <summary>
        /// 通过名称获得值。
        /// </summary>
        /// <param name="key">名字。</param>
        /// <returns>值。</returns>
        public string Get(string key) 
        {
            // An indexer on a missing key throws KeyNotFoundException. Call ContainsKey first when
            // the key may be absent.
            return paramList[key];
        }

        /// <summary>
        /// 判断是否存在某名字对。
        /// </summary>
        /// <param name="key">需要判断的名称。</param>
        /// <returns>true：存在；false：不存在。</returns>
        public bool ContainsKey(string key)
        {
            return paramList.ContainsKey(key);
        }
        /// <summary>
        /// 哈希表大小。
        /// </summary>
        /// <returns>哈希表大小。</returns>
        public int Size()
        {
            return paramList.Count;
        }

    }
}
