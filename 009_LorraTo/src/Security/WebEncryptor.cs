/*
 * Encrypts strings to bytes and decrypts them back using DES in CBC mode with PKCS7 padding, a
 * caller-supplied key and a fixed IV. Before encryption each character becomes its ISO-8859-1 byte
 * written as two uppercase hex digits, and decryption reverses this, so the plaintext under the
 * cipher is always an ASCII hex string. A conversion mode picks between direct ISO-8859-1
 * conversion and a Base64 round trip. Decryption tries the saved mode first, retries with the
 * other, and stores a mode on its first call for later calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LorraTo.Security;
using System.IO;

namespace LorraTo.Security
{
    public class WebEncryptor
    {
        /// <summary>
        /// None means no mode has been chosen yet; SavedConvertType is static, so the choice is
        /// shared process-wide.
        /// </summary>
        private enum ConversionType { None = 0, Convert = 1, Encode = 2 }
        private static ConversionType SavedConvertType = ConversionType.None;
        static Encoding encoding = Encoding.GetEncoding("iso-8859-1");
        public static byte[] EncryptFromString(string stringToEncrypt, byte[] key)
        {
            ConversionType _ConvertType = SavedConvertType;
            if (_ConvertType == ConversionType.None) { _ConvertType = ConversionType.Convert; }

            // Encrypts in Encode mode, converting both the hex text and the IV directly with
            // ISO-8859-1.
            return EncryptFromString(stringToEncrypt, key, ConversionType.Encode);
        }

        static byte[] EncryptFromString(string stringToEncrypt, byte[] key, ConversionType convertType)
        {
            // Example: "Hi" gives bytes 0x48 0x69 and hex "4869"; those four bytes pad to one
            // 8-byte block of ciphertext.
            string _HexEncryption = StringToHex(stringToEncrypt);

            byte[] _HexBytes;
            if (convertType == ConversionType.Convert)
                _HexBytes = GetBytes(_HexEncryption);
            else
                _HexBytes = encoding.GetBytes(_HexEncryption);
            byte[] _ResultantData = EncryptData(_HexBytes, key, convertType);
            return _ResultantData;
        }

        /// <summary>
        /// The fixed eight-character IV string yields 8 bytes, the DES block size. The key must be
        /// 8 bytes, or setting Key throws.
        /// </summary>
        static byte[] EncryptData(byte[] data, byte[] key, ConversionType convertType)
        {
            string _ivString = "VeltatoA";

            byte[] _ivBytes;
            if (convertType == ConversionType.Convert)
                _ivBytes = GetBytes(_ivString);
            else
                _ivBytes = encoding.GetBytes(_ivString);

            byte[] _ByteArray = new byte[0];
            byte[] _DecryptedBytes = new byte[0];

            DES des = DES.Create();
            des.IV = _ivBytes;
            des.Key = key;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform desencrypt = des.CreateEncryptor();
            // Encrypts the whole buffer in one call with padding, so the output length is the
            // input rounded up to a multiple of 8, plus a full block when the input is already
            // aligned.
            _ByteArray = desencrypt.TransformFinalBlock(data, 0, data.Length);

            return _ByteArray;
        }

        /// <summary>
        /// Starts with the saved mode, or Convert when none is saved. On any exception it retries
        /// once with the other mode and lets a second failure propagate. The finally stores the
        /// mode last tried, and only when none is saved yet, even if both attempts fail.
        /// </summary>
        public static string DecryptToString(byte[] data, byte[] key)
        {
            ConversionType _ConvertType = SavedConvertType;
            if (_ConvertType == ConversionType.None) { _ConvertType = ConversionType.Convert; }

            try
            {
                try
                {
                    return DecryptToString(data, key, _ConvertType);
                }
                catch
                {
                    if (_ConvertType == ConversionType.Convert) { _ConvertType = ConversionType.Encode; } else { _ConvertType = ConversionType.Convert; }
                    return DecryptToString(data, key, _ConvertType);
                }
            }
            finally
            {
                if (SavedConvertType == ConversionType.None) { SavedConvertType = _ConvertType; }
            }
        }

        static string DecryptToString(byte[] data, byte[] key, ConversionType convertType)
        {
            // Trailing zero bytes are stripped before decrypting; the recovered hex is then turned
            // back into characters, e.g. "4869" becomes "Hi".
            byte[] _DecryptedBytes = DecryptData(TrimData(data), key, convertType);
            string _PlainEncryptionText;
            if (convertType == ConversionType.Convert)
                _PlainEncryptionText = WebEncryptor.GetString(_DecryptedBytes);
            else
                _PlainEncryptionText = encoding.GetString(_DecryptedBytes);
            _PlainEncryptionText = HexToString(_PlainEncryptionText);
            return _PlainEncryptionText;
        }

        static byte[] DecryptData(byte[] data, byte[] key, ConversionType convertType)
        {
            // Empty input returns empty, so the caller yields an empty string.
            if (data.Length == 0) return data;

            string _ivString = "VeltatoA";

            byte[] _ivBytes;
            if (convertType == ConversionType.Convert)
                _ivBytes = GetBytes(_ivString);
            else
                _ivBytes = encoding.GetBytes(_ivString);

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            MemoryStream msDecrypted = new MemoryStream(data);
            CryptoStream csDecrypted =
                new CryptoStream(msDecrypted, DES.CreateDecryptor(key, _ivBytes), CryptoStreamMode.Read);
            // StreamReader reads the plaintext as text with its default encoding; for ASCII hex
            // that is a byte-for-byte round trip back through the chosen mode.
            StreamReader srDecrypt = new System.IO.StreamReader(csDecrypted);

            try
            {
                // do it this way to remove empty bytes (so we don't have partial strings being return from Read(byte,,) commands
                string _DecryptedText = srDecrypt.ReadToEnd();
                byte[] _DecryptedArray;
                if (convertType == ConversionType.Convert)
                    _DecryptedArray = GetBytes(_DecryptedText);
                else
                    _DecryptedArray = encoding.GetBytes(_DecryptedText);
                return TrimData(_DecryptedArray);
            }
            catch (Exception cex) when (cex is CryptographicException || cex is ArgumentException)
            {
                // Mono reports the same short final block as an ArgumentException
                if (cex is ArgumentException || cex.Message.Contains("Length of the data to decrypt is invalid."))
                {
                    // A length that is not a multiple of 8 usually comes from TrimData stripping
                    // zero bytes that really ended the ciphertext. Appending a zero and recursing
                    // restores them one at a time, e.g. 14 bytes become 15, then 16, and decrypt.
                    int _length = data.Length;
                    // This requires integral bytes... so if the length is already a multiple of 8, throw original exception
                    if (_length % 8 == 0)
                        throw cex;

                    // Otherwise, let's add one byte and try again
                    byte[] _newData = new byte[_length + 1];
                    data.CopyTo(_newData, 0);

                    return DecryptData(_newData, key, convertType);
                }
                // Other errors, such as bad padding from a wrong key, are rethrown so
                // DecryptToString can retry with the other mode.
                throw cex;
            }
        }
        #region Encode and Decode functions

//        OK the important part.I believe since Altezo doesn't handle binary characters well
//go from Binary to Hex;
        static string StringToHex(string originalString)
        {
            // Characters outside ISO-8859-1 become the encoding's replacement byte. BitConverter
            // gives "48-69" and removing the dashes gives "4869".
            byte[] bytes = encoding.GetBytes(originalString);
            string _Hex = BitConverter.ToString(bytes);
            string _Start = _Hex.Replace("-", "");
            return _Start;
        }
//Hex 2 (ascii) String		
        static string HexToString(string hex)
        {
            // Integer halving means an odd-length string loses its last digit; a pair that is not
            // hex throws FormatException.
            byte[] bytes = new Byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                string bt = hex.Substring(i * 2, 2);
                bytes[i] = Convert.ToByte(bt, 16);
            }
            string _End = encoding.GetString(bytes);
            return _End;
        }
//A little trimming helper
        public static byte[] TrimData(byte[] data)
        {
            // Returns data cut after its last non-zero byte, keeping zeros in between, e.g.
            // {5,0,7,0,0} becomes {5,0,7}. When no byte after index 0 is non-zero, the result is
            // empty, because the backward loop stops before index 0 and leaves j at 0 or -1.
            if (data.Length == 0) return data;
            int j =0;  //declaring start for trimming 
	 
            for (int i = 0; i < data.Length; i++) 
            { 
                byte b = data[i]; 
                if (b == 0) 
                { 
                    if (i.Equals(data.Length - 1) || data[i + 1] == 0) 
                    { 
                        j = i -1; 
                            break;
                    } 
                }	 
            } 
	 
            for (int i = (data.Length) -1; i>0; i--) 
	        { 
                byte b1 = data[i]; 
                if (b1 != 0) 
                { 
                    j = i; 
                    break; 
                } 
            }

            if (j == 0)
                return new byte[0];

            var newInstructionData = new byte[j + 1];
            if (j == data.Length)
                return data;
                
            for (int i=0; i<= j ; i++) 
            { 
                newInstructionData[i] = data[i]; 
            } 
	 
            return newInstructionData;
        }

        #region encode



        private static string Base64Encode(string plainText)
        {
            byte[] plainTextBytes = encoding.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
        #endregion
        #region decode

        /// <summary>
        /// Text that is not valid Base64 comes back unchanged; valid text is decoded twice, once to
        /// test it and once to use it.
        /// </summary>
        private static string Base64Decode(string base64EncodedData)
        {
            if (TryGetFromBase64String(base64EncodedData))
            {
                byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                return encoding.GetString(base64EncodedBytes);
            }
            else
                return base64EncodedData;
        }
        #endregion
        #region main
        /// <summary>
        /// String to Byte
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>byte value</returns>
        public static byte[] GetBytes(string value)
        {
            // The Base64 round trip returns exactly the ISO-8859-1 bytes of value, e.g. "AB"
            // becomes "QUI=" and then 0x41 0x42.
            string base64Data = Base64Encode(value);
            return Convert.FromBase64String(base64Data);
        }//static byte[] GetBytes(string value)

        /// <summary>
        /// Byte to String
        /// </summary>
        /// <param name="value">byte value</param>
        /// <returns>string value</returns>
        public static string GetString(byte[] value)
        {
            // ToBase64String output always parses, so Base64Decode takes its decoding branch and
            // returns the ISO-8859-1 text of value, e.g. 0x48 0x69 gives "Hi".
            string base64Data = Convert.ToBase64String(value);
            return Base64Decode(base64Data);
        }//static string GetString(byte[] value)
        /// <summary>
        /// Check if the data is base64String or plain text.
        /// </summary>
        /// <param name="input">Input data</param>
        /// <returns>True/False</returns>
        private static bool TryGetFromBase64String(string input)
        {
            byte[] buffer = null;
            try
            {
                // Only FormatException counts as not Base64; a null input throws
                // ArgumentNullException out of this method.
                buffer = Convert.FromBase64String(input);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        #endregion
        #endregion

    }
}
