/*
 * Fills connection settings from an INI file, where the first parameter is the file path and an
 * optional second one is the section name. The DATABASE value is split into server and location,
 * TYPE gives the database type, and the shared connect file path is then rebuilt.
 */
using System;
using OblaLor.Tools;
using System.Windows.Forms;
using BrataVio;

namespace OblaLor.Connections.ConcreteConnections.NonAccpacConnections
{
    class NonAccpacConnectionInfo : AConnectionInfo
    {
        /// <summary>
        /// The enum values are positions in the parameters array: 0 for the INI path, 1 for the
        /// section name.
        /// </summary>
        private enum IniFileConParams
        {
            IniFileName,
            CompanyName
        }
        private const string cINISECTION = "DatabaseInfo";
      
        public NonAccpacConnectionInfo()
            : base()
        {
            // The two parts are joined with no separator, so cCONNECTDIR needs to end with one.
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;
        }

        public NonAccpacConnectionInfo(object[] parameters)
            : base()
        {
            GetServerData(parameters);
            cCONNECTFULLPATH = cCONNECTDIR + cCONNECTFILE;
        }

        private void GetServerData(object[] parameters)
        {
            // The section defaults to DATABASEINFO; a second parameter replaces it with the
            // company name.
            string sections = cINISECTION.ToUpper();      //get the db connection section from the ini file
            string iniFileName = parameters[(int)IniFileConParams.IniFileName].ToString();
            if (parameters.Length > 1)
            {
                sections = parameters[(int)IniFileConParams.CompanyName].ToString();
            }
            
            INIReader reader = new INIReader(iniFileName );


            DBName = reader.ReadValue(sections, "DATABASE" );
            string dbtype = reader.ReadValue(sections, "TYPE" );
            // TYPE must be a whole number that fits in a short, or Convert throws before DBType is
            // set.
            DatabaseType type = (DatabaseType)Convert.ToInt16(dbtype);
            DBType = type;
            // "SRV1.DB1" gives Server "SRV1" and Location "DB1"; "DB1" with no dot gives "DB1" for
            // both. The ODBC flag is set only when the server part is empty, for example ".DB1".
            string[] DB = DBName.Split(".".ToCharArray()); //parse the server from the database name
            Server = DB[0];
            mIsODBC = string.IsNullOrEmpty(Server);
            Location = DB[DB.Length - 1];
        }

      
    }
}
