using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Veltato.Sage300.Core.Connection
{
    #region Encryptor
    /// <summary>
    /// Class containing functions to encrypt data using the Data Encryption Standard (DES) to encrypt prior to storing in a file.
    /// </summary>
    public class Encryptor
    {
        // Encryption key
        private string cDONT_LOOK_HERE_SUPER_SECRET = "ENCRYPTION_KEY_PLACEHOLDER";

        #region Constructors
        /// <summary>
        /// Uses the built-in key.
        /// </summary>
        public Encryptor()
        {

        }

        /// <summary>
        /// Only the first 8 characters are used, and they must encode to exactly 8 UTF-8 bytes. A
        /// shorter or multi-byte key makes Encrypt throw and Decrypt return an empty string.
        /// </summary>
        public Encryptor(string strKey)
        {
            cDONT_LOOK_HERE_SUPER_SECRET = strKey;
        }
        #endregion

        #region Encryption Functions
        /// <summary>
        /// Output is Base64 text, so it can be stored with BinaryWriter.Write(string).
        /// </summary>
        public string Encrypt(string strText)
        {
            return Encrypt(strText, this.cDONT_LOOK_HERE_SUPER_SECRET);
        }

        public string Decrypt(string strText)
        {
            return Decrypt(strText, this.cDONT_LOOK_HERE_SUPER_SECRET);
        }

        /// <summary>
        /// Encrypt using DES
        /// </summary>
        /// <param name="strText">String to encrypt.</param>
        /// <param name="strEncrKey">Encryption key.</param>
        /// <returns></returns>
        private string Encrypt(string strText, string strEncrKey)
        {
            byte[] byKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            try
            {
                // Get the key
                byte[] key = UTF8Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));

                // Convert the text to encrypt into a byte array
                byte[] byteText = UTF8Encoding.UTF8.GetBytes(strText);

                // Create a new instance of DES
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                // Encrypt the data
                using (MemoryStream ms = new MemoryStream())
                {
                    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, byKey), CryptoStreamMode.Write);
                    cs.Write(byteText, 0, byteText.Length);
                    // Must run before ms.ToArray; without it the final padded block is missing
                    // from the output.
                    cs.FlushFinalBlock();

                    return Convert.ToBase64String(ms.ToArray());
                };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Decrypt using DES
        /// </summary>
        /// <param name="strText">String to decrypt.</param>
        /// <param name="sDecrKey">Encryption key.</param>
        /// <returns></returns>
        private string Decrypt(string strText, string sDecrKey)
        {
            byte[] byKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            // A null strText throws here, outside the try, instead of giving an empty string.
            byte[] inputByteArray = new byte[strText.Length];

            try
            {
                // Get the key
                byte[] key = UTF8Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));

                // Create a new instance of DES class
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                // Convert the text we are trying to decrypt into a byte array
                inputByteArray = Convert.FromBase64String(strText);

                // Decrypt the text
                using (MemoryStream ms = new MemoryStream())
                {
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, byKey), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // Padding is checked here, so a wrong key usually throws at this point.
                    cs.FlushFinalBlock();
                    System.Text.Encoding encoding = System.Text.Encoding.UTF8;

                    return encoding.GetString(ms.ToArray());
                };
            }
            catch (Exception)
            {
                // A wrong key or damaged text gives an empty string, never text that looks decrypted.
                return string.Empty;
            }
        }
        #endregion
    }
    #endregion
}
