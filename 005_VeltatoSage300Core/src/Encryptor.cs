/*
 * Encrypts and decrypts strings with DES, taking the key from the first eight characters of a key
 * string and using the same eight-byte IV in both directions, and carries ciphertext as Base64.
 * The public methods pass the static Key to the private overloads, so changing Key affects every
 * later call, and text encrypted under one key decrypts to an empty string under another.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Veltato.Sage300.Core
{
    public static class Encryptor
    {
        /// <summary>
        /// Public and mutable; only its first eight characters reach the cipher, so keys that share
        /// those eight characters behave alike.
        /// </summary>
        public static String Key = "ENCRYPTION_KEY_PLACEHOLDER";
        public static string Encrypt(string strText)
        {
            return Encrypt(strText, Key);
        }

        public static string Decrypt(string strText)
        {
            return Decrypt(strText, Key);
        }

        /// <summary>
        /// Encrypts the specified text.
        /// </summary>
        /// <param name="strText">The text to encrypt.</param>
        /// <param name="strEncrKey">The key to encrypt with.</param>
        /// <returns></returns>
        private static String Encrypt(string strText, string strEncrKey)
        {
            byte[] byKey = { };
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            try
            {
                // DES needs exactly eight key bytes: a key shorter than eight characters makes
                // Substring throw, and non-ASCII characters give more than eight bytes, which
                // makes CreateEncryptor throw; both end in the catch.
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                var utf8Text = System.Text.Encoding.UTF8.GetBytes(strText);
                var des = new DESCryptoServiceProvider();
                using (MemoryStream ms = new MemoryStream())
                {
                    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                    cs.Write(utf8Text, 0, utf8Text.Length);
                    // Writes the final padded block; without it the last partial block would be
                    // missing from the stream.
                    cs.FlushFinalBlock();
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception e)
            {
                // On any failure the exception's message is returned as the result instead of
                // Base64 text.
                return e.Message;
            }

        }

        /// <summary>
        /// Decrypts the specified text.
        /// </summary>
        /// <param name="strText">The text to Decrypt.</param>
        /// <param name="sDecrKey">The key to decrypt with.</param>
        /// <returns></returns>
        private static String Decrypt(String strText, String sDecrKey)
        {
            byte[] byKey = { };
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            byte[] inputByteArray = new byte[strText.Length];
            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Text that is not valid Base64 throws here and ends in the catch.
                inputByteArray = Convert.FromBase64String(strText);
                using (var ms = new MemoryStream())
                {
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    Encoding encoding = Encoding.UTF8;
                    return encoding.GetString(ms.ToArray());
                }
            }
            catch (Exception)
            {
                // A wrong key or damaged text gives an empty string, never text that looks decrypted.
                return string.Empty;
            }
        }
    }
}
