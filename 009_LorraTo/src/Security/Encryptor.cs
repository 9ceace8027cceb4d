/*
 * Converts text to Base64 DES ciphertext and back, using one static key and IV for both
 * directions, so Decrypt expects only strings that Encrypt produced.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace LorraTo.Security
{
    public class Encryptor
    {
        private static byte[] _key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        private static byte[] _IV = { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 };

        public static String Decrypt(string data)
        {
            // Null or empty input returns an empty string before any Base64 decoding is tried.
            if (String.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            else
            {
                byte[] input = Convert.FromBase64String(data);

                DESCryptoServiceProvider dec = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, dec.CreateDecryptor(_key, _IV),
                    CryptoStreamMode.Write);
                cs.Write(input, 0, input.Length);
                // The final flush removes the padding; input that is not Base64 or not valid
                // ciphertext throws.
                cs.FlushFinalBlock();

                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static String Encrypt(string data)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(data);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(_key, _IV),
                CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Padding fills the last 8-byte block: 5 UTF-8 bytes give 8 cipher bytes, or 12 Base64
            // characters, and empty text still gives one block.
            cs.FlushFinalBlock();

            return Convert.ToBase64String(ms.ToArray());
        }
    }
}
