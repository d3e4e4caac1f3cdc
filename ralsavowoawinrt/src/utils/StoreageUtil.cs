using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ralsavo.woa.winrt.utils
{
    /// <summary>
    /// 配置存储, kept as one JSON file in the user's isolated storage; when that store cannot be
    /// used the values live in memory only.
    /// </summary>
    internal static class StoreageUtil
    {
        private const string FileName = "woa.cfg";
        private static readonly object Sync = new object();
        private static Dictionary<string, JToken> _values;

        /// <summary>
        /// Returns the stored value, or defaultValue when the key is missing, null or not a T.
        /// </summary>
        public static T TryToGetIsoValue<T>(string key, T defaultValue = default(T))
        {
            lock (Sync)
            {
                JToken value;
                if (Load().TryGetValue(key, out value) && value != null && value.Type != JTokenType.Null)
                {
                    try
                    {
                        return value.ToObject<T>();
                    }
                    catch (JsonException)
                    {
                    }
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores the value and writes the file; a null value clears the key.
        /// </summary>
        public static void SetIsoValue(string key, object value)
        {
            lock (Sync)
            {
                Load()[key] = value == null ? null : JToken.FromObject(value);
                try
                {
                    using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
                    using (var writer = new StreamWriter(new IsolatedStorageFileStream(FileName, FileMode.Create, store)))
                    {
                        writer.Write(JsonConvert.SerializeObject(_values));
                    }
                }
                catch (IOException)
                {
                }
                catch (IsolatedStorageException)
                {
                }
            }
        }

        private static Dictionary<string, JToken> Load()
        {
            if (_values != null)
            {
                return _values;
            }
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    if (store.FileExists(FileName))
                    {
                        using (var reader = new StreamReader(new IsolatedStorageFileStream(FileName, FileMode.Open, store)))
                        {
                            _values = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (IsolatedStorageException)
            {
            }
            catch (JsonException)
            {
            }
            return _values ?? (_values = new Dictionary<string, JToken>());
        }
    }
}
