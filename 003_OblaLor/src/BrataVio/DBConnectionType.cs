namespace BrataVio
{
	/// <summary>
	/// Connectivity types.
	/// </summary>
    public enum DBConnectionType
    {
		/// <summary>
		/// SQL Server.
		/// </summary>
        SQL = 0,
		/// <summary>
		/// Generic ODBC.
		/// </summary>
        ODBC = 1,
		/// <summary>
		/// Generic OLE DB.
		/// </summary>
        OLE = 2
    }
}
