/*
 * Holds the settings for one database connection: user, password, server, file location, database
 * name, DSN name, database type and an ODBC flag. It also keeps static parts of the connect file
 * path that every instance shares. Subclasses fill these fields and build the full path from the
 * directory and file name.
 */
using BrataVio;

namespace OblaLor.Connections.ConcreteConnections
{
    public abstract class AConnectionInfo
    {
        /// <summary>
        /// These are static, so every instance and subclass reads and writes the same three values.
        /// cCONNECTDIR is not set here and must be assigned before a subclass joins it with
        /// cCONNECTFILE.
        /// </summary>
        public static string cCONNECTDIR;
        public static string cCONNECTFILE;
        public static string cCONNECTFULLPATH;

        /// <summary>
        /// The string fields start empty rather than null, so callers can compare them with
        /// string.Empty. mDSNName is not set and stays null. Each construction rewrites the shared
        /// file name.
        /// </summary>
        public AConnectionInfo()
        {
            mUser = string.Empty;
            mPassword = string.Empty;
            mServer = string.Empty;
            mLocation = string.Empty;
            mDBName = string.Empty;
            cCONNECTFILE = "connect.dat";
        }


        private DatabaseType mDBType;
        private DBConnectionType mConnectionType;
        protected string mUser;
        protected string mPassword;
        protected string mServer;
        protected string mLocation;
        protected string mDBName;
        protected string mDSNName;
        protected bool mIsODBC = false;


        public string UserID
        {
            get
            {
                return mUser;
            }
            set
            {
                mUser = value;
            }
        }
        public string Password
        {
            get
            {
                return mPassword;
            }
            set
            {
                mPassword = value;
            }
        }
        public string Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                mLocation = value;
            }
        }
        public string Server
        {
            get
            {
                return mServer;
            }
            set
            {
                mServer = value;
            }
        }

        public string DBName
        {
            get
            {
                return mDBName;
            }
            set
            {
                mDBName = value;
            }
        }
        public string DSNName
        {
            get
            {
                return mDSNName;
            }
            set
            {
                mDSNName = value;
            }
        }
        public DatabaseType DBType 
        {
            get
            {
                return mDBType;
            }
            set
            {
                mDBType = value;
            }
        }

        /// <summary>
        /// Subclasses may set mIsODBC directly, as NonAccpacConnectionInfo does when no server part
        /// is found.
        /// </summary>
        public bool IsODBC
        {
            get
            {
                return mIsODBC;
            }
            set
            {
                mIsODBC = value;
            }
        }
       
    }
}
