/*
 * Builds connection settings from a connection-type tag and a loosely typed parameter array. It
 * then picks a concrete connection class from the database type, the ODBC flag and whether the
 * windowed variant was asked for, attaches the settings and calls Connect. The array Create
 * returns null when no class matches or Connect reports false, whereas the session overload
 * returns the instance whatever Connect reports. CreateIDbConnection and GetIDbDataAdapter turn
 * such a connection into plain ADO.NET objects. Some parameter shapes also change the static
 * AConnectionInfo.cCONNECTDIR, which stays changed for later connections.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using BrataVio.ConcreteConnections.AccpacConnections;
using OblaLor.Connections.ConcreteConnections.NonAccpacConnections;

namespace BrataVio
{
    public class N49ConnectionFactory
    {
        private N49ConnectionFactory()
        {

        }

        public static N49Connection Create()
        {
            // Asks for an Accpac connection with null as the parameter argument.
            return Create(N49ConnectionType.AccpacConnection, null);
        }

        /// <summary>
        /// A manual connection described by one ManualConnectionInfo.
        /// </summary>
        public static N49Connection Create(N49ConnectionType type, ManualConnectionInfo info)
        {
            // Wraps the info in a one-element array, which the Manual, MSSQL and ADODB branch
            // reads back as a ManualConnectionInfo.
            return Create(type, new object[] { info });
        }

        /// <summary>
        /// Returns null when the database type has no connection class or Connect reports failure.
        /// </summary>
        public static N49Connection Create(N49ConnectionType type, object[] parameters)
        {
            N49Connection conn = null;
            AConnectionInfo conInfo = null;

            switch (type)
            {
                case N49ConnectionType.AccpacConnection:
                case N49ConnectionType.AccpacWindowedConnection:
                    conInfo = new AccpacConnectionInfo(parameters);
                    break;
                case N49ConnectionType.IniFileConnection:
                case N49ConnectionType.MultiConnection:
                    conInfo = new NonAccpacConnectionInfo(parameters);
                    break;
                // Expects at least three elements: location, user id, password. The type is fixed
                // to Pervasive with ODBC on, so GetConnectionType picks PervasiveOdbcConnection.
                case N49ConnectionType.PervasiveOdbcConnection:
                    conInfo = new NonAccpacConnectionInfo();
                    conInfo.DBType = DatabaseType.PERVASIVE;
                    conInfo.IsODBC = true;
                    conInfo.Location = parameters[0].ToString();
                    conInfo.UserID = parameters[1].ToString();
                    conInfo.Password = parameters[2].ToString();
                    break;
                case N49ConnectionType.ManualConnection:
                case N49ConnectionType.MSSQL:
                case N49ConnectionType.ADODB:
                    conInfo = new NonAccpacConnectionInfo();
                    // A single element must be a ManualConnectionInfo or the cast throws.
                    // Credentials are copied only when its UserID is non-empty, and otherwise the
                    // settings keep whatever the constructor left.
                    if (parameters.Length == 1)
                    {
                        ManualConnectionInfo manConInfo = (ManualConnectionInfo)parameters[0];
                        if (!string.IsNullOrEmpty(manConInfo.ConnectionDir))
                        {
                            // cCONNECTDIR is static, so this changes the directory for every later
                            // connection in the process.
                            AConnectionInfo.cCONNECTDIR = manConInfo.ConnectionDir;
                        }
                        conInfo.Location = manConInfo.Location;
                        conInfo.Server = manConInfo.Server;
                        conInfo.DBType = manConInfo.DBType;
                        if (!string.IsNullOrEmpty(manConInfo.UserID))
                        {
                            conInfo.UserID = manConInfo.UserID;
                            conInfo.Password = manConInfo.Password;
                        }
                    }
                    else
                    {
                        // Positional layout is location, server, DatabaseType, optional connect
                        // directory, user id, password, and index 2 must hold a boxed
                        // DatabaseType. Credentials are read only for exactly six elements, so a
                        // five-element array sets the directory but no credentials. A null at
                        // index 3 leaves the directory unchanged.
                        if (parameters.Length > 3 && parameters[3] != null)
                        {
                            AConnectionInfo.cCONNECTDIR = parameters[3].ToString();
                        }

                        conInfo.Location = parameters[0].ToString();
                        conInfo.Server = parameters[1].ToString();
                        conInfo.DBType = (DatabaseType)parameters[2];
                        if (parameters.Length == 6)
                        {
                            conInfo.UserID = parameters[4].ToString();
                            conInfo.Password = parameters[5].ToString();
                        }

                    }
                    break;
            }

            conn = GetConnectionType(type, conInfo);
            if (conn == null)
            {
                // This happens when the database type has no class for the requested variant, for
                // example ACCESS with a windowed request.
                return null;
            }
            // The settings are attached before Connect, since a failed Connect in ADBConnection
            // hands this same object to the password dialog.
            conn.ConnectionInfo = conInfo;
            bool bRetVal = conn.Connect();

            if (bRetVal)
            {
                return conn;
            }
            else
            {
                return null;
            } 
        }

        /// <summary>
        /// it is the responsibility of the calling routine to close the connection
        /// </summary>
        /// <returns></returns>
        public static IDbConnection CreateIDbConnection()
        {
            // A full BRAVIVIA connection is opened only to learn its type and connection string,
            // then closed. The returned IDbConnection is constructed but not opened, and the
            // caller opens and closes it.
            IDbConnection conn;
            N49Connection n49Conn = N49ConnectionFactory.Create();
            switch (n49Conn.ConnectionType)
            {
                case DBConnectionType.SQL:
                    conn = new SqlConnection(n49Conn.ConnectionString);
                    break;
                case DBConnectionType.ODBC:
                    conn = new OdbcConnection(n49Conn.ConnectionString);
                    break;
                case DBConnectionType.OLE:
                    conn = new System.Data.OleDb.OleDbConnection(n49Conn.ConnectionString);
                    break;
                // Any other connection type gets a SqlConnection.
                default:
                    conn = new SqlConnection(n49Conn.ConnectionString);
                    break;
            }

            n49Conn.Close();

            return conn;
        }

        /// <summary>
        /// Compares the exact runtime type, so subclasses are rejected. An OleDbConnection, which
        /// CreateIDbConnection can return, also reaches the ArgumentException.
        /// </summary>
        public static IDbDataAdapter GetIDbDataAdapter(string commandText, IDbConnection dbConn)
        {
            IDbDataAdapter dataAdapter;
            if (dbConn.GetType() == typeof(SqlConnection))
            {
                dataAdapter = new SqlDataAdapter(commandText, (SqlConnection)dbConn);
                // The command builder attaches itself to the adapter and generates its insert,
                // update and delete commands from the select text, so the local needs no further
                // use.
                SqlCommandBuilder cmdBldr = new SqlCommandBuilder((SqlDataAdapter)dataAdapter);
            }
            else if (dbConn.GetType() == typeof(OdbcConnection))
            {
                dataAdapter = new OdbcDataAdapter(commandText, (OdbcConnection)dbConn);
                OdbcCommandBuilder cmdBldr = new OdbcCommandBuilder((OdbcDataAdapter)dataAdapter);
            }
            else
            {
                throw new ArgumentException("Unhandled DbConnection Type: " + dbConn.GetType().Name);
            }

            return dataAdapter;
        }

        /// <summary>
        /// Returns null for any database type outside the listed cases, and the windowed branch has
        /// no ACCESS case.
        /// </summary>
        private static N49Connection GetConnectionType(N49ConnectionType type, AConnectionInfo conInfo)
        {
            N49Connection conn = null;
            if (type != N49ConnectionType.AccpacWindowedConnection)
            {
                switch (conInfo.DBType)
                {
                    case DatabaseType.DB2:
                        conn = new DB2Connection();
                        break;
                    case DatabaseType.MSSQL:
                        if (conInfo.IsODBC)
                        {
                            conn = new MSSQLODBCConnection();
                        }
                        else
                        {
                            conn = new MSSQLConnection();
                        }
                        break;
                    case DatabaseType.PERVASIVE:
                        if (conInfo.IsODBC)
                        {
                            conn = new PervasiveOdbcConnection();
                        }
                        else
                        {
                            conn = new PervasiveConnection(); 
                        }
                        break;
                    case DatabaseType.ACCESS:
                        conn = new MSAccessConnection();
                        break;
                }
            }
            else
            {
                // The windowed classes come from DorleBex, and Pervasive there ignores IsODBC.
                switch (conInfo.DBType)
                {
                    case DatabaseType.DB2:
                        conn = new DorleBex.Connections.ConcreteConnections.DB2Connection();
                        break;
                    case DatabaseType.MSSQL:
                        if (conInfo.IsODBC)
                        {
                            conn = new DorleBex.Connections.ConcreteConnections.MSSQLODBCConnection();
                        }
                        else
                        {
                            conn = new DorleBex.Connections.ConcreteConnections.MSSQLConnection();
                        }
                        break;
                    case DatabaseType.PERVASIVE:
                        conn = new DorleBex.Connections.ConcreteConnections.PervasiveConnection();
                        break;
                }
            }
            return conn;
        }

        /// <summary>
        /// Builds Accpac settings from a session and always uses the non-windowed classes.
        /// Connect's result is not checked, so the instance is returned even when Connect reports
        /// false.
        /// </summary>
        public static N49Connection Create(AccpacCOMAPI.AccpacSession session)
        {
            N49Connection conn = null;
            AConnectionInfo conInfo = null;

            conInfo = new AccpacConnectionInfo(session);

            conn = GetConnectionType(N49ConnectionType.AccpacConnection, conInfo);
            conn.ConnectionInfo = conInfo;
            conn.Connect();
            return conn;
        }
    }
}
