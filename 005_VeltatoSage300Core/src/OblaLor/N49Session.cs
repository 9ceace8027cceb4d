using System;
using System.Diagnostics;
using System.IO;

// Accpac References
using AccpacCOMAPI;
using AccpacSessionManager;
using AccpacSignonManager;
using Microsoft.Win32;

namespace OblaLor
{
	/// <summary>
	/// Summary description for N49Session.
	/// </summary>
	internal class N49Session
	{

		#region Data Members
		/// <summary>
		/// Unique Session Identifier.
		/// </summary>
		private const string cAPPID = "XY";

		/// <summary>
		/// Unique Program Identifier.
		/// </summary>
		private const string cROTO = "XY0001";

		/// <summary>
		/// Session (singleton).
		/// </summary>
		private static N49Session s_Instance;

		/// <summary>
		/// Accpac SessionManager object.
		/// </summary>
		private AccpacSessionManager.AccpacSessionMgr m_AccpacSessionManager;

		/// <summary>
		/// Accpac Session object.
		/// </summary>
		private AccpacCOMAPI.AccpacSession m_Session;

		/// <summary>
		/// The current version id.
		/// </summary>
		private static string mVersionID;

		/// <summary>
		/// Object handle.
		/// </summary>
		private string m_strObjectHandle = string.Empty;

		/// <summary>
		/// Sign-on id passed by ref to CreateSession. LoadSession sets it from RegisterSignon.
		/// </summary>
		private int m_iSignonID;

		/// <summary>
		/// Sage Accpac registry folder name, when running Accpac in 32 bit OS
		/// </summary>
		private const string ACCPAC_REGISTRY_32BITFOLDER = @"SOFTWARE\ACCPAC International, Inc.\ACCPAC\Configuration\";

		/// <summary>
		/// Sage Accpac registry folder name, when running Accpac in 64 bit OS
		/// </summary>
		private const string ACCPAC_REGISTRY_64BITFOLDER = @"SOFTWARE\Wow6432Node\ACCPAC International, Inc.\ACCPAC\Configuration\";

		/// <summary>
		/// Registry key holding the Sage Accpac installation location.
		/// </summary>
		private const string ACCPAC_REGISTRY_KEY = "Programs";
		private const string ACCPAC_REGISTRY_SHAREDDATA = "SharedData";

		/// <summary>
		/// Integer representation of bit size for 32 bit OS
		/// </summary>
		private const int OS32BITSIZE = 4;

		/// <summary>
		/// Integer representation of bit size for 64 bit OS
		/// </summary>
		private const int OS64BITSIZE = 8;

		private const string cSYSTEMVIEW = "AS0020";
		private const string cFIELD_DATABASE = "DATABASE";
		private const string cSTR_DSN = "Data Source=";
		private const string cSTR_ORGID = "ORGID=";
		private const string DATABASE_TYPE_FIELD_ID = "DRIVERID";

        #endregion


        #region Properties
        /// <summary>
        /// Return the VersionID already used or a new VersioID for the current executable.
        /// </summary>
        public static string VersionID
		{
			get
			{
				// Every read re-reads the file version of accpac.exe and replaces the stored
				// value, so a value given to the setter lasts only until the next read.
				mVersionID = GetVersionNumber();
				return mVersionID;
			}
			set
			{
				mVersionID = value;
			}
		}

		/// <summary>
		/// Return a session object.
		/// </summary>
		public AccpacSession Session
		{
			get {return m_Session;}
			set {m_Session = value;}
		}

		/// <summary>
		/// Get the object handle.
		/// </summary>
		public string ObjectHandle
		{
			get {return m_strObjectHandle;}
		}

		/// <summary>
		/// Get the Sign On ID.
		/// </summary>
		public int SignOnID
		{
			get {return m_iSignonID;}
		}
		#endregion

