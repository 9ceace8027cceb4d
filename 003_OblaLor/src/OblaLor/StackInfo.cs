/*
 * Records the file name, method and line number of a single stack frame when it is constructed.
 */
using System.Diagnostics;

namespace OblaLor
{
	internal class StackInfo
	{
		private string m_FileName;
		private string m_MethodName;
		private int m_LineNumber;
		
		public StackInfo(int index)
		{
			// true asks for file and line information. Without debug symbols these come back as
			// null and 0.
			StackTrace st = new StackTrace(true);
			// index counts from this constructor, which is frame 0, so 1 is the method that
			// created the StackInfo.
			StackFrame sf = st.GetFrame(index);
			this.m_FileName = sf.GetFileName();
			this.m_MethodName = sf.GetMethod().ToString();
			this.m_LineNumber = sf.GetFileLineNumber();
		}

		public string FileName
		{
			get { return m_FileName; }
		}

		public string MethodName
		{
			get
			{
				Debug.Assert(m_MethodName != null,"m_MethodName is null");
				return m_MethodName;
			}
		}

		public int LineNumber
		{
			get { return m_LineNumber; }
		}
	}
}
