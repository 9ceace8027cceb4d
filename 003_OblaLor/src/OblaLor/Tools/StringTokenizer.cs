using System;

namespace OblaLor.Tools
{
	/// <summary>
	/// StringTokenizer splits the specified text into tokens. Because you need to break 
	/// up a string that describes name-value pairs and use the pairs, your only choices 
	/// are to either use the String.split method or use the StringTokenizer class. 
	/// Because the string is fairly simple, we will use the StringTokenizer class.
	/// </summary>
	public class StringTokenizer : Entity
	{
		#region Properties

		/// <summary>
		/// the number of tokens tokenized
		/// </summary>
		public int Count { get { return m_lNumTokens; } }

		#endregion

		#region Construction

		public StringTokenizer(){}

		/// <param name="line">the string to break apart</param>
		/// <param name="delimeters">the token string delimeter</param>
		public StringTokenizer(String line, String delimeters) 
		{
			// The constructors tokenize at once, so Count is valid immediately after construction.
			Tokenize(line, delimeters);
		}

		/// <param name="line">the string to break apart</param>
		/// <param name="delimeters">multiple tokens string delimters</param>
		public StringTokenizer(String line, char[] delimeters) 
		{
			Tokenize(line, delimeters);
		}

		/// <summary>
		/// breaks apart the given line into pieces delimited by <paramref name="delimeters"/>
		/// </summary>
		/// 
		/// <param name="line">the string that will be broken apart</param>
		/// <param name="delimeters">the strings that the line will be further separated by</param>
		public void Tokenize(String line, String delimeters) 
		{
			Tokenize(line, delimeters.ToCharArray());
		}

		
		/// <summary>
		/// breaks apart the given line into pieces delimited by <paramref name="delimeters"/>
		/// </summary>
		/// <param name="line">the string that will be broken apart</param>
		/// <param name="delimeters">the char that the line will be further separated by</param>
		public void Tokenize(String line, char[] delimeters) 
		{
			// Adjacent delimiters produce empty tokens. For example, "a,,b" split on ',' gives
			// three tokens: "a", "" and "b". An empty line gives one empty token.
			m_astrtokens = line.Split(delimeters);
			// The index is not reset here, so calling Tokenize again on the same instance
			// continues from the old position. Next may then skip tokens or return empty.
			m_lNumTokens = m_astrtokens.Length;
		}


		/// <returns>wether there are more tokens in the list</returns>
		public bool HasMoreTokens() { return m_lIndex < m_lNumTokens; }

		/// <returns>the next token string in the list</returns>
		public String Next()
		{
			// Running past the end returns an empty string rather than throwing, so a real empty
			// token cannot be told apart from the end. Use HasMoreTokens to check.
			if (!HasMoreTokens()) return String.Empty; // eof reached
			return m_astrtokens[m_lIndex++];
		}

		/// <returns>the first element of the stack, moving the index pointer to it</returns>
		public String First() 
		{ 
			if (m_astrtokens == null) return String.Empty;
			m_lIndex = 0;
			// The index stays at 0, so a following Next returns this same first token again.
			return m_astrtokens[m_lIndex]; 
		}

		/// <returns>the last element of the stack, moving the index pointer to it</returns>
		public String Last() 
		{ 
			if (m_astrtokens == null) return String.Empty;
			// The index points at the last token, so a following Next returns it once more before
			// HasMoreTokens turns false.
			m_lIndex = m_lNumTokens - 1;
			return m_astrtokens[m_lIndex]; 
		}

		#endregion

		#region Attributes

		private int m_lIndex; // the index pointer
		private int m_lNumTokens; // the number of tokens in the list
		private String[] m_astrtokens;

		#endregion


	}
}
