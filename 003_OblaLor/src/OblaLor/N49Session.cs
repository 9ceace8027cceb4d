/*
 * Keeps one process-wide AccpacSession behind a static singleton. GetInstance creates it on first
 * use: it reads the program version from accpac.exe, which it finds through the install directory
 * in the registry or an AccpacInfo.ini beside the executable. It takes the object handle from the
 * argument or the first command-line argument, then asks the session manager to create the
 * session. The credentialed GetNewSession and CreateNewSession instead replace the singleton
 * outright, either registering a signon first or opening the session directly, and SetSession
 * injects a session made elsewhere. Once the instance exists, each static entry point returns it,
 * and the view lookups and error reporting read its Session.
 */
#region Using Directives
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using AccpacCOMAPI;
using AccpacSessionManager;
using AccpacSignonManager;
using System.Security;

using System.Management;
using System.Security.Principal;
using System.Collections.Generic;
using System.Text;

using OblaLor.Tools;
#endregion

namespace OblaLor
{
	public class N49Session :Entity
	{
		//MEMBER VARIABLES

		private AccpacSessionMgr m_AccpacSessionManager;
		
        /// <summary>
        /// UserID, CompanyID, IsOpen and the view lookups dereference this directly, so it must be
        /// set before they are used.
        /// </summary>
        private AccpacSession m_Session;

		/// <summary>
		/// Shared by all static entry points. GetInstance creates it only when null, while the
		/// credentialed GetNewSession, CreateNewSession and SetSession assign it directly.
		/// </summary>
		private static N49Session s_Instance;

        /// <summary>
        /// Set only when a handle parses as an Int32, so it stays empty for missing or non-numeric
        /// handles; this is what GetNewSession passes to CreateSession.
        /// </summary>
        private string m_strObjectHandle = string.Empty;

		/// <summary>
		/// Default application ID and program name, passed to the session manager and used directly
		/// by LoadNewSession's Init call.
		/// </summary>
		private const string cAPPID   = "XY";
		
        private const string cROTO = "XY0001";

        /// <summary>
        /// Cached version string; GetInstance reads the file only while this is null or empty.
        /// </summary>
        private static string mVersionID;
        
        /// <summary>
        /// Filled by reference by CreateSession, or by RegisterSignon's return value; GetNewSession
        /// resets it to 0 before creating.
        /// </summary>
        private int m_iSignonID;

        public static string VersionID
        {
            get
            {
                // The getter reads accpac.exe's file version on every call and overwrites the
                // cache. A value stored through the setter therefore lasts only until the next
                // read of this property, though GetInstance's cache check still sees it until
                // then.
                mVersionID = GetVersionNumber();
                return mVersionID;
            }
            set
            {
                mVersionID = value;
            }
        }

        //PROPERTIES
        public AccpacSession Session
        {
            get
            {
                return m_Session;
            }
            set
            {
                m_Session = value;
            }
        }

        public string ObjectHandle
        {
            get
            {
                return m_strObjectHandle;
            }
        }

        public int SignOnID
        {
            get
            {
                return m_iSignonID;
            }
        }


		//SINGLETON CONSTRUCTOR
		private N49Session()
		{
            //Session Manager
            m_AccpacSessionManager = new AccpacSessionMgrClass();
        } //End Constructor

        #region Instance

        /// <summary>
        /// Passes an empty handle, so on first creation GetNewSession takes the handle from the
        /// command line.
        /// </summary>
        public static N49Session GetInstance()
        {
            if (string.IsNullOrEmpty(mVersionID))
            {
                mVersionID = GetVersionNumber();
            }
            return GetInstance(string.Empty, mVersionID);
        }

        /// <summary>
        /// The handle matters only when no instance exists yet; later calls return the existing
        /// instance and ignore it.
        /// </summary>
        public static N49Session GetInstance(string strObjectHandle)
        {
            if (string.IsNullOrEmpty(mVersionID))
            {
                mVersionID = GetVersionNumber();
            }
            return GetInstance(strObjectHandle, mVersionID);
        }

        private static N49Session GetInstance(string strObjectHandle, string strVersionNumber)
        {
            return GetInstance(strObjectHandle, strVersionNumber, cAPPID, cROTO);
        }

