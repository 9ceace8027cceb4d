using System;
using Microsoft.Win32;
using System.Windows.Forms;
using OblaLor.Connections;
using OblaLor.Connections.ConcreteConnections;

namespace BrataVio
{
	/// <summary>
	/// Standard connection structure for manual connections.
	/// </summary>
    public struct ManualConnectionInfo
    {
		/// <summary>
		/// The database name or file location for the database.
		/// </summary>
        public string Location;

		/// <summary>
		/// Database Server. In case when server is integrated with the database or Config File, leave blank.
		/// </summary>
        public string Server;

		/// <summary>
		/// Type of database to connect to.
		/// </summary>
        public DatabaseType DBType;

		/// <summary>
		/// User ID for connection.
		/// </summary>
        public string UserID;

		/// <summary>
		/// password to coincide with user id if necessary.
		/// </summary>
        public string Password;

        /// <summary>
        /// Has no doc comment of its own; how it is used depends on the connection that reads it.
        /// </summary>
        public string ConnectionDir;
    };

}
