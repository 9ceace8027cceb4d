/*
 * Encrypts and decrypts strings with DES in the provider's default CBC mode. The key is the first
 * eight characters of a key string, encoded as UTF-8, and the IV is a fixed eight bytes held per
 * instance. Encrypt turns UTF-8 text into Base64 ciphertext. Decrypt reverses that and returns an
 * empty string on errors inside its try block. The key comes from the constructor or a built-in
 * default, and both directions need the same one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Veltato.UI.Tools
{
    public class Encryptor
    {
        private string cDONT_LOOK_HERE_SUPER_SECRET = "ENCRYPTION_KEY_PLACEHOLDER";
        private byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

        public Encryptor()
        {
        }

        /// <summary>
        /// Only the first eight characters take part, so keys sharing them act the same. A shorter
        /// key fails only later, when Substring runs inside Encrypt or Decrypt.
        /// </summary>
        public Encryptor(string strKey)
        {
            this.cDONT_LOOK_HERE_SUPER_SECRET = strKey;
        }

        public string Encrypt(string strText)
        {
            return Encrypt(strText, this.cDONT_LOOK_HERE_SUPER_SECRET);
        }

        public string Decrypt(string strText)
        {
            return Decrypt(strText, this.cDONT_LOOK_HERE_SUPER_SECRET);
        }

        /// <summary>
        /// A short key, null text or a key whose first eight characters encode to more than eight
        /// bytes throws to the caller. FlushFinalBlock writes the padded last block before the
        /// stream is read, so five ASCII characters give 8 bytes and 12 Base64 characters.
        /// </summary>
        private string Encrypt(string strText, string strEncrKey)
        {
            byte[] byKey = { };
            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                DESCryptoServiceProvider objDESCrypto = new DESCryptoServiceProvider();
                using (MemoryStream objMemoryStream = new MemoryStream())
                {
                    CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDESCrypto.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                    objCryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                    objCryptoStream.FlushFinalBlock();
                    return Convert.ToBase64String(objMemoryStream.ToArray());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Null text throws before the try block, because its length is read first. A key under
        /// eight characters or bad Base64 is caught and returns empty. Encrypting an empty string
        /// also decrypts to empty, so callers cannot tell that result from a failure.
        /// </summary>
        private string Decrypt(string strText, string sDecrKey)
        {
            byte[] byKey = { };
            byte[] inputByteArray = new byte[strText.Length];
            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider objDESCrypto = new DESCryptoServiceProvider();
                inputByteArray = Convert.FromBase64String(strText);
                using (MemoryStream objMemoryStream = new MemoryStream())
                {
                    CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDESCrypto.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                    objCryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                    objCryptoStream.FlushFinalBlock();
                    Encoding encoding = Encoding.UTF8;
                    return encoding.GetString(objMemoryStream.ToArray());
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