        #region Constructor/Destructor
        /// <summary>
        /// N49Session Constructor. Initializes the AccpacSessionManager.
        /// </summary>
        private N49Session()
        {
            // Create the session manager object
            m_AccpacSessionManager = new AccpacSessionManager.AccpacSessionMgr();

        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the current N49Session instance.
        /// </summary>
        /// <returns>Returns the current N49Session instance.</returns>
        public static N49Session GetInstance()
        {
            // The version is read once and cached in mVersionID. Later calls reuse it.
            if (string.IsNullOrEmpty(mVersionID))
            {
                mVersionID = GetVersionNumber();
            }
            return GetInstance(string.Empty, mVersionID);
        }

        /// <summary>
        /// Returns the current N49Session instance.
        /// </summary>
        /// <param name="strObjectHandle">Window Object Handle</param>
        /// <returns>Returns the current N49Session instance.</returns>
        public static N49Session GetInstance(string strObjectHandle)
        {
            if (string.IsNullOrEmpty(mVersionID))
            {
                mVersionID = GetVersionNumber();
            }
            return GetInstance(strObjectHandle, mVersionID);
        }

        /// <summary>
        /// Get the version number of the installed accpac.exe
        /// </summary>
        /// <returns></returns>
        public static string GetVersionNumber()
        {
            // GetVersionInfo throws FileNotFoundException when accpac.exe is not under the Runtime
            // folder of the registered install directory.
            string InstallDirectory = GetInstallDirectory() + @"\Runtime\accpac.exe";
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(InstallDirectory);
            return fvi.FileVersion;
        }

        /// <summary>
        /// Get the install directory for Sage 300
        /// </summary>
        /// <returns>Installation Directory.</returns>
        public static string GetInstallDirectory()
        {
            string strLocation = String.Empty;

            try
            {
                RegistryKey rk = Registry.LocalMachine;

                RegistryKey rks;
                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. A 64-bit process
                // reads the Wow6432Node branch, which holds keys written for 32-bit programs.
                if (IntPtr.Size == OS32BITSIZE)
                    rks = rk.OpenSubKey(ACCPAC_REGISTRY_32BITFOLDER);
                else if (IntPtr.Size == OS64BITSIZE)
                    rks = rk.OpenSubKey(ACCPAC_REGISTRY_64BITFOLDER);
                else
                    rks = rk.OpenSubKey(ACCPAC_REGISTRY_32BITFOLDER);

                // If the key is absent, OpenSubKey returns null and this line throws. The catch
                // below wraps that failure.
                strLocation = (string)rks.GetValue(ACCPAC_REGISTRY_KEY);
                rk.Close();
            }
            catch (Exception e)
            {
                // Callers get a plain Exception. Only the message of the inner exception is kept.
                throw new Exception("Unable to find the Sage 300 install directory. Message: " + e.Message);
            }

            return strLocation;
        }

        /// <summary>
        /// Returns the current N49Session instance.
        /// </summary>
        /// <param name="strObjectHandle">Window Object Handle</param>
        /// <param name="strVersionNumber">Version Number</param>
        /// <returns>Returns the current N49Session instance.</returns>
        private static N49Session GetInstance(string strObjectHandle, string strVersionNumber)
        {
            return GetInstance(strObjectHandle, strVersionNumber, cAPPID, cROTO);
        }

        /// <summary>
        /// Returns the current N49Session instance.
        /// </summary>
        /// <param name="strObjectHandle">Window Object Handle</param>
        /// <param name="strVersionNumber">Version Number</param>
        /// <param name="AppID">The AppID of the view.</param>
        /// <param name="RotoID">The RotoID of the view.</param>
        /// <returns>Returns the current N49Session instance.</returns>
        private static N49Session GetInstance(string strObjectHandle, string strVersionNumber, string AppID, string RotoID)
        {
            // Only the first call creates the instance and its session. Later calls return it and
            // ignore the handle and version arguments.
            if (s_Instance == null)
            {
                s_Instance = new N49Session();
                s_Instance.GetNewSession(strObjectHandle, strVersionNumber, AppID, RotoID);
            }

            return s_Instance;
        }

        /// <summary>
        /// Check if valid Accpac Session.
        /// </summary>
        /// <returns>true if valid session.</returns>
        public bool IsOpen()
		{
			// Throws NullReferenceException when no session has been created.
			return (Session.IsOpened);
		}

		/// <summary>
		/// Create a new session with the specified object handle.
		/// </summary>
		/// <param name="strObjectHandle">Window object handle from command args.</param>
		public void GetNewSession(string strObjectHandle)
		{
			this.GetNewSession(strObjectHandle, mVersionID);
		}

		/// <summary>
		/// Create a new session with the specified object handle.
		/// </summary>
		/// <param name="strObjectHandle">Window object handle from command args.</param>
		/// <param name="strVersionNumber">Sage 300 Version Number.</param>
		public void GetNewSession(string strObjectHandle, string strVersionNumber)
		{
			this.GetNewSession(strObjectHandle, strVersionNumber, cAPPID, cROTO);
		}

		/// <summary>
		/// Closes the currently active session and creates a new one.
		/// </summary>
		/// <param name="ObjectHandle">Object Handle</param>
		/// <param name="VersionNumber">Version Number</param>
		/// <param name="AppID">The AppID of the view.</param>
		/// <param name="RotoID">The RotoID of the view.</param>
		public void GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID)
		{
			VersionID = VersionNumber;

			// Close existing session if required
			if (m_Session != null)
			{
				if (IsOpen())
				{
					// In debug builds this asserts every time an open session is replaced. Release
					// builds skip the assert and close the session.
					Debug.Assert(false, "Are you sure you want to close the existing session and open a new one?");
					m_Session.Close();
				}

				m_Session = null;
			}

			// Get object handle from the runtime if it was not passed in
			if (ObjectHandle.Equals(string.Empty))
			{
				// Element 0 is the program path, so the handle can only come from the first real
				// argument.
				string[] cmdArgs = Environment.GetCommandLineArgs();
				if (cmdArgs.Length >= 2)
					ObjectHandle = cmdArgs[1];
			}

			// Keep the object handle only if it is a valid number
			if (!ObjectHandle.Equals(string.Empty))
			{
				try
				{
					int iResult;
					// Only a handle that parses as an Int32 is kept. Otherwise m_strObjectHandle
					// keeps its earlier value, which is empty on a new instance.
					if (int.TryParse(ObjectHandle, out iResult))
						m_strObjectHandle = ObjectHandle;
				}
				catch
				{
				}
			}

			// Reset so CreateSession receives 0 rather than the sign-on id of the replaced
			// session.
			m_iSignonID = 0;

			// create a new session
			m_Session = new AccpacCOMAPI.AccpacSession();

			// Set before CreateSession so the session is created with this app id, version and
			// program name.
			m_AccpacSessionManager.AppID = AppID;
			m_AccpacSessionManager.AppVersion = VersionNumber;
			m_AccpacSessionManager.ProgramName = RotoID;
			m_AccpacSessionManager.ForceNewSignon = false;
			try
			{
				// Passes the checked m_strObjectHandle, not the parameter, so a non-numeric handle
				// never reaches the session manager.
				m_AccpacSessionManager.CreateSession(m_strObjectHandle, ref m_iSignonID, out m_Session);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to open a session. Error: " + ex.Message);
			}

		}

