/*
 * Appends lines to a file. OpenFile must be called before WriteLine, and Close afterwards.
 * FileShare.ReadWrite lets other writers and readers use the file while it is open.
 */
using System.IO;

namespace OblaLor
{
	/// <summary>
	/// Summary description for TextFileWriter.
	/// </summary>
	public class TextFileWriter
	{
		private string m_path;

		private FileStream m_file;
		private StreamWriter m_stream;
		public TextFileWriter(string filepath)
		{
			m_path = filepath;
		}

		public void OpenFile()
		{
			m_file = new FileStream(m_path,FileMode.Append,FileAccess.Write,System.IO.FileShare.ReadWrite);
			m_stream = new StreamWriter(m_file);
		}

		public void WriteLine(string line)
		{
			m_stream.WriteLine(line);
		}

		public void Close()
		{
			// Closing the writer flushes buffered lines into the stream before the stream itself
			// is closed.
			m_stream.Close();
			m_stream.Dispose();
			m_file.Close();
			m_file.Dispose();
		}
	}
}
