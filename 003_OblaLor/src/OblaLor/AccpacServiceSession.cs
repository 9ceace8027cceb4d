/*
 * Holds the Accpac organisation, user, password and version, and opens a session with them through
 * the signon and session manager COM objects. SignIn must run before Session or CloseAccpacSession
 * are used, because it sets both managers and the signon id. On operating systems whose version
 * text lacks "Server", the signon helper processes are killed after sign-in.
 */
using System;
using System.Diagnostics;
using System.Management;
using OblaLor.Tools;

namespace OblaLor
{
    public class AccpacServiceSession
    {
        private const string cAPPID = "XY";
        private const string cROTO = "XY0001";

        private AccpacSessionManager.AccpacSessionMgr mSesMgr;
        private AccpacCOMAPI.AccpacSession mSession;
        private int miSignOn;
        private string mstrUsername;
        private string mstrPassword;
        private string mstrOrgID;
        private string mstrOrgName;
        private string mstrAccpacVersion;

        public String Username
        {
            get
            {
                return mstrUsername;
            }
        }
        public String Password
        {
            get
            {
                return mstrPassword;
            }
        }
        public String OrgID
        {
            get
            {
                return mstrOrgID;
            }
        }
        public String OrgName
        {
            get
            {
                return mstrOrgName;
            }
        }
        public String AccpacVersion
        {
            get
            {
                return mstrAccpacVersion;
            }
        }

        public AccpacCOMAPI.AccpacSession Session
        {
            get
            {
                return mSession;
            }
        }

        public AccpacServiceSession(string strOrgID, string strOrgName, string strUserName, string strPassword, string strAccpacVersion)
        {
            mstrOrgID = strOrgID;
            mstrOrgName = strOrgName;
            mstrUsername = strUserName;
            mstrPassword = strPassword;
            mstrAccpacVersion = strAccpacVersion;
        }

        public void SignIn()
        {
            AccpacSignonManager.AccpacSignonMgr signMgr = new AccpacSignonManager.AccpacSignonMgrClass();
            mSesMgr = new AccpacSessionManager.AccpacSessionMgrClass();

            // miSignOn keeps the id from registration so that CloseAccpacSession can sign off the
            // same signon later.
            mSession = GetAccpacSession(signMgr, mSesMgr, out miSignOn);

            // The check is a substring test on the version text returned by N49Tools.GetOSVersion.
            if (!N49Tools.GetOSVersion().Contains("Server"))
            {
                KillSignonManager();
            }
        }

        public void CloseAccpacSession()
        {
            // This throws if SignIn has not run, because mSesMgr is only created there.
            mSesMgr.Signoff(miSignOn);
        }

        /// <summary>
        /// Only the first matching process under each name is killed. The short name is tried only
        /// when no "a4wSignonMgr" process is found, and "a4wLPmgr" is checked every time.
        /// </summary>
        public void KillSignonManager()
        {
            System.Diagnostics.Process[] myProcesses = System.Diagnostics.Process.GetProcessesByName("a4wSignonMgr");
            if (myProcesses.Length != 0)
            {
                myProcesses[0].Kill();
            }
            else
            {
                myProcesses = System.Diagnostics.Process.GetProcessesByName("A4WSIG~1");
                if (myProcesses.Length != 0)
                {
                    myProcesses[0].Kill();
                }
            }
            myProcesses = System.Diagnostics.Process.GetProcessesByName("a4wLPmgr");
            if (myProcesses.Length != 0)
            {
                myProcesses[0].Kill();
            }
        }

        private AccpacCOMAPI.AccpacSession GetAccpacSession(AccpacSignonManager.AccpacSignonMgr signMgr, AccpacSessionManager.AccpacSessionMgr sesMgr, out int iSignOn)
        {
            string strIPAddr = string.Empty;

            // The returned id is passed by reference to CreateSession, which may update it; the
            // caller receives the final value.
            iSignOn = signMgr.RegisterSignon(Username, Password, OrgID, OrgName, DateTime.Now);

            // cAPPID and cROTO are passed as the application id and program name, and the stored
            // version is passed as the application version.
            sesMgr.AppID = cAPPID;
            sesMgr.AppVersion = AccpacVersion;
            sesMgr.ProgramName = cROTO;
            sesMgr.ForceNewSignon = false;

            AccpacCOMAPI.AccpacSession returnValue = null;
            // The first argument is always an empty string here.
            sesMgr.CreateSession(strIPAddr, ref iSignOn, ref returnValue);

            // A null session is turned into an exception, so callers never get a null Session back
            // from SignIn.
            if (returnValue == null)
            {
                throw new Exception("Unable to open Session.");
            }
            return returnValue;
        }
    }
}
