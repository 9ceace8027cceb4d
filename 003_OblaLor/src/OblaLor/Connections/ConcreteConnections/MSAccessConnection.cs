/*
 * Opens a Jet OLE DB connection to the file named by the connection info's Location, and checks
 * whether a table exists by asking the provider's schema.
 */
using System;
using System.Data.Common;
using BrataVio;

namespace OblaLor.Connections.ConcreteConnections
{
   class MSAccessConnection:ADBConnection
   { 
       /// <summary>
       /// The password part is added only when a password is set. The connection is opened at once
       /// and stored in Connection before it is returned.
       /// </summary>
       protected override N49AbstractConnection GetNewConnection()
        {
            
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + this.ConnectionInfo.Location + ";";
            if (!this.ConnectionInfo.Password.Equals(string.Empty))
            {
                connectionString += "Jet OLEDB:Database Password=" + this.ConnectionInfo.Password + ";";
            }
            Connection = new OLE.OLEConnection(connectionString);
            ((OLE.OLEConnection)Connection).OpenConnectionObject();

            return Connection;

        }

        public override bool TableExists(string strTableName)
        {
            // Jet keeps its catalog in MSysObjects, which OLE DB clients may not read, so the
            // provider's table schema is asked instead.
            System.Data.DataTable tables = ((OLE.OLEConnection)Connection).OpenConnectionObject().GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, strTableName ?? string.Empty, null });
            return (tables.Rows.Count > 0);
        }

        public override  DBConnectionType ConnectionType 
        {
	        get 
	        { 
		        return  DBConnectionType.OLE;
	        }
        }
    }
}