        private static N49Session GetInstance(string strObjectHandle, string strVersionNumber, string AppID, string RotoID)
        {
            // Creation happens at most once here. If the session manager leaves the session null,
            // GetNewSession exits the process before this returns, and the assert fires only in
            // debug builds.
            if (s_Instance == null)
            {
                s_Instance = new N49Session();
                s_Instance.GetNewSession(strObjectHandle, strVersionNumber, AppID, RotoID);
                Debug.Assert(s_Instance.Session.IsOpened, "GetInstance - Session Not Opened");
            } //end if
            return s_Instance;
        }

        #endregion

        /// <summary>
        /// True as soon as an instance exists, even one made by SetSession with a null session or
        /// one whose session has closed; it never asks the session itself.
        /// </summary>
        public static bool IsSessionOpen
        {
            get
            {
                return (s_Instance != null);
            }
        }

        /// <summary>
        /// Creates and opens the singleton session first if none exists.
        /// </summary>
        public static DateTime GetSessionDate()
        {
            return GetInstance().Session.SessionDate;
        } //end get session date

        //--------------------------------------------------------------------------
        //                                      GetInstallDirectory
        //--------------------------------------------------------------------------

        public static string GetInstallDirectory(bool doubleslash)
        {
            // Returns the Programs value from the configuration key. On any exception it returns
            // the AccpacShare value of the [ACCPAC] section in AccpacInfo.ini next to the
            // executable instead, or an empty string after a message box when that file is missing
            // too.
            string strInstallDirectory = string.Empty;
            try
            {
                RegistryKey localmac = Registry.LocalMachine;
                const string ACCPAC_REGISTRY_42BITFOLDER   = "SOFTWARE\\ACCPAC International, Inc.\\ACCPAC\\Configuration\\";
                const string ACCPAC_REGISTRY_64BITFOLDER   = "SOFTWARE\\Wow6432Node\\ACCPAC International, Inc.\\ACCPAC\\Configuration\\";
                const string ACCPAC_REGISTRY_KEY = "Programs";

                RegistryKey registry;
                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. A 64-bit process
                // reads the Wow6432Node path, and any other size uses the plain path.
                if (IntPtr.Size == OS32BITSIZE)
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_42BITFOLDER);
                }
                else if (IntPtr.Size == OS64BITSIZE)
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_64BITFOLDER);
                }
                else
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_42BITFOLDER);
                }
                // A missing key leaves registry null, so this throws and the catch falls back to
                // the ini file. A missing value gives null, which is returned as is when
                // doubleslash is false and throws into the fallback when it is true.
                strInstallDirectory = (string)registry.GetValue(ACCPAC_REGISTRY_KEY);
                if (doubleslash)
                {
                    strInstallDirectory.Replace("\\", "\\\\");
                }
                localmac.Close();
            }
            catch
            {
                // In case registry info not accessible.
                string file = Application.StartupPath + "\\AccpacInfo.ini";
                if (File.Exists(file))
                {
                    INIReader reader = new INIReader(file);
                   


                    strInstallDirectory = reader.ReadValue("ACCPAC", "AccpacShare");
                }
                else
                {
                    MessageBox.Show("Find Accpac registry infomation failed.");
                }
            }

            return strInstallDirectory;
        }

        /// <summary>
        /// Unlike GetInstallDirectory, a missing key or an empty SharedData value reaches the ini
        /// fallback without an exception. Any exception is logged and shown, and the method returns
        /// whatever was read so far, possibly an empty string.
        /// </summary>
        public static string GetSharedDataDirectory(bool doubleslash)
        {
            string strInstallDirectory = string.Empty;
            try
            {
                RegistryKey localmac = Registry.LocalMachine;

                const string ACCPAC_REGISTRY_42BITFOLDER = "SOFTWARE\\ACCPAC International, Inc.\\ACCPAC\\Configuration\\";
                const string ACCPAC_REGISTRY_64BITFOLDER = "SOFTWARE\\Wow6432Node\\ACCPAC International, Inc.\\ACCPAC\\Configuration\\";
                const string ACCPAC_REGISTRY_SHAREDDATA = "SharedData";


                RegistryKey registry;

                if (IntPtr.Size == OS32BITSIZE)
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_42BITFOLDER);
                }
                else if (IntPtr.Size == OS64BITSIZE)
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_64BITFOLDER);
                }
                else
                {
                    registry = localmac.OpenSubKey(ACCPAC_REGISTRY_42BITFOLDER);
                }

                if (registry != null)
                {
                    strInstallDirectory = (string)registry.GetValue(ACCPAC_REGISTRY_SHAREDDATA);
                    if (doubleslash)
                    {
                        strInstallDirectory.Replace("\\", "\\\\");
                    }
                }

                // Null and empty are treated alike, so a blank registry value also falls back to
                // the ini file.
                if (string.IsNullOrEmpty(strInstallDirectory))
                {
                    // In case registry info not accessible.
                    string file = Application.StartupPath + "\\AccpacInfo.ini";
                    if (File.Exists(file))
                    {
                        INIReader reader = new INIReader(file);
                       


                        strInstallDirectory = reader.ReadValue("ACCPAC", "AccpacShare");
                    }
                    else
                    {
                        MessageBox.Show("Unable to find Accpac Registry Information");
                    }
                }
                
                localmac.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogExceptionInfo(ex);
                MessageBox.Show("Error retrieving Accpac Install Directory:\r\n" + ex.Message);
            }

            return strInstallDirectory;
        }

        /// <summary>
        /// Appends \Runtime\accpac.exe to the install directory, so C:\App gives
        /// C:\App\Runtime\accpac.exe, and returns that file's FileVersion string. A missing file
        /// makes GetVersionInfo throw FileNotFoundException to the caller.
        /// </summary>
        public static string GetVersionNumber()
        {
            string strFilepath = GetInstallDirectory(true) + "\\Runtime\\accpac.exe";
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(strFilepath);
            return fileVersionInfo.FileVersion;
        }

        /// <summary>
        /// Reads straight from m_Session, so it throws NullReferenceException when no session is
        /// set; CompanyID and IsOpen behave the same way.
        /// </summary>
        public string UserID
        {
            get
            {
                return m_Session.UserID;
            }
        }

        public string CompanyID
        {
            get
            {
                return m_Session.CompanyID;
            }
        }//end get

        public bool IsOpen()
        {
            return this.Session.IsOpened;
        }//end is open

        #region GetNew Session

        /// <summary>
        /// Uses the cached mVersionID as stored, without reading the file, so the version is null
        /// if nothing has filled the cache yet.
        /// </summary>
        public void GetNewSession(string strObjectHandle)
        {
            this.GetNewSession(strObjectHandle, mVersionID);
        } //end get new session

        public void GetNewSession(string strObjectHandle, string strVersionNumber)
        {
            this.GetNewSession(strObjectHandle, strVersionNumber, cAPPID, cROTO);
        }


        /// <summary>
        /// Runs these steps in order: store the version, close and drop any open session, pick the
        /// handle, validate it, then create a fresh session through the session manager. A null
        /// ObjectHandle throws NullReferenceException at the Equals check.
        /// </summary>
        public void GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID)
        {
            //Set the version
            VersionID = VersionNumber;
            //We can only get a new session if this isn't open
            if (m_Session != null)
            {
                //if the session is opened, we really need to close it.
                //generally this is a program error if we attempt to 
                //open a new session b/c we assume the existing one.
                if (IsOpen())
                {
                    // In debug builds the assert dialog appears before the close; in release
                    // builds the session is closed without a prompt.
                    Debug.Assert(false, "Are you sure you want to close the existing session and open a new one?");
                    m_Session.Close();
                } //End if
                //dereference it and get a new one
                m_Session = null;
            } //End if
            //Set up the command line tokens
            if (ObjectHandle.Equals(string.Empty))
            {
                // Element 0 is the program itself, so the first real argument is tokens[1]. With
                // no arguments, the handle stays empty.
                string[] tokens = System.Environment.GetCommandLineArgs();
                if (!(tokens.Length < 2))
                {
                    ObjectHandle = tokens[1];
                }
            } //End if
            //Oh, set the object handle now, b/c someone actually remembered
            //to leave us with one.  We should also validate now.
            if (!ObjectHandle.Equals(string.Empty))
            {
                try
                {
                    //This should be a number if it's legit
                    int iTestNum = Convert.ToInt32(ObjectHandle);
                    m_strObjectHandle = ObjectHandle;
                }
                catch
                {
                }
            } //End if
            //Create the structures we need
            m_iSignonID = 0;
            // CreateSession receives this by reference and may replace it or set it to null, which
            // is why the check below reads m_Session after the call.
            m_Session = new AccpacSessionClass();
            m_AccpacSessionManager.AppID = AppID;
            m_AccpacSessionManager.AppVersion = VersionNumber;
            m_AccpacSessionManager.ProgramName = RotoID;
            m_AccpacSessionManager.ForceNewSignon = false;
            //Create the session and register the signon
            try
            {
                m_AccpacSessionManager.CreateSession(m_strObjectHandle, ref m_iSignonID, ref m_Session);
            }
            catch(Exception ex)
            {
                // Errors are reported but not rethrown, so control still reaches the null check
                // below.
                Entity.HandleErrors(ex);
            }

            if (m_Session == null)
            {
                // A null session ends the whole process with exit code 491 after the message box.
                MessageBox.Show("Unable to open a session. Exiting program.", "Error.");
                System.Environment.Exit(491);
            }
        } //End GetNewSession

        /// <summary>
        /// Shorthand for the overload below with bConsole false, so an empty handle falls back to
        /// the command line.
        /// </summary>
        public static N49Session GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName)
        {
            return GetNewSession(ObjectHandle, VersionNumber, AppID, RotoID, UserId, Password, strCompanyID, strCompanyName, false);
        }

        /// <summary>
        /// Always builds a new instance and overwrites s_Instance, without closing any session the
        /// old instance held. Each failure is rethrown as a plain Exception that carries only the
        /// inner message behind a prefix.
        /// </summary>
        public static N49Session GetNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
        {
            //Create Session
            #region Console addition
            try
            {
                s_Instance = new N49Session();
            }
            catch (Exception ex)
            {
                throw new Exception("Instantiating n49session failed " + ex.Message);
            }
            #endregion

            //Load Session
            #region Console addition
            try
            {
                s_Instance.LoadSession(ObjectHandle, VersionNumber, AppID, RotoID, UserId, Password, strCompanyID, strCompanyName, bConsole);
            }
            catch (Exception ex)
            {
                throw new Exception("Loading n49session failed " + ex.Message);
            }
            #endregion

            return s_Instance;
        } //End GetNewSession
        /// <summary>
        /// Console mode uses ObjectHandle as given; otherwise an empty handle falls back to the
        /// first command-line argument, and unlike GetNewSession it is not checked to be numeric. A
        /// fresh instance always has a null m_Session, so the signon and session steps always run
        /// when called from the factories.
        /// </summary>
        [SecuritySafeCritical]
        private void LoadSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
        {
            #region Console addition
            // checking if this is asp.net app and console to treat ObjectHandle differently
            try
            {
                if (!bConsole)
                {
                    //Set up the command line tokens	
                    if (string.IsNullOrEmpty(ObjectHandle))
                    {
                        string[] tokens = System.Environment.GetCommandLineArgs();
                        if (!(tokens.Length < 2))
                        {
                            ObjectHandle = tokens[1];
                        }
                    } //End if
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Console error " + ex.Message);
            }
            #endregion





            if (m_Session == null)
            {
                #region Console addition
                // For console only we need to do registration and session open
                try
                {
                    AccpacSignonMgr m_Manager;
                    try
                    {
                        m_Manager = new AccpacSignonMgrClass();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Instantiate signon manager failed. " + ex.Message);
                    }
                    try
                    {
                        // RegisterSignon returns the ID that CreateSession then takes by
                        // reference, so registration comes first and its ID links the two calls.
                        m_iSignonID = m_Manager.RegisterSignon(UserId, Password, strCompanyID, strCompanyName, DateTime.Now);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Register failed. " + ex.Message);
                    }
                    //Create Session
                    try
                    {
                        m_AccpacSessionManager.AppID = AppID;
                        m_AccpacSessionManager.AppVersion = VersionNumber;
                        m_AccpacSessionManager.ProgramName = RotoID;
                         m_AccpacSessionManager.ForceNewSignon = false;
                         m_AccpacSessionManager.CreateSession(ObjectHandle, ref m_iSignonID, ref m_Session);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Create session failed. " + ex.Message);
                    }

                }
                catch (Exception e)
                {
                    string str = string.Empty;
                    try
                    {
                        str = GetTaskManagerLog();
                    }
                    catch
                    {
                        str = "Failed to get task manager info. " + e.Message;
                    }
                    throw new Exception(str + e.Message);
                }
                #endregion
            } //End object handle check
        } //End LoadSession

        /// <summary>
        /// Follows the same replace-and-wrap pattern as GetNewSession, but the session is opened
        /// directly with credentials rather than through the signon and session managers.
        /// </summary>
        public static N49Session CreateNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
        {
            //Create Session
            #region Console addition
            try
            {
                s_Instance = new N49Session();
            }
            catch (Exception ex)
            {
                throw new Exception("Instantiating N49session failed " + ex.Message);
            }
            #endregion

            //Load Session
            #region Console addition
            try
            {
                s_Instance.LoadNewSession(ObjectHandle, VersionNumber, AppID, RotoID, UserId, Password, strCompanyID, strCompanyName, bConsole);
            }
            catch (Exception ex)
            {
                throw new Exception("Loading N49session failed " + ex.Message);
            }
            #endregion

            return s_Instance;
        } //End CreateNewSession

        [SecuritySafeCritical]
        private void LoadNewSession(string ObjectHandle, string VersionNumber, string AppID, string RotoID, string UserId, string Password, string strCompanyID, string strCompanyName, bool bConsole)
        {
            if (m_Session == null)
            {
                try
                {
                    try
                    {
                        m_Session = new AccpacSessionClass();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Session failed to instantiate. " + ex.Message);
                    }
                    try
                    {
                        // Init takes the class constants and a version read fresh from accpac.exe.
                        // Open uses today's date at midnight as the session date, and since no
                        // signon is registered, SignOnID stays 0 for a session opened this way.
                        m_Session.Init("", cAPPID, cROTO, GetVersionNumber());
                        m_Session.Open(UserId, Password, strCompanyID, DateTime.Today, 0, "");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Session failed to open. " + ex.Message);
                    }

                }
                catch (Exception e)
                {
                    throw new Exception("Failed to create new session: " + e.Message);
                }

            }
        } //End LoadNewSession

        /// <summary>
        /// Collects the current Windows user and, through WMI, the owner of each running a4wLPmgr,
        /// accpac and a4wSignonMgr process, as one sentence per process. WMI failures propagate to
        /// the caller, which catches them.
        /// </summary>
        private string GetTaskManagerLog()
        {
            StringBuilder strLogInfo = new StringBuilder();

            #region get owner win32

            string strCurrUsr = WindowsIdentity.GetCurrent().Name;
            strLogInfo.Append(string.Format("Current user is {0}. ", strCurrUsr));

            List<string> lstProcs = new List<string>();
            lstProcs.Add("a4wLPmgr");
            lstProcs.Add("accpac");
            lstProcs.Add("a4wSignonMgr");
            foreach (string strProc in lstProcs)
            {
                // The query matches on the image name, so each name gets .exe appended, for
                // example Name = "accpac.exe".
                string strWinQuery = "Select * from Win32_Process Where Name = \"" + string.Format("{0}.exe", strProc) + "\"";
                using (ManagementObjectSearcher manObjSeacher = new ManagementObjectSearcher(strWinQuery))
                {
                    ManagementObjectCollection procs = manObjSeacher.Get();

                    foreach (ManagementObject proc in procs)
                    {
                        string[] args = new string[] { string.Empty, string.Empty };
                        int returnVal = Convert.ToInt32(proc.InvokeMethod("GetOwner", args));

                        #region return value
                        // (0) Successful Completion
                        // (2) Access Denied
                        // (3) Insufficient Privilege
                        // (8) Unknown Failure
                        // (9) Path Not Found
                        // (21) Invalid Parameter
                        #endregion

                        if (returnVal == 0)
                        {
                            string strOwner = args[1] + "\\" + args[0];
                            strLogInfo.Append(string.Format("Process {0}.exe is running under user {1}. ", strProc, strOwner));
                        }
                    } //End foreach
                }
            } //End foreach
            #endregion

            return strLogInfo.ToString();
        } //End GetTaskManagerLog

        /// <summary>
        /// Logs every exception. It then shows nothing when there is no session, a plain message
        /// box when the session has no pending errors, and otherwise the error form, clearing the
        /// errors afterwards.
        /// </summary>
        public void MyErrorHandler(Exception e)
        {
            log.LogExceptionInfo(e);

            if (this.Session == null)
            {
                return;
            }
            else
            {
                if (this.Session.Errors.Count == 0)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    OblaLor.ErrorHandler.ErrorManager manager = new OblaLor.ErrorHandler.ErrorManager();
                    manager.AddError(this.Session.Errors);
                    manager.ShowForm(true);
                    this.Session.Errors.Clear();
                }
            }
        }

        /// <summary>
        /// Opens a database link with default type and flags and browses the cSYSTEMVIEW view
        /// filtered to the current company. It fetches a record, splits its DATABASE field on "."
        /// with StringTokenizer, and returns First().
        /// </summary>
        public string GetServerName()
        {
            StringTokenizer oStringTokenizer = new StringTokenizer();
            string strDBName;
            string strServerName;
            AccpacDBLink oDbLink = Session.OpenDBLink(default(tagDBLinkTypeEnum), default(tagDBLinkFlagsEnum));
            // open the view
            AccpacView oView = null;
            oDbLink.OpenView(cSYSTEMVIEW, out oView);

            // Set browse filter
            oView.Browse(cSTR_ORGID + Session.CompanyID, true);

            // Fetch data
            oView.Fetch();

            // See if the view has an entry
            strDBName = (String)oView.Fields.get_FieldByName(cFIELD_DATABASE).Value;
            oStringTokenizer.Tokenize(strDBName, ".");
            strServerName = oStringTokenizer.First();
            return strServerName;
        }

        /// <summary>
        /// Does the same lookup as GetServerName but returns the SYSORGID field unchanged.
        /// </summary>
        public string GetSystemName()
        {
            StringTokenizer oStringTokenizer = new StringTokenizer();
            string strSystemName;
            AccpacDBLink oDbLink = Session.OpenDBLink(default(tagDBLinkTypeEnum), default(tagDBLinkFlagsEnum));
            // open the view
            AccpacView oView = null;
            oDbLink.OpenView(cSYSTEMVIEW, out oView);

            // Set browse filter
            oView.Browse(cSTR_ORGID + Session.CompanyID, true);

            // Fetch data
            oView.Fetch();

            // See if the view has an entry
            strSystemName = (String)oView.Fields.get_FieldByName("SYSORGID").Value;
            return strSystemName;
        }

        /// <summary>
        /// Adopts a session opened elsewhere. A missing instance is created with only its session
        /// manager, so no version or handle is read, and later GetInstance calls return this
        /// instance without opening anything.
        /// </summary>
        public static void SetSession(AccpacSession session)
        {
            if (s_Instance == null)
            {
                s_Instance = new N49Session();
            }
            s_Instance.m_Session = session;
        }
        #endregion
        /// <summary>
        /// Compared with IntPtr.Size to choose the registry path.
        /// </summary>
        private const int OS32BITSIZE = 4;
        private const int OS64BITSIZE = 8;
        private const string cSYSTEMVIEW = "AS0020";
        private const string cFIELD_DATABASE = "DATABASE"; // Returns like Server Name.DatabaseName
        private const string cSTR_DSN = "Data Source=";
        /// <summary>
        /// Prefix of the browse filter; for company ABC the filter is ORGID=ABC.
        /// </summary>
        private const string cSTR_ORGID = "ORGID=";

        // Database Type field id constant
        private const string DATABASE_TYPE_FIELD_ID = "DRIVERID";
    }
}
