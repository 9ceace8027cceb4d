/*
 * Declares the database connection contract: connection settings, credentials and connection
 * string, statement execution, queries that return editable data sets or forward-only readers,
 * direct insert, update and existence checks on a table from a field list, and Connect and Close.
 */
using Microsoft.Win32;
using System.Windows.Forms;
using OblaLor.Connections;
using OblaLor.ADO;
using OblaLor;
using OblaLor.Connections.ConcreteConnections;

namespace BrataVio
{
    public interface N49Connection
    {
        DatabaseType DBType {get;}
        DBConnectionType ConnectionType { get;}

        string DBName { get;}
        string Location { get;}
        string Server { get;}
        string UserId { get;}
        string Password { get;}
        string ConnectionString {get;}

        void ReadUserPassword(string strComment);
        void ReadUserPassword();

        /// <summary>
        /// ADOConnection runs this on a separate short-lived connection rather than on its shared
        /// one.
        /// </summary>
        void ExecuteQuery(Query qry);
        IDataSet OpenQuery(Query qry);

        IDataSet OpenQuery(string strTableName, Query qry);
        IDataSet OpenQueryNoConstraint(Query qry);
        IDataSet OpenQueryNoConstraint(string strTableName, Query qry);
        IReader OpenQueryReadOnly(Query qry);
        bool AdjustDirectQuery(string tableName, FieldList fldLst);
        bool Exists(string tableName, FieldList fldLst);
        bool InsertDirectQuery(string tableName, FieldList fldLst);
        bool UpdateDirectQuery(string tableName, FieldList fldLst);
        void Close();

        bool TableExists(string strTableName);

        AConnectionInfo ConnectionInfo { get; set; }

        bool Connect();
    }
}
