using System;
using System.Data;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AccpacCOMAPI;

namespace OblaLor.Tools
{
	/// <summary>
	/// Summary description for N49Tools.
	/// </summary>
	public class N49Tools
	{
		//==============================================
		// Implementation
		//==============================================
		[DllImport("kernel32", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

		[DllImport("kernel32", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		private static extern int GetExitCodeProcess(IntPtr hProcess, out int lpExitCode);

		[DllImport("kernel32", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern int CloseHandle(IntPtr hObject);
        
		// information bit, you can find this 
		// in the Platform SDK download for help files
		[DllImport("shell32.dll", CharSet=CharSet.Ansi)]
		private static extern uint ShellExecute(IntPtr hwnd, string lpOperation,
			string lpFile, string lpParameters, string lpDirectory,int nShowCmd);

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		private static extern bool CreateProcess(
			string lpApplicationName,
			string lpCommandLine,
			IntPtr lpProcessAttributes,
			IntPtr lpThreadAttributes,
			bool bInheritHandles,
			uint dwCreationFlags,
			IntPtr lpEnvironment,
			string lpCurrentDirectory,
			ref STARTUPINFO lpStartupInfo,
			out PROCESS_INFORMATION lpProcessInformation);

		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint WaitForSingleObject(
			IntPtr hHandle, // handle to object
			uint dwMilliseconds // time-out interval
			) ;

		private const int PROCESS_ALL_ACCESS = 0x1F0FFF;
		private const int STILL_ACTIVE = 0x00000103;
		private const int INFINITE = 0xFFFF;

		private const string cREGISTRY_ACCPAC = "Software\\ACCPAC INTERNATIONAL, INC.\\ACCPAC";
		private const string cREGISTRY_TOP = "Top";
		private const string cREGISTRY_LEFT = "Left";
		private const string cREGISTRY_WIDTH = "Width";
		private const string cREGISTRY_HEIGHT = "Height";

		/// <summary>
		/// Convert a <paramref name="strTarget"/>(string) to a 
		/// <paramref name="T"/> enum
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="strTarget"></param>
		/// <returns></returns>
		public static T StringToEnum<T>(string strTarget)
		{
			// Enum.IsDefined is case-sensitive, so a name in the wrong case is rejected here even
			// though the Parse call below ignores case.
			if(Enum.IsDefined(typeof(T), strTarget))
				return (T)Enum.Parse(typeof(T), strTarget, true);
			else
				throw new Exception(string.Format("String <{0}> is not defined in {1}", strTarget, typeof(T).ToString()));
		}

		/// <summary>
		/// Determines if the keycode is a Number or Key such as delete or minus
		/// </summary>
		/// <param name="iKeyCode"></param>
		/// <returns></returns>
		public static bool IsNumber(Keys iKeyCode)
		{
			// Accepts the top-row digits, the keypad digits, Backspace, the keypad decimal point
			// and both minus keys. Every other key, including Delete, returns false.
			if(((int)iKeyCode >= (int)Keys.D0 && (int)iKeyCode <= (int)Keys.D9) ||
				((int)iKeyCode >= (int)Keys.NumPad0 && (int)iKeyCode <= (int)Keys.NumPad9) ||
				((int)iKeyCode == (int)Keys.Back) ||
				((int)iKeyCode == (int)Keys.Decimal) ||
				((int)iKeyCode == (int)Keys.Subtract) ||
				((int)iKeyCode == (int)Keys.OemMinus))
				return true;

			return false;
		}

		/// <summary>
		/// Calls the regsvr32 for registering DLL. OCX files
		/// </summary>
		/// <param name="Directory"></param>
		/// <param name="FileName"></param>
		public static void RegisterOCX(string Directory, string FileName)
		{
			// regsvr32 is started from the system directory by full path, so a copy in the working
			// directory is never picked up.
			string SystemPath = Environment.SystemDirectory;

			PROCESS_INFORMATION lpProcessInformation = new PROCESS_INFORMATION();
			STARTUPINFO lpStartupInfo = new STARTUPINFO();

			// The first token of the command line is passed to regsvr32 as its own argv[0]. The
			// real arguments begin only after the first space.
			bool bResult = CreateProcess(
				SystemPath + "\\regsvr32.exe",
				"OblaLor /s \"" + FileName + "\"",
				IntPtr.Zero,
				IntPtr.Zero,
				false,
				0,
				IntPtr.Zero,
				Directory,
				ref lpStartupInfo, 
				out lpProcessInformation);

			if(!bResult)
				throw new Exception("Create Process Failed");

			// This blocks the calling thread until regsvr32 exits. On a UI thread the window stops
			// repainting while the registration runs.
			WaitForSingleObject(lpProcessInformation.hProcess, INFINITE) ;

			// Only the process handle is closed here. The thread handle in hThread is left open.
			CloseHandle(lpProcessInformation.hProcess);
		}

		/// <summary>
		/// Calls the regsvr32 for registering DLL. OCX files
		/// </summary>
		/// <param name="Directory"></param>
		/// <param name="FileName"></param>
		public static void RegisterOCXWithMsg(string Directory, string FileName)
		{
			// This variant omits the silent switch, so regsvr32 shows its own success or failure
			// dialog, and the call only returns after the user dismisses it.
			string SystemPath = Environment.SystemDirectory;

			PROCESS_INFORMATION lpProcessInformation = new PROCESS_INFORMATION();
			STARTUPINFO lpStartupInfo = new STARTUPINFO();

			bool bResult = CreateProcess(
				SystemPath + "\\regsvr32.exe",
				"OblaLor \"" + FileName + "\"",
				IntPtr.Zero,
				IntPtr.Zero,
				false,
				0,
				IntPtr.Zero,
				Directory,
				ref lpStartupInfo, 
				out lpProcessInformation);

			if(!bResult)
				throw new Exception("Create Process Failed");

			WaitForSingleObject(lpProcessInformation.hProcess, INFINITE) ;
		}

		public static void RegisterFile(string FilePath)
		{
			// A zero handle means no owner window.
			RegisterFile(IntPtr.Zero, FilePath);
		}

		public static void RegisterFile(IntPtr OwnerHwnd, string FilePath)
		{
			string SystemPath = Environment.SystemDirectory;
			// Registration runs with the ENG folder under the install directory as the working
			// directory, so a relative FilePath is resolved against that folder.
			string Directory = N49Session.GetInstallDirectory(true) + "\\NT53A\\ENG\\";
			
			PROCESS_INFORMATION lpProcessInformation = new PROCESS_INFORMATION();
			STARTUPINFO lpStartupInfo = new STARTUPINFO();

			bool bResult = CreateProcess(
				SystemPath + "\\regsvr32.exe",
				"OblaLor /s \"" + FilePath + "\"",
				IntPtr.Zero,
				IntPtr.Zero,
				false,
				0,
				IntPtr.Zero,
				Directory,
				ref lpStartupInfo, 
				out lpProcessInformation);

			if(!bResult)
				throw new Exception("Create Process Failed");

			// The wait result is stored but never checked, and neither handle from the process
			// information is closed.
			uint uiResult = WaitForSingleObject(lpProcessInformation.hProcess, INFINITE);
		}

		/// <summary>
		/// Displays a Message Box in the shape of a stop sign
		/// </summary>
		/// <param name="strMessage"></param>
		/// <param name="strTitle"></param>
		public static void ErrorBox(string strMessage, string strTitle)
		{
			MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Formats a double or string to currency string.
		/// 
		/// <para>The result will be containing a comma</para>
		/// This method will not be able to format value with more than 3 decimal places
		/// </summary>
		/// <param name="oData">the target value to be converted</param>
		/// <returns>the formatted string in currency notation</returns>
		public static string FormatStringToCurrency(object oData) 
		{
			return FormatStringToCurrency(oData, true);
		}

		/// <summary>
		/// Formats a double or string to currency string.  
		/// This method will not be able to format value with more than 3 decimal places
		/// </summary>
		/// <param name="oData">the target value to be converted</param>
		/// <param name="bComma">specify whether to include comma as thousand separator</param>
		/// <returns>the formatted string in currency notation</returns>
		public static string FormatStringToCurrency(object oData, bool bComma)
		{
			string text;
			double value = Convert.ToDouble(oData);

			// Values strictly between -1000 and 1000 never need a separator. For example, 999.5
			// gives "999.50" and 1234.5 gives "1,234.50" when bComma is true.
			if (value > -1000 && value < 1000)
				text = string.Format("{0:0.00}", value);
			else
			{
				if (bComma)
					text = String.Format("{0:0,0.00}", value);
				else
					text = String.Format("{0:0.00}", value);
			}

			return text;
		}

		/// <summary>
		/// Get's the top-left X and Y, width and height, of the application form passed
		/// and saves it under \Software\ACCPAC INTERNATIONAL, INC.\ACCPAC registry in
		/// a subkey named with the programs name.
		/// </summary>
		/// <param name="form">the form to save</param>
		public static void SetProgramPosition(Form form)
		{
			int iTop = form.Top;
			int iLeft = form.Left;
			int iWidth = form.Width;
			int iHeight = form.Height;
			// Application.ProductName is the registry subkey name, so every form in the same
			// product shares one saved position.
			String strProgName = Application.ProductName;

			SetProgramPosition(iTop, iLeft, iWidth, iHeight, strProgName);
		}


		/// <summary>
		/// Sets the top-left X and Y, width and height, of the application form passed
		/// </summary>
		/// <param name="iTop"></param>
		/// <param name="iLeft"></param>
		/// <param name="iWidth"></param>
		/// <param name="iHeight"></param>
		/// <param name="strProgName"></param>
		public static void SetProgramPosition(int iTop, int iLeft,
			int iWidth, int iHeight, String strProgName)
		{
			Microsoft.Win32.RegistryKey RegistryKeyAccpac;
			Microsoft.Win32.RegistryKey RegistryKeyProgram;
			// OpenSubKey returns null when the ACCPAC key does not exist under HKCU, so the
			// key is created in that case.
			RegistryKeyAccpac = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(cREGISTRY_ACCPAC, true);
			if (RegistryKeyAccpac == null)
				RegistryKeyAccpac = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(cREGISTRY_ACCPAC);
			RegistryKeyProgram = RegistryKeyAccpac.CreateSubKey(strProgName, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
			RegistryKeyProgram.SetValue(cREGISTRY_HEIGHT, iHeight);
			RegistryKeyProgram.SetValue(cREGISTRY_LEFT, iLeft);
			RegistryKeyProgram.SetValue(cREGISTRY_TOP, iTop);
			RegistryKeyProgram.SetValue(cREGISTRY_WIDTH, iWidth);
			// Only the program subkey is closed. The parent ACCPAC key handle is left open.
			RegistryKeyProgram.Close();
		}

		/// <summary>
		/// Retrieves the top-left X and Y, width and height from the registry 
		/// and set it to the current form size and position
		/// </summary>
		/// <param name="form">the form to set</param>
		public static void GetProgramPosition(Form form)
		{
			try
			{
				// Each value is read separately, so a missing key or value stops partway. The
				// fields set before that point keep their new values.
				form.Top = GetProgramPosition(Application.ProductName, cREGISTRY_TOP);
				form.Left = GetProgramPosition(Application.ProductName, cREGISTRY_LEFT);
				form.Height = GetProgramPosition(Application.ProductName, cREGISTRY_HEIGHT);
				form.Width = GetProgramPosition(Application.ProductName, cREGISTRY_WIDTH);
			}
			catch (NullReferenceException)
			{

			}
		}

		/// <summary>
		/// Gets specified information of the specified program
		/// </summary>
		/// <param name="strProgramName"></param>
		/// <param name="strPosition"></param>
		public static int GetProgramPosition(String strProgramName, String strPosition)
		{
			int iPosition;
			Microsoft.Win32.RegistryKey RegistryKey;
			RegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
				cREGISTRY_ACCPAC + "\\" + strProgramName);

			// GetValue returns null for a missing value, and casting null to int throws
			// NullReferenceException. The caller relies on that exception type.
			iPosition = (int) RegistryKey.GetValue(strPosition);

			return iPosition;
		}

		/// <summary>
		/// Initializes other styles of the Windows rather than the default one
		/// </summary>
		public static void SetVisualStyle()
		{
			Application.VisualStyleState = System.Windows.Forms.VisualStyles.VisualStyleState.NonClientAreaEnabled;
		}

		public static void ShowAboutBRAVIVIA(string strProductName , string strProductVers ) 
		{
			OblaLor.Forms.AboutForm objAbout = new OblaLor.Forms.AboutForm( strProductName , strProductVers );
			objAbout.ShowDialog();
		}

		/// <summary>
		/// Creates a new instance of the object's type and copies the
		/// public, non-constant fields of the source object into it.
		/// </summary>
		/// <param name="SrcObject"></param>
		/// <returns></returns>
		public static object MemberwiseClone(object SrcObject)
		{
			// Passing true lets the clone be created through a non-public parameterless
			// constructor. A type without one throws.
			object DstObject = Activator.CreateInstance(SrcObject.GetType(), true);

			// GetFields with no flags returns only public instance and static fields. Private
			// state and properties are not copied, and reference-typed fields end up shared
			// between the source and the copy.
			FieldInfo[] SrcFields = SrcObject.GetType().GetFields();
			foreach(FieldInfo field in SrcFields)
			{
				// Literal fields are const values and cannot be set through reflection. Static
				// fields are not skipped and get written back onto themselves.
				if((field.Attributes & FieldAttributes.Literal) != FieldAttributes.Literal)
				{
					field.SetValue(DstObject, field.GetValue(SrcObject));
				}
			}
			return DstObject;
		}

		/// <summary>
		/// Copies the public, non-constant fields of the source object into
		/// an existing target object of the same type.
		/// </summary>
		/// <param name="DstObject">The target object</param>
		/// <param name="SrcObject">The source object</param>
		public static void MemberwiseCopy(ref object DstObject, Object SrcObject)
		{
			// Both objects must have exactly the same runtime type. A derived type counts as a
			// mismatch.
			if(!DstObject.GetType().Equals(SrcObject.GetType()))
			{
				throw new Exception("MemberwiseCopy::Object Types don't match");
			}
			FieldInfo[] SrcFields = DstObject.GetType().GetFields();
			foreach(FieldInfo field in SrcFields)
			{
				if((field.Attributes & FieldAttributes.Literal) != FieldAttributes.Literal)
				{
					field.SetValue(DstObject, field.GetValue(SrcObject));
				}
			}
		}

		/// <summary>
		/// gets the company id for the current session
		/// </summary>
		/// <returns></returns>
		public static string GetCompanyId()
		{
			String Company = String.Empty;

			try
			{
                // Any failure here, whether a missing session or a failed cast, drops into the INI
                // fallback below.
                Company = ((IAccpacSession)N49Session.GetInstance().Session).CompanyID;
			}
			catch
			{
				// Actual Development, some session objects does not obtain
				// Live Session and does not have CompanyId
				String strFilePath = Application.StartupPath + "\\AccpacInfo.ini";
				if( System.IO.File.Exists(strFilePath) )
				{
					INIReader objReader = new INIReader(strFilePath);
					// If the INI file has no CompanyId entry, the result depends on what INIReader
					// returns.
					Company = objReader.ReadValue("ACCPAC", "CompanyId");
				}
				else
				{
					MessageBox.Show("Find Accpac registry infomation failed.") ;
					// This terminates the whole process with exit code -1 and skips the normal
					// form-closing handlers.
					Environment.Exit(-1) ;
				}
			}

			return Company;
		}

		private enum enumShellType
		{
			/// <summary>
			/// Only eSHELL_SYNCHRONOUS makes the wrapper wait for the launched program.
			/// </summary>
			eSHELL_ASYNCHRONOUS = 0, // Asynchronous Shell Execute. 
			eSHELL_SYNCHRONOUS       // Synchronous Shell Execute. 
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SECURITY_ATTRIBUTES
		{
			public int length;
			public IntPtr lpSecurityDescriptor;
			public bool bInheritHandle;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public uint dwProcessId;
			public uint dwThreadId;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct STARTUPINFO
		{
			public uint cb;
			public string lpReserved;
			public string lpDesktop;
			public string lpTitle;
			public uint dwX;
			public uint dwY;
			public uint dwXSize;
			public uint dwYSize;
			public uint dwXCountChars;
			public uint dwYCountChars;
			public uint dwFillAttribute;
			public uint dwFlags;
			public short wShowWindow;
			public short cbReserved2;
			public IntPtr lpReserved2;
			public IntPtr hStdInput;
			public IntPtr hStdOutput; 
			public IntPtr hStdError;
		}

		private static double N49ShellExecute(IntPtr OwnerHwnd, string FilePath, string Parameters)
		{
			return N49ShellExecute(OwnerHwnd, FilePath, Parameters, enumShellType.eSHELL_ASYNCHRONOUS);
		}

		private static double N49ShellExecute(IntPtr OwnerHwnd, string FilePath, string Parameters,
			enumShellType ShellType)
		{
			uint lQuick;
			// A show command of 0 starts the program with its window hidden.
			lQuick = ShellExecute(OwnerHwnd, "open", FilePath, Parameters,
				System.IO.Directory.GetCurrentDirectory(), 0);

			if(ShellType == enumShellType.eSHELL_SYNCHRONOUS)
			{
				// Repeat the Loop and wait for the Run program to exit
				int lProcessId = fWait(lQuick);
			}
			// The return value of ShellExecute is widened to double. Values of 32 or less mean the
			// launch failed.
			return lQuick;
		}

		private static int fWait(uint lProgID)
		{
			int GVAL = 0 ;
			// The value passed in is whatever ShellExecute returned, and OpenProcess treats it as
			// a process id.
			IntPtr ProcHandle = OpenProcess(PROCESS_ALL_ACCESS, 0, lProgID);														 
			GetExitCodeProcess(ProcHandle, out GVAL);
			// This polls in a tight loop with no sleep, keeping one core busy until the exit code
			// is no longer STILL_ACTIVE (0x103). A process that really exits with 259 therefore
			// looks the same as one still running.
			while (GVAL == STILL_ACTIVE) 
			{
				GetExitCodeProcess(ProcHandle, out GVAL) ;
			}
			CloseHandle(ProcHandle);
			return GVAL;
		}

		/// <summary>
		/// What this does is parse the string and searches for a single quotation sign
		/// and doubles then so that when passed to a parameter in a sql statement it will
		/// read it as a single qoutation mark 
		/// </summary>
		/// <param name="strQuery"></param>
		/// <returns></returns>
		public static string MakeSQLSafe(string strQuery)
		{
			// Only single quotes are doubled. For example, O'Brien becomes O''Brien. The caller
			// still has to add the enclosing quotes.
			string strNewQuery = strQuery.Replace("'", "''");
			return strNewQuery;
		}

		/// <summary>
		/// This method takes a string and escapes any characters that will cause
		/// issues when used in the value piece of a LIKE operation.  It does not
		/// delimit the value in quotes - that should be handled outside this method.
		/// </summary>
		/// <param name="strValue">The value to use in the value part of a LIKE operation.</param>
		/// <returns>An escaped string, properly formatted for use in a SQL LIKE operation.</returns>
		public static string EscapeLikeValue(string strValue)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < strValue.Length; i++) 
			{
				char c = strValue[i];
				switch (c) 
				{
					case '*':
					case '%':
					case '[':
					case ']':
						// Wrapping a character in brackets makes LIKE match it literally. For
						// example, 50% becomes 50[%]. Underscore and question mark are not
						// escaped.
						sb.Append("[").Append(c).Append("]");
						break;
					case '\'':
						sb.Append("''");
						break;
					default:
						sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// 將轉譯過後的字串轉回原來的字串
		/// </summary>
		/// <param name="originalString">欲轉換的字串</param>
		/// <returns></returns>
		public static string RemoveSpecialEntity(string originalString)
		{
			// "&amp;" is decoded first, so "&amp;lt;" turns into "&lt;" on this call rather than
			// being decoded twice. Quote entities are not handled.
			string tempString =	originalString.Replace("&amp;", "&");
			tempString = tempString.Replace("&lt;", "<");
			tempString = tempString.Replace("&gt;", ">");

			return tempString;
		}

		/// <summary>
		/// 將原始字串加上HTML或XML所使用的轉譯符號
		/// </summary>
		/// <param name="originalString">欲轉換的字串</param>
		/// <returns></returns>
		public static string AddSpecialEntity(string originalString)
		{
			// The ampersand must be escaped before the angle brackets, or the ampersands just
			// introduced by "&lt;" and "&gt;" would be escaped a second time.
			string tempString =	originalString.Replace("&", "&amp;");
			tempString = tempString.Replace("<", "&lt;");
			tempString = tempString.Replace(">", "&gt;");

			return tempString;
		}

        /// <summary>
        /// returns the OS verion the program is currently running on
        /// </summary>
        public static string GetOSVersion()
        {
            System.Management.ManagementObjectSearcher mosOS = new System.Management.ManagementObjectSearcher("SELECT * FROM  Win32_OperatingSystem");
            System.Management.ManagementObjectCollection moc = mosOS.Get();
            System.Management.ManagementObjectCollection.ManagementObjectEnumerator moe = moc.GetEnumerator();
            // This assumes WMI returns at least one Win32_OperatingSystem instance. If it returns
            // none, Current is invalid and the next line throws.
            moe.MoveNext();

            String OS = moe.Current.GetPropertyValue("Caption").ToString();

            return OS;
        }
    }
}
