using System;
using System.Security.Cryptography;
using System.Text;

namespace ralsavo.woa.winrt.Encrypt.DES
{
    /// <summary>
    /// DES加密
    /// </summary>
    internal static class SdkDesTools
    {
        /// <summary>
        /// DES-CBC with PKCS7 padding over the UTF-8 text, returned as Base64. The first 8 bytes of
        /// the key (zero-padded) serve as key and IV.
        /// </summary>
        public static string EncryptStr2Str(string text, string key)
        {
            var keyBytes = new byte[8];
            var raw = Encoding.UTF8.GetBytes(key);
            Array.Copy(raw, keyBytes, Math.Min(raw.Length, keyBytes.Length));
            var data = Encoding.UTF8.GetBytes(text);
            using (var des = new DESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (var encryptor = des.CreateEncryptor(keyBytes, keyBytes))
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
