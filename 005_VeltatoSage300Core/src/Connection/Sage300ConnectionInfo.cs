using System;

namespace Veltato.Sage300.Core.Connection
{
    /// <summary>
    /// Holds the connection details of the current company, filled once from the system view AS0020
    /// by whichever constructor is used.
    /// </summary>
    public class Sage300ConnectionInfo
    {
        /// <summary>
        /// Set to true only when the DATABASE value names no server, which is the case where the
        /// location segment is read as an ODBC data source name.
        /// </summary>
        protected bool mIsODBC = false;
        public string UserID
        {
            get { return this.mUser; }
            set { this.mUser = value; }
        }
        /// <summary>
        /// Gets or sets the mPassword (Accpac password)
        /// </summary>
        public string Password
        {
            get { return this.mPassword; }
            set { this.mPassword = value; }
        }
        /// <summary>
        /// Gets or sets the location segment of the Accpac database name
        /// </summary>
        public string Location
        {
            get { return this.mLocation; }
            set { this.mLocation = value; }
        }
        /// <summary>
        /// Gets or sets the server instance that houses the Accpac database
        /// </summary>
        public string Server
        {
            get { return this.mServer; }
            set { this.mServer = value; }
        }
        /// <summary>
        /// Gets or sets the database name that the Accpac company references
        /// </summary>
        public string DBName
        {
            get { return this.mDBName; }
            set { this.mDBName = value; }
        }
        /// <summary>
        /// Gets or sets the DSN name that the Accpac company references
        /// </summary>
        public string DSNName
        {
            get { return this.mDSNName; }
            set { this.mDSNName = value; }
        }
        /// <summary>
        /// Gets or sets the database type
        /// </summary>
        public DatabaseType DBType
        {
            get { return this.mDBType; }
            set { this.mDBType = value; }
        }

        public bool IsODBC
        {
            get { return this.mIsODBC; }
            set { this.mIsODBC = value; }
        }

        /// <summary>
        /// Enumerator that defines database types
        /// </summary>
        public enum DatabaseType : short
        {
            PERVASIVE = 0,
            MSSQL = 2,
            DB2 = 3,
            ORACLE = 4,
            INGRES = 5,
            ACCESS = 10
        }

        /// <summary>
        /// Enumerator that defines connection methods that are nessicary to connect to the database
        /// </summary>
        public enum DBConnectionType
        {
            SQL = 0,
            ODBC,
            OLE,
        }

        /// <summary>
        /// These paths are static, so every new instance overwrites them for all callers.
        /// </summary>
        public static string cCONNECTDIR;
        public static string cCONNECTFILE;
        public static string cCONNECTFULLPATH;

        protected string mUser;
        protected string mPassword;
        protected string mServer;

        /// <summary>
        /// Gets the path to the Accpac database from the view
        /// </summary>
        protected string mLocation;

        protected string mDBName;
        protected string mDSNName;

        private DatabaseType mDBType;

        private const string cSYSTEMVIEW = "AS0020";
        private const string cFIELD_DATABASE = "DATABASE";
        private const string cSTR_DSN = "Data Source=";
        private const string cSTR_ORGID = "ORGID=";
        private const string DATABASE_TYPE_FIELD_ID = "DRIVERID";

        /// <summary>
        /// Contructor that fetches and populates connection info
        /// </summary>
        /// <param name="ses"></param>
        public Sage300ConnectionInfo(AccpacCOMAPI.AccpacSession ses)
        {
            cCONNECTFILE = "connect.dat";
            cCONNECTDIR = Sage300Session.GetInstallDirectory() + @"\Veltato\";
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;
            // The version number from N49Session goes with the session that was passed in; the
            // session's CompanyID picks the row that is read.
            this.GetServerData(OblaLor.N49Session.GetVersionNumber(), ses);
        }

        /// <summary>
        /// Contructor that fetches and populates connection info
        /// </summary>
        /// <param name="parameters"></param>
        public Sage300ConnectionInfo(object[] parameters)
        {
            cCONNECTFILE = "connect.dat";
            cCONNECTDIR = Sage300Session.GetInstallDirectory() + @"\Veltato\";
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;

            string strVersionID;
            // A null array falls back to the engine's version number; otherwise the first element
            // must exist and be non-null, or indexing or ToString throws.
            if (parameters == null)
                strVersionID = OblaLor.N49Session.GetVersionNumber();
            else
                strVersionID = parameters[0].ToString();

            this.GetServerData(strVersionID);
        }