		/// <summary>
		/// Create a new Sage 300 session.
		/// </summary>
		/// <param name="ObjectHandle">Window object handle from command args.</param>
		/// <param name="VersionNumber">Sage 300 Version Number.</param>
		/// <param name="AppID">The SessionAppID.</param>
		/// <param name="RotoID">The SessionProgramName.</param>
		/// <param name="UserId">The Sage 300 UserId.</param>
		/// <param name="Password">The Sage 300 Password.</param>
		/// <param name="strCompanyID">The Sage 300 CompanyID.</param>
		/// <param name="strCompanyName">The Sage 300 Company Name.</param>
		/// <returns>Returns the new N49Session.</returns>
		public static N49Session GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName)
		{
			return GetNewSession(ObjectHandle, VersionNumber, AppID, RotoID, UserId, Password, strCompanyID, strCompanyName, false);
		}

		/// <summary>
		/// Create a new Sage 300 session.
		/// </summary>
		/// <param name="ObjectHandle">Window object handle from command args.</param>
		/// <param name="VersionNumber">Sage 300 Version Number.</param>
		/// <param name="AppID">The SessionAppID.</param>
		/// <param name="RotoID">The SessionProgramName.</param>
		/// <param name="UserId">The Sage 300 UserId.</param>
		/// <param name="Password">The Sage 300 Password.</param>
		/// <param name="strCompanyID">The Sage 300 CompanyID.</param>
		/// <param name="strCompanyName">The Sage 300 Company Name.</param>
		/// <param name="bConsole">True indicates the session is being created by/for a console application.</param>
		/// <returns>Returns the new N49Session.</returns>
		public static N49Session GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
		{
			// Always replaces the singleton, unlike GetInstance. The session of the previous
			// instance is not closed here.
			s_Instance = new N49Session();
			s_Instance.LoadSession(ObjectHandle, VersionNumber, AppID, RotoID, UserId, Password, strCompanyID, strCompanyName, bConsole);
			return s_Instance;
        }

