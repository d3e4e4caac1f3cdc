using System;
using System.Security.Cryptography;
using System.Text;

namespace ralsavo.woa.winrt.Encrypt
{
    /// <summary>
    /// RSA加密
    /// </summary>
    internal static class RsaHelper
    {
        /// <summary>
        /// Built-in 1024-bit public key in .NET XML form, used until the store holds another key
        /// in the same form.
        /// </summary>
        public const string DefaultPublicKeyString = "<RSAKeyValue><Modulus>y3vEADnBKxpQebz8QTD5al/EpHOuXPpmo1xQa/4/uNU9l8kTc7v1QA7lHuQ4gTmltHwJaxd01Y8jRj42vxUihGXnCi9l1FeJuSOZqC8JldL5YRS6esu6LFvkWUG1igwZhs3up6IvNPdlxLlzWzxF6qWQre2otTXjX3JO0WrLUX8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Encrypts the UTF-8 text with PKCS#1 v1.5 padding and returns Base64.
        /// </summary>
        public static string Encrypt(string text, string publicKey)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }
    }
}