        /// <summary>
        /// Contructor that fetches and populates connection info
        /// </summary>
        public Sage300ConnectionInfo() : this(Sage300Session.GetSession())
        { }

        /// <summary>
        /// Uses the accpac view to populate the connection object
        /// </summary>
        private void GetServerData(string VersionID)
        {
            // VersionID must be set before GetInstance so that the shared session is built for
            // this version.
            OblaLor.N49Session.VersionID = VersionID;
            OblaLor.N49Session ses = OblaLor.N49Session.GetInstance();
            this.GetServerData(VersionID, ses.Session);
        }

        /// <summary>
        /// Uses the accpac view to populate the connection object
        /// </summary>
        private void GetServerData(string VersionID, AccpacCOMAPI.AccpacSession ses)
        {
            AccpacCOMAPI.AccpacDBLink db = null;
            AccpacCOMAPI.AccpacView view = null;

            db = ses.OpenDBLink(AccpacCOMAPI.tagDBLinkTypeEnum.DBLINK_SYSTEM, AccpacCOMAPI.tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);
            db.OpenView(cSYSTEMVIEW, out view);
            // Browses the view to the single row whose ORGID equals the session's company ID, then
            // fetches it; the field reads below assume that row was found.
            view.Browse(cSTR_ORGID + ses.CompanyID, true);
            view.Fetch();

            this.DBName = (string)view.Fields[cFIELD_DATABASE].Value;
            // The cast assumes DRIVERID holds a short that matches a DatabaseType member; an
            // unlisted number still casts but names no member.
            this.DBType = (DatabaseType)view.Fields[DATABASE_TYPE_FIELD_ID].Value;

            // For a DATABASE value such as "SRV.COMPANY" this gives Server "SRV" and Location
            // "COMPANY"; the last segment is always the location.
            string[] strSplit = this.DBName.Split('.');
            this.Server = GetServerName(strSplit);
            this.Location = strSplit[strSplit.Length - 1];
            //If server name is blank, this is a .dat database and location is really a DSN
            if (String.IsNullOrEmpty(this.Server))
            {
                try
                {
                    // The location segment is taken as the DSN name.
                    this.DSNName = strSplit[strSplit.Length - 1];
                    ODBCMngr.ODBCDSN dsn = Veltato.Sage300.Core.Connection.ODBC.ODBCManager.GetSystemDSN(this.DSNName);
                    this.Server = dsn.GetDSNServerName();

                    // A DSN that names no server still gets a server, taken from the second
                    // segment of the database name.
                    if (this.Server.Equals(String.Empty))
                    {
                        this.Server = strSplit[1];
                    }
                }
                catch //.dats put the server as the second segment
                {
                    // Any failure in the DSN lookup lands here; if the name has a single segment
                    // this line throws as well, and that exception leaves the constructor.
                    this.Server = strSplit[1];
                }
                this.mIsODBC = true;
            }
            // The view is not closed explicitly; only the link is closed, and the references are
            // dropped.
            db.Close();
            db = null;
            view = null;
            strSplit = null;
        }

        /// <summary>
        /// When passed the DB name, parses for server name
        /// </summary>
        /// <param name="strSplit">The DB name split by .</param>
        /// <returns>The server name</returns>
        public string GetServerName(string[] strSplit)
        {
            string result = string.Empty;
            if (strSplit.Length == 6)
            {
                int int_cnt = 0;
                foreach (string a in strSplit)
                {
                    int ipaddress;
                    if (int.TryParse(a, out ipaddress))
                    {
                        break;
                    }
                    int_cnt++;
                }
                // The address is kept only when the first numeric segment is at index 0 or 1, so
                // that four segments fit before the last one. Otherwise the result stays empty.
                if (int_cnt < strSplit.Length - 4)
                {
                    for (int x = int_cnt; x < int_cnt + 4; x++)
                    {
                        result += strSplit[x] + ".";
                    }
                    result = result.Substring(0, result.Length - 1);
                }
            }
            else
            {
                // Any other segment count takes the first segment as the server, which can be the
                // whole name when there is no dot.
                result = strSplit[0];
            }
            return result;
        }
    }
}
