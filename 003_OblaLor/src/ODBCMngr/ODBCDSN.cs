using System;

namespace ODBCMngr
{
	/// <summary>
	/// One ODBC DSN: its name, its driver and the attributes read from its registry key, matched
	/// by index.
	/// </summary>
	public class ODBCDSN
	{
		private string dsnName;
		private string dsnDriverName;
		private string[] attribNames;
		private string[] attribValues;

		private ODBCDSN()
		{
		}

		public static ODBCDSN ParseForODBCDSN(string dsnName, string dsnDriverName, string[] attribNames, string[] attribValues)
		{
			ODBCDSN dsn = new ODBCDSN();
			dsn.dsnName = dsnName;
			dsn.dsnDriverName = dsnDriverName;
			dsn.attribNames = attribNames;
			dsn.attribValues = attribValues;
			return dsn;
		}

		/// <summary>
		/// The Server (or ServerName) attribute; empty when the DSN names no server.
		/// </summary>
		public string GetDSNServerName()
		{
			for(int i = 0; i < attribNames.Length; i++)
			{
				if(attribNames[i].Equals("Server", StringComparison.OrdinalIgnoreCase) || attribNames[i].Equals("ServerName", StringComparison.OrdinalIgnoreCase))
					return attribValues[i];
			}
			return String.Empty;
		}
	}
}