		/// <summary>
		/// Loads the Accpac session
		/// </summary>
		/// <param name="ObjectHandle">Object Handle</param>
		/// <param name="VersionNumber">Version Number</param>
		/// <param name="AppID">The AppID of the view.</param>
		/// <param name="RotoID">The RotoID of the view.</param>
		/// <param name="UserId">The Sage 300 UserId.</param>
		/// <param name="Password">The Sage 300 Password.</param>
		/// <param name="strCompanyID">The Sage 300 CompanyID.</param>
		/// <param name="strCompanyName">The Sage 300 Company Name.</param>
		/// <param name="bConsole">True indicates the session is being created by/for a console application.</param>
		private void LoadSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
		{
			// Console callers skip the command-line fallback, so their handle is used exactly as
			// passed.
			if (!bConsole)
			{
				// Get object handle from the runtime if it was not passed in
				if (string.IsNullOrEmpty(ObjectHandle))
				{
					string[] cmdArgs = Environment.GetCommandLineArgs();
					if (cmdArgs.Length >= 2)
						ObjectHandle = cmdArgs[1];
				}
			}

			// On the fresh instance created by GetNewSession, m_Session is null, so this branch
			// always runs there.
			if (m_Session == null)
			{
				AccpacSignonManager.AccpacSignonMgr signonManager = new AccpacSignonManager.AccpacSignonMgr();
				// Registers the sign-on with the current date and time. The id it returns is then
				// passed by ref to CreateSession. Here the handle is not checked for being
				// numeric, and errors are not wrapped.
				m_iSignonID = signonManager.RegisterSignon(UserId, Password, strCompanyID, strCompanyName, DateTime.Now);

				m_AccpacSessionManager.AppID = AppID;
				m_AccpacSessionManager.AppVersion = VersionNumber;
				m_AccpacSessionManager.ProgramName = RotoID;
				m_AccpacSessionManager.ForceNewSignon = false;
				m_AccpacSessionManager.CreateSession(ObjectHandle, ref m_iSignonID, out m_Session);
			}
		}

		#endregion
        /// <summary>
        /// Injects a session that was created elsewhere. If no instance exists, one is created with
        /// a session manager but no sign-on id or handle.
        /// </summary>
        public static void SetSession(AccpacSession session)
        {
            if (s_Instance == null)
                s_Instance = new N49Session();

            s_Instance.m_Session = session;
        }

    }
}
