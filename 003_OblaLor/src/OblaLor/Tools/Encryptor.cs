using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace OblaLor.Tools
{
    /// <summary>
    /// A string encryptor and decryptor
    /// </summary>
    public class Encryptor
    {
        
        /// <summary>
        /// The key text used when none is passed in. Only its first 8 characters take part in
        /// encryption.
        /// </summary>
        private string cDONT_LOOK_HERE_SUPER_SECRET = "PLACEHOLDER_ENCRYPTION_KEY";

        /// <summary>
        /// The creator of the Encryptor class. This is the default constructor without a key
        /// </summary>
        public Encryptor()
        {

        }
        /// <summary>
        /// Constructor with a Key
        /// </summary>
        /// <param name="strKey"></param>
        public Encryptor(string strKey)
        {
            // strKey needs at least 8 characters. Substring(0, 8) throws on a shorter or null key,
            // and only when Encrypt or Decrypt runs.
            cDONT_LOOK_HERE_SUPER_SECRET = strKey;
        }

        /// <summary>
        /// Encrypt the passed in string.
        /// </summary>
        /// <param name="Text">The String to encrypt.</param>
        /// <returns>A new encrypted string.</returns>
        public string Encrypt(string strText)
        {
            return Encrypt(strText, cDONT_LOOK_HERE_SUPER_SECRET);
        }
        /// <summary>
        /// Decrypt a passed in string.
        /// </summary>
        /// <param name="Text">The String to decrypt.</param>
        /// <returns>A new normal string.</returns>
        public string Decrypt(string strText)
        {
            return Decrypt(strText, cDONT_LOOK_HERE_SUPER_SECRET);
        }

        /// <summary>
        /// Encrypts a string using DES encryption and an encryption key that possibly was created by a user.
        /// </summary>
        /// <param name="strText">The String to encrypt</param>
        /// <param name="strEncrKey">The key used in encryption.</param>
        /// <returns>The encrypted String</returns>
        private string Encrypt(string strText, string strEncrKey)
        {
            // Decrypt uses the same IV bytes. The two must match, or decryption of this output
            // fails.
            byte[] rbIV64 = {0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef};
            try
            {           
                // DES takes an 8-byte key. The first 8 characters are UTF-8 encoded, so any
                // non-ASCII character among them gives more than 8 bytes, and CreateEncryptor
                // rejects that size.
                byte[] key = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                byte[] input = Encoding.UTF8.GetBytes(strText);

                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                using (MemoryStream ms = new MemoryStream())
                {

                    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, rbIV64), CryptoStreamMode.Write);
                    cs.Write(input, 0, input.Length);
                    // This writes the padded last block, so ms holds the full result only after
                    // this call. Under the default padding, 5 input bytes become 8 and 8 become
                    // 16. Base64 then turns 8 bytes into 12 characters.
                    cs.FlushFinalBlock();
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception)
            {
                // Exceptions reach the caller unchanged, whereas Decrypt turns every failure into
                // an empty string.
                throw;
            }
        }

        /// <summary>
        /// Decrypts an Encrypted rtString with an encryption key that was
        /// created by the user.
        /// </summary>
        /// <param name="strText">The Encrypted String</param>
        /// <param name="sDecrKey">The key used to decrypt.</param>
        /// <returns>the Decrypted rtString.</returns>
        private string Decrypt(string strText, string sDecrKey)
        {
            // Callers cannot tell a failed decryption from an encrypted empty string, because both
            // come back as an empty string.
            byte[] rbIV64 = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            byte[] inputByteArray = new byte[strText.Length];
            try
            {
                byte[] key = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Text that is not valid Base64 throws FormatException here, which the catch below
                // turns into an empty string.
                inputByteArray = Convert.FromBase64String(strText);
                using (MemoryStream ms = new MemoryStream())
                {

                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, rbIV64), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    System.Text.Encoding encoding = System.Text.Encoding.UTF8;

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
