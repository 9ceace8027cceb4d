using System;
using System.Text;

namespace OblaLor.Tools
{
	/// <summary>
	/// 把字串轉成Byte Array
	/// </summary>
	public class StringToByteArray
	{
		/// <param name="str">the source string to be converted</param>
		/// <returns>converted (destination) bye array</returns>
		public static byte[] Convert(String str)
		{
			// ASCII encoding turns every character above 0x7F into '?', so one byte per character
			// is always produced and non-ASCII text is lost.
			ASCIIEncoding AsciiEnc = new ASCIIEncoding();
			return AsciiEnc.GetBytes(str);
		}
	}
}
