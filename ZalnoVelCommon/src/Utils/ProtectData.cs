/*
 * Encrypts strings with the Windows data protection API under the current user's key and stores
 * them as Base64. Only the same user account can decrypt them. DecryptData throws on text that is
 * not valid Base64 or that cannot be unprotected.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Keeps a secret at rest encrypted for the current user (the system's data protection).
    /// </summary>
    public static class ProtectData
    {
        public static string EncryptData(string text)
        {
            if (text == null)
            {
                return null;
            }
            // No extra entropy is given, so the user's key alone protects the data.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string DecryptData(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null and empty input are returned unchanged.
                return text;
            }
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
