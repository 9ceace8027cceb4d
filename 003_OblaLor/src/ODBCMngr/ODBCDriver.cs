namespace ODBCMngr
{
	/// <summary>
	/// One installed ODBC driver: its name and the attributes read from its ODBCINST.INI key,
	/// matched by index.
	/// </summary>
	public class ODBCDriver
	{
		private string driverName;
		private string[] attribNames;
		private string[] attribValues;

		private ODBCDriver()
		{
		}

		public static ODBCDriver ParseForDriver(string driverName, string[] attribNames, string[] attribValues)
		{
			ODBCDriver driver = new ODBCDriver();
			driver.driverName = driverName;
			driver.attribNames = attribNames;
			driver.attribValues = attribValues;
			return driver;
		}
	}
}
