namespace BrataVio
{
	/// <summary>
	/// Supported database types.
	/// </summary>
    public enum DatabaseType : short
    {
		/// <summary>
		/// Pervasive SQL.
		/// </summary>
        PERVASIVE = 0,

		/// <summary>
		/// SQL Server.
		/// </summary>
        MSSQL = 2,

		/// <summary>
		/// SQL Server (same as MSSQL).
		/// </summary>
        SQLServer = MSSQL,

		/// <summary>
		/// SQL Server (same as MSSQL).
		/// </summary>
        SQL_Server = MSSQL,
	
		/// <summary>
		/// IBM DB2.
		/// </summary>
        DB2 = 3,
	
		/// <summary>
		/// Oracle
		/// </summary>
        ORACLE = 4,
	
		/// <summary>
		/// Ingres
		/// </summary>
        INGRES = 5,
	
		/// <summary>
		/// MS Access
		/// </summary>
        ACCESS = 10
    }
}
