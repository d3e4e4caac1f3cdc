using Newtonsoft.Json.Linq;

namespace ZalnoVel.Common.Utils
{
    public static class JsonUtil
    {
        /// <summary>
        /// The array under key as items of T; a missing key gives an empty array.
        /// </summary>
        public static T[] ToArray<T>(JObject jsonObj, string key)
        {
            JToken token = jsonObj[key];
            return token == null || token.Type == JTokenType.Null ? new T[0] : token.ToObject<T[]>();
        }
    }
}
