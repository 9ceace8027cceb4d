/*
 * Writes diagnostics to a text file at a fixed path by appending. Every call opens the file,
 * writes the lines and closes it again, so no handle is held between calls.
 */
using System;

namespace OblaLor
{
	/// <summary>
	/// Summary description for LogFile.
	/// </summary>
	internal class LogFile : IBridgeLog
	{
		#region consts
		private const string STACK_INFO_HEADER = "StackInfo";
		private const string FILE_NAME_PREFIX = "File Name: ";
		private const string METHOD_NAME_PREFIX = "Method Name: ";
		private const string LINE_NUMBER_PREFIX = "Line Number: ";
		private const string EXCEPTION_HEADER = "Exception Info";
		#endregion
		private string m_filepath;
		public LogFile(string FilePath)
		{
			m_filepath = FilePath;
		}

		public void SaveLog(StackInfo Stack)
		{
			this.SaveLog(Stack,null);
		}
		
		#region SaveLog(Stack,Exception);
		/// <summary>
		/// Writes a StackInfo header with the file name, method name and line number. An exception
		/// section follows only when e is not null.
		/// </summary>
		public void SaveLog(StackInfo Stack, Exception e)
		{
			TextFileWriter writer = new TextFileWriter(m_filepath);
			writer.OpenFile();

			writer.WriteLine(STACK_INFO_HEADER);
			writer.WriteLine(FILE_NAME_PREFIX + Stack.FileName);
			writer.WriteLine(METHOD_NAME_PREFIX + Stack.MethodName);
			writer.WriteLine(LINE_NUMBER_PREFIX + Stack.LineNumber);
			if (e != null)
			{
				writer.WriteLine(EXCEPTION_HEADER);
				writer.WriteLine(e.ToString());
			}
			writer.Close();			
		}
		#endregion

		/// <summary>
		/// Writes the whole ExceptionInformation text as one entry.
		/// </summary>
		public void SaveExceptionInfo(N49Logger.ExceptionInformation exceptionInfo)
		{
			TextFileWriter writer = new TextFileWriter(m_filepath);
			writer.OpenFile();
			writer.WriteLine(exceptionInfo.ToString());
			writer.Close();
		}
	}
}
