/*
 * Implements IDeserializer with Json.NET. Deserialize returns a default T for null input, throws
 * for an empty string, and otherwise returns the parsed object, or that default if parsing throws.
 */
using System;
using Newtonsoft.Json;
using ralsavo.woa.winrt.Interfaces;

namespace ralsavo.woa.winrt
{
    public class JsonDeserializer : IDeserializer
    {
        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }

        public T Deserialize<T>(string responseContent) where T : new()
        {
            // This is default(T) for value types and a new instance from the parameterless
            // constructor for reference types.
            var result = default(T) != null ? default(T) : Activator.CreateInstance<T>();

            if (responseContent == null)
            {
                return result;
            }
            if (string.IsNullOrEmpty(responseContent))
            {
                throw new ArgumentNullException("The response content is null.");
            }
            try
            {
                result = JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch
            {
            }
            return result;
        }
    }
}
