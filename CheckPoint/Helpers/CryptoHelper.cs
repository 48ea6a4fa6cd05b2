using System;
using System.Security.Cryptography;
using System.Text;

namespace CheckPoint.Helpers
{
    public static class CryptoHelper
    {
        /* Base64 text, AES-CBC with PKCS7: the key is the SHA-256 of the key string, the IV the bytes of iv */
        public static string Decrypt(string cipherText, string key, string iv)
        {
            var cipher = Convert.FromBase64String(cipherText);

            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                // A SHA-256 hash is 32 bytes, so this is always AES-256 whatever the length of the
                // key string.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                // The iv string must give exactly 16 UTF-8 bytes, or setting the IV throws.
                aes.IV = Encoding.UTF8.GetBytes(iv);

                using (var decryptor = aes.CreateDecryptor())
                {
                    /* throws on a text that is not UTF-8 */
                    return new UTF8Encoding(false, true).GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }
    }
}
