/*
 * Settings backend kinds numbered 1 to 4, with values matching SupportedConnectionType.
 */
namespace LorraTo.Settings
{
	public enum WebConnectSettingsType
	{
		Accpac = 1,
		ODBC,
		Adagio,
		MSSQL
	}
}
