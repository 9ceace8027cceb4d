/*
 * Central logging entry point, used through a lazily created single instance. Stack and exception
 * details are appended to log.txt under the application's startup folder through LogFile.
 * Exception details are always logged. Stack locations are logged only while DebugFlag is set. It
 * also offers a debug message box and a registry check for Outlook.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using OblaLor.ErrorHandler;
using System.Resources;

namespace OblaLor
{
	/// <summary>
	/// Summary description for Logger.
	/// </summary>
	public class Logger
	{
		private static Logger instance;
		private bool DebugFlag; //Hack to see if debug mode was enabled without N49Session
		private IBridgeLog m_Log;
		private const string SEND_QUERY_RESOURCE_ID = "SEND_QUERY";
		private const string RESOURCE_PATH = "OblaLor.N49Logger.LoggerResource";
		private const string DEBUG_FLAG = "debug";
		private const string cOUTLOOKREGISTRYPATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
		private const int STACKTRACE_FRAME_NUM = 3;

		/// <summary>
		/// The instance is created on first use and reused after that.
		/// </summary>
		public static Logger GetInstance()
		{
			if(instance == null)
				instance = new Logger();
			return instance;
		}

		private string m_path = @"\\log.txt";

		private Logger()
		{
			m_path = Application.StartupPath + m_path;

			string[] args = Environment.GetCommandLineArgs();
			DebugFlag = false;
			DebugFlag = true;
			// An argument exactly equal to "debug" also turns the flag on.
			foreach(string str in args)
			{
				if(str == DEBUG_FLAG) DebugFlag = true;
			}
		}

		#region LogStackInfo
		public void LogStackInfo()
		{
			this.LogStackInfo(null);
		}

		/// <summary>
		/// A null exception logs the captured stack frame. A non-null one logs the exception
		/// details instead, and no stack line is written. Frame 3 is counted from the StackInfo
		/// constructor: when entered through the parameterless overload it is that overload's
		/// caller.
		/// </summary>
		public void LogStackInfo(Exception exception)
		{
			if(this.DebugFlag)
			{
				StackInfo stack = new StackInfo(STACKTRACE_FRAME_NUM);
				m_Log = new LogFile(m_path);
				if (exception == null)
				{
					m_Log.SaveLog(stack,exception);
				}
				else 
				{
					m_Log.SaveExceptionInfo(new N49Logger.ExceptionInformation(exception));
				}
				
				m_Log = null;
			}

		}
		#endregion

		#region LogExceptionInfo
		public void LogExceptionInfo(Exception exception)
		{
			this.LogExceptionInfo(exception,string.Empty);
		}		
		
		/// <summary>
		/// Writes unconditionally, whatever DebugFlag holds.
		/// </summary>
		public void LogExceptionInfo(Exception exception,string strInfo)
		{
			N49Logger.ExceptionInformation exceptionInfo = new N49Logger.ExceptionInformation(exception,strInfo);
			m_Log = new LogFile(m_path);
			m_Log.SaveExceptionInfo(exceptionInfo);
		}
		#endregion
		#region SendException
		public void SendException(Exception exception)
		{
			this.SendException(exception, string.Empty); 
		}
		
		public void SendException(Exception exception, string strOther)
		{
			// The wait cursor covers building the exception information; the exception is then
			// logged to the file.
			Cursor.Current = Cursors.WaitCursor;
			N49Logger.ExceptionInformation exceptionInfo = new N49Logger.ExceptionInformation(exception, strOther);
			SendExceptionForm o = new SendExceptionForm(exceptionInfo);

			Cursor.Current = Cursors.Default;
			LogExceptionInfo(exception);
		}
		#endregion

		#region Debuging
		public void DebugMessageBox(string strMessage)
		{
			MessageBox.Show(strMessage, "Debug Mode On", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		#endregion

		#region IsOutlookInstalled
		public bool IsOutlookInstalled()
		{
			// Only the presence of Outlook's App Paths key under HKLM is tested; the executable
			// itself is not checked.
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(cOUTLOOKREGISTRYPATH);

			if(regKey == null)
			{	//Outlook not registered
				return false;
			}

			//Outlook installed
			return true;
		}
		#endregion
	}
}
