using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalnoVel.BizService.Log
{
    /// <summary>
    /// Encrypts the statistics query text with the statistics server's RSA public key.
    /// </summary>
    public static class AnalyticsRSAEncrypt
    {
        /// <summary>
        /// 统计服务器的1024位公钥。The matching private key is in stubs/keys/statistics-private.xml,
        /// which the statistics receiver stand-in decrypts with.
        /// </summary>
        private const string PUBLIC_KEY = "<RSAKeyValue><Modulus>moLPkRNVwWCm3PV+IK2zRr3LXAepRhF5/2CyvZLO51H3GyVsmjZL/58QZZVBSzOLJE26Rk3Yf/yMxDgI306buZQvv8veKvXjZ1MtXdlHraneZnEmYzHQSYUKKXu2K+Lp/9bqESeWQG77qMv6TZF1VhFdw8SIkVPDZJJAa7umnl8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// PKCS#1 v1.5 padding takes 11 bytes of each block.
        /// </summary>
        private const int PADDING_SIZE = 11;

        /// <summary>
        /// The UTF-8 bytes of text, encrypted (PKCS#1 v1.5) in blocks of at most 117 bytes; the
        /// ciphertext blocks (128 bytes each) are joined and returned as lowercase hex, so the
        /// result can go into a URL as it is.
        /// </summary>
        public static string RsaEncrypt(string text)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
            StringBuilder hex = new StringBuilder();
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(PUBLIC_KEY);
                int blockSize = rsa.KeySize / 8 - PADDING_SIZE;
                for (int offset = 0; offset < plain.Length; offset += blockSize)
                {
                    byte[] block = new byte[Math.Min(blockSize, plain.Length - offset)];
                    Buffer.BlockCopy(plain, offset, block, 0, block.Length);
                    foreach (byte b in rsa.Encrypt(block, false))
                    {
                        hex.Append(b.ToString("x2"));
                    }
                }
            }
            return hex.ToString();
        }
    }
}
