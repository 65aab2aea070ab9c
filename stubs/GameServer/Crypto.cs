// Stand-in for the game's server: the body cipher the client's GameAPI uses (AES-128-CBC, PKCS7,
// key and IV the MD5 of the client's KEY and IV texts, bodies as base64 text).
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class Crypto
    {
        // The texts GameAPI (src/GameAPI.Packs.cs) holds as KEY and IV.
        private const string KEY = "KEY_PLACEHOLDER_";
        private const string IV = "IV_PLACEHOLDER__";

        public static string Encrypt(string plain)
        {
            using (Aes aes = Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string base64)
        {
            using (Aes aes = Create())
            {
                byte[] data = Convert.FromBase64String(base64.Trim());
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(KEY));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(IV));
            return aes;
        }
    }
}
