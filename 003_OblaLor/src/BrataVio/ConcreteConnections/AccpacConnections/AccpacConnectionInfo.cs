/*
 * Reads the signed-in company's database name and driver type from an Accpac system view, then
 * splits the dotted name into a server and a location. Both constructors first set the connection
 * file paths and then call GetServerData. The object-array constructor takes the version from
 * parameters[0], or from N49Session when the array is null, and then uses the shared N49Session
 * instance's session. When no server can be taken from the name, the last segment is treated as an
 * ODBC system DSN and its server is read from it. In that case the connection is marked as ODBC.
 */
using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using ODBCMngr;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace BrataVio.ConcreteConnections.AccpacConnections
{
    class AccpacConnectionInfo : AConnectionInfo
    {
        private const string cSYSTEMVIEW = "AS0020";
        private const string cFIELD_DATABASE = "DATABASE";
        private const string cSTR_DSN = "Data Source=";
        private const string cSTR_ORGID = "ORGID=";
        private const string DATABASE_TYPE_FIELD_ID = "DRIVERID";

        public AccpacConnectionInfo(AccpacCOMAPI.AccpacSession ses)
        {
            // The install directory is fetched again in each constructor, so both set the same two
            // paths before GetServerData runs.
            cCONNECTDIR = N49Session.GetInstallDirectory(true) + "\\Veltato\\";
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;

            GetServerData(N49Session.GetVersionNumber(), ses);
        }
        public AccpacConnectionInfo(Object[] parameters)
        {
            cCONNECTDIR = N49Session.GetInstallDirectory(true) + "\\Veltato\\";
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;

            String strVersionID;
            if (parameters == null)
            {
                strVersionID = N49Session.GetVersionNumber();
            }
            else
            {
                strVersionID = parameters[0].ToString();
            }

            GetServerData(strVersionID);
        }

        private void GetServerData(String VersionID)
        {
            // VersionID is set on N49Session before GetInstance, so the shared session is opened
            // for this version.
            N49Session.VersionID = VersionID;
            N49Session ses = N49Session.GetInstance();
            GetServerData(VersionID, ses.Session);
        }

        private void GetServerData(String VersionID, AccpacCOMAPI.AccpacSession ses)
        {
            // The session must already be open; this assert only fires in debug builds.
            Debug.Assert(ses.IsOpened, "Session is not opened: GetServerData");

            AccpacCOMAPI.AccpacDBLink db = null;
            AccpacCOMAPI.AccpacView pView = null;
            String[] strSplit;

            try
            {
                // The system link is opened read-only, because the view is only browsed and
                // fetched here.
                db = ses.OpenDBLink(AccpacCOMAPI.tagDBLinkTypeEnum.DBLINK_SYS, AccpacCOMAPI.tagDBLinkFlagsEnum.DBLINK_FLG_READONLY);
                db.OpenView(cSYSTEMVIEW, out pView);
            }
            catch (Exception e)
            {
                // The first Accpac error is read before HandleErrors runs, so the dialog can show
                // the session's own message.
                String strAccpacErrors = ses.Errors.Item(0);
                Entity.HandleErrors(e);
                String errMsg = "An error has occured while opening a connection to Accpac.  "
                    + "Would you like to try again?\r\n"
                    + "Details: " + strAccpacErrors + "\r\n\r\nWarning: Clicking no will close this application.";
                DialogResult retValue = MessageBox.Show(errMsg, "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                if (retValue == DialogResult.Yes)
                {
                    // Answering Yes calls this method again with the same arguments and does not
                    // limit the number of retries.
                    GetServerData(VersionID, ses);
                }
                else
                {
                    Application.Exit();
                }
                // Return at once after a retry or exit, because pView is null on this path; the
                // recursive call has already set the fields.
                return;
            }

            // The filter selects the row for the session's company, and Fetch moves to that row
            // before any field is read.
            pView.Browse(cSTR_ORGID + ses.CompanyID, true);
            pView.Fetch();
            DBName = (String)pView.Fields.get_FieldByName(cFIELD_DATABASE).get_Value(0); //when parameter is 0, returns us a raw object's value.
            // The driver field holds an integer code that is cast directly to DatabaseType.
            DBType = (DatabaseType)(int)pView.Fields.get_FieldByName(DATABASE_TYPE_FIELD_ID).get_Value(0);

            //Accpac separates the server name from the database name. Let's leverage that.
            strSplit = DBName.Split('.');
            Server = GetServerName(strSplit);
            // Location is always the last dotted segment: "SERVER.SAMDB" gives Server "SERVER" and
            // Location "SAMDB".
            Location = strSplit[strSplit.Length - 1];
            // Server is empty when a six-segment name has no number at index 0 or 1, or when the
            // first segment itself is empty.
            if (String.IsNullOrEmpty(Server))
            {
                try
                {
                    DSNName = strSplit[strSplit.Length - 1];
                    // The DSN server is used when it is present; otherwise the code falls back to
                    // the second segment of the name, and does the same if the lookup throws.
                    ODBCDSN dsn = ODBCManager.GetSystemDSN(DSNName);
                    Server = dsn.GetDSNServerName();
                    if (Server.Equals(String.Empty))
                    {
                        Server = strSplit[1];
                    }
                }
                catch
                {
                    Server = strSplit[1];
                }
                mIsODBC = true;

            }

            //Cleanup
            db.Close();
            db = null;
            pView = null;
            strSplit = null;

        }

        public String GetServerName(String[] strSplit)
        {
            String strReturn = String.Empty;

            //A Server Name might be an IP
            if (strSplit.Length == 6)
            {
                //If there are numbers, then it's an IP. Let's find it.
                int i = 0;
                foreach (String strTemp in strSplit)
                {
                    int iTmpHolder;
                    if (int.TryParse(strTemp, out iTmpHolder))
                    {
                        break;
                    }
                    i++;
                }
                // Since the length is 6, this test passes only for i of 0 or 1. The four segments
                // starting at i then hold the address.
                if (i < strSplit.Length - 4)
                {
                    for (int k = i; k < i + 4; k++)
                    {
                        strReturn += strSplit[k] + ".";
                    }
                    // Drops the trailing dot added after the fourth segment.
                    strReturn = strReturn.Substring(0, strReturn.Length - 1);
                }
            }
            else //Server is a Server & not an address.
            {
                strReturn = strSplit[0];
            }
            return strReturn;
        }
    }
}
