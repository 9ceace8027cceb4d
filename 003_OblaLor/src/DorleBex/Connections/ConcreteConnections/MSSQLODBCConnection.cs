/*
 * Connects to SQL Server through a named ODBC DSN instead of SqlClient, and keeps
 * MSSQLConnection's TableExists. The database is the last backslash-separated part of Location, so
 * SRV\Sales gives Sales. Credentials are appended only when DecryptFile succeeds; otherwise none
 * are sent.
 */
using System;

using DorleBex.ODBC;

using OblaLor;

using DorleBex.ADO;

using OblaLor.Connections.ConcreteConnections;
using DorleBex.OLE;

namespace DorleBex.Connections.ConcreteConnections
{
    class MSSQLODBCConnection : MSSQLConnection
    {

        protected override N49AbstractConnection GetNewConnection()
        {
            string[] split = this.Location.Split("\\".ToCharArray());
            string strConn ="DSN=" + ConnectionInfo.DSNName +
                           ";Database=" + split[split.Length - 1] +               
                           ";MARS_Connection=yes;";
                        
            if (this.DecryptFile())
            {
                strConn += ";UID=" + UserId + ";PWD=" + Password;
            }
            
            this.Connection = new N49ODBCConnection(strConn);

            ((N49ODBCConnection)Connection).OpenConnectionObject();
            return Connection;
        }
    }
}
