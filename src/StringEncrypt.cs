using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace TView
{
    /// <summary>
    /// Keeps a secret (the SMTP password) as text fit for the config file: AES with a key derived
    /// from the machine and user names, so the text only opens for the same user on the same
    /// machine. Written as base64 of the random IV followed by the cipher text.
    /// </summary>
    public static class StringEncrypt
    {
        private static readonly byte[] _salt = Encoding.UTF8.GetBytes("TView e-mail alert password");

        private static byte[] Key()
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Environment.MachineName + "\\" + Environment.UserName, _salt, 10000))
            {
                return derive.GetBytes(32);
            }
        }

        public static string EncryptString(SecureString secret)
        {
            byte[] plain = Encoding.UTF8.GetBytes(ToInsecureString(secret));
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    Array.Clear(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>
        /// An empty text, or one that does not open here (made by another user or machine), gives
        /// an empty password.
        /// </summary>
        public static SecureString DecryptString(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
                return ToSecureString("");
            try
            {
                byte[] data = Convert.FromBase64String(encrypted);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key();
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                        SecureString secret = ToSecureString(Encoding.UTF8.GetString(plain));
                        Array.Clear(plain, 0, plain.Length);
                        return secret;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.log("Unable to decrypt the stored password: " + e.Message);
                return ToSecureString("");
            }
        }

        public static SecureString ToSecureString(string text)
        {
            SecureString secret = new SecureString();
            foreach (char c in text)
                secret.AppendChar(c);
            secret.MakeReadOnly();
            return secret;
        }

        private static string ToInsecureString(SecureString secret)
        {
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secret);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
