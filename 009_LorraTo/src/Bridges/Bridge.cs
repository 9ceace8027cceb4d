/*
 * Declares a field/value pair and the supported connection kinds, numbered from one.
 */
using LorraTo.Settings;

namespace LorraTo.Bridges
{
	internal struct Result
	{
		public string Field;
		public string Value;
	}

	public enum SupportedConnectionType
	{
		Sage = 1,
		ODBC,
		Adagio,
		MSSQL
	}
}
