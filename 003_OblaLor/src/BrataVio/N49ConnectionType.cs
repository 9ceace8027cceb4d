namespace BrataVio
{
	/// <summary>
	/// Connection types available.
	/// </summary>
    public enum N49ConnectionType
    {
		/// <summary>
		/// Connect using an existing Sage 300 connection.
		/// </summary>
        AccpacConnection = 1,

		/// <summary>
		/// Connect using a configuration file with connection info.
		/// </summary>
        IniFileConnection = 2,

		/// <summary>
		/// Creates a connection object that contians many connections possible.
		/// </summary>
        MultiConnection = 3,

		/// <summary>
		/// Connect by specifying settings manually
		/// </summary>
        ManualConnection = 4,	// need location, server, type, user, pass

		/// <summary>
		/// Hides a Sage 300 Connection in a Windowed form for a better user experience.
		/// </summary>
        AccpacWindowedConnection = 5,

		/// <summary>
		/// Same as Pervasive ODBC Connection but does a double execution of the query to avoid bind paramater exceptions
		/// </summary>
        PervasiveOdbcConnection = 6,

		/// <summary>
		/// Manual connection to SQL Server, given as a ManualConnectionInfo.
		/// </summary>
        MSSQL = 7,

		/// <summary>
		/// Manual connection through ADO.NET, given as a ManualConnectionInfo.
		/// </summary>
        ADODB = 8
    };
}
