using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ODBCMngr
{
	/// <summary>
	/// This class serves as the main class for ODBC Management.  It perform get operations on registry to grab information about DSNs and drivers.
	/// </summary>
	/// <remarks>
	/// All set operations should be done thru ODBC Certificaiton utility.
	/// The registry structure can be found at http://support.microsoft.com/support/kb/articles/Q141/5/04.ASP&NoWebContent=1
	/// </remarks>
	public class ODBCManager
	{
		/// <summary>
		/// Each path ends in a backslash; OpenComplexSubKey skips the empty segment after it, so
		/// appending a driver or DSN name yields a valid path.
		/// </summary>
		private const string ODBC_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\";
		private const string ODBC_INI_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBC.INI\";
		private const string DSN_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources\";
		private const string ODBCINST_INI_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBCINST.INI\";
		private const string ODBC_DRIVERS_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers\";

		/// <summary>
		/// Constructor does nothing, as all methods are static.
		/// 
		/// IMPORTANT: 
		/// Static methods reads system registry which is a time consuming operation.
		/// If you intend to do read many times, you should cache the required information in program.
		/// </summary>
		private ODBCManager()
		{
		}

		#region ODBC Driver Operations

		/// <summary>
		/// Get the complete list of installed ODBC drivers.
		/// </summary>
		/// <returns>Each driver is encapsulated in ODBCDriver object.</returns>
		public static ODBCDriver[] GetODBCDrivers()
		{
			// Returns null rather than an empty array when the drivers key is missing or no driver
			// could be read.
			ArrayList drivers = new ArrayList();
			ODBCDriver[] result = null;

			//get the array of driver names
			RegistryKey localHKLM = OpenComplexSubKey(Registry.LocalMachine, ODBC_DRIVERS_LOC_IN_REGISTRY, false); 
			if(localHKLM != null)
			{
				string[] driverNames = localHKLM.GetValueNames();
				// The list key is closed before the loop because GetODBCDriver opens its own key
				// for each driver.
				localHKLM.Close();

				if(driverNames != null)
				{
					//for each driver name, retrieve driver information.
					foreach(string driverName in driverNames)
					{
						ODBCDriver newDriver = GetODBCDriver(driverName);
						// A driver listed under "ODBC Drivers" without its own ODBCINST.INI subkey
						// is left out of the result.
						if(newDriver != null) drivers.Add(newDriver);
					}

					if(drivers.Count > 0)
					{
						result = new ODBCDriver[drivers.Count];
						drivers.CopyTo(result, 0);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Get configuration information for specified ODBC driver.
		/// </summary>
		/// <param name="driverName"></param>
		/// <returns></returns>
		public static ODBCDriver GetODBCDriver(string driverName)
		{
			int i = 0;
			ODBCDriver result = null;
			string[] attribNames = null;
			string[] attribValues = null;
			RegistryKey localHKLM = null;

			//grab information
			localHKLM = OpenComplexSubKey(Registry.LocalMachine, ODBCINST_INI_LOC_IN_REGISTRY + driverName, false);
			
			//marshall into an ODBCDriver
			if(localHKLM != null)
			{
				attribNames = localHKLM.GetValueNames();
				// The counter i keeps attribValues aligned index for index with attribNames, which
				// ParseForDriver relies on.
				attribValues = new string[attribNames.Length];
				foreach(string attribName in attribNames)
				{
					// Non-string registry data is passed through ToString, so a binary value
					// arrives as its type name, not its bytes.
					attribValues[i] = localHKLM.GetValue(attribName).ToString();
					i++;
				}

				result = ODBCDriver.ParseForDriver(driverName, attribNames, attribValues);
				localHKLM.Close();
			}

			return result;
		}

		#endregion
	
		#region ODBC DSN Operations
		
		#region DSN GET opertions
		
		/// <summary>
		/// Get the list of all System DSNs.
		/// </summary>
		/// <returns></returns>
		public static ODBCDSN[] GetSystemDSNList()
		{
			return GetDSNList(Registry.LocalMachine);
		}

		/// <summary>
		/// Get information about specified System DSN.
		/// </summary>
		/// <param name="dsnName"></param>
		/// <returns></returns>
		public static ODBCDSN GetSystemDSN(string dsnName)
		{
			return GetDSN(Registry.LocalMachine, dsnName);
		}

		/// <summary>
		/// Get the list of all User DSNs.
		/// </summary>
		/// <returns></returns>
		public static ODBCDSN[] GetUserDSNList()
		{
			return GetDSNList(Registry.CurrentUser);
		}

		/// <summary>
		/// Get information about specified User DSN.
		/// </summary>
		/// <param name="dsnName"></param>
		/// <returns></returns>
		public static ODBCDSN GetUserDSN(string dsnName)
		{
			return GetDSN(Registry.CurrentUser, dsnName);
		}
		
		/// <summary>
		/// Helper method retrieves the list of specified DSNs (User or System).
		/// </summary>
		/// <param name="baseKey"></param>
		/// <returns></returns>
		private static ODBCDSN[] GetDSNList(RegistryKey baseKey)
		{
			ArrayList dsns = new ArrayList();
			ODBCDSN[] result = null;

			//basekey has already been set.
			if(baseKey == null) return null;
			
			//get the array of DSN names
			RegistryKey localHKLM = OpenComplexSubKey(baseKey, DSN_LOC_IN_REGISTRY, false); 
			if(localHKLM != null)
			{
				// Under "ODBC Data Sources" each value name is a DSN and its data is that DSN's
				// driver name.
				string[] dsnNames = localHKLM.GetValueNames();

				if(dsnNames != null)
				{
					//for each DSN name, retrieve DSN information.
					foreach(string dsnName in dsnNames)
					{
						// GetDSN reopens the Data Sources key for every DSN, so N DSNs cost N+1
						// opens of that key.
						ODBCDSN newDSN = GetDSN(baseKey, dsnName);
						if(newDSN != null) dsns.Add(newDSN);
					}

					if(dsns.Count > 0)
					{
						result = new ODBCDSN[dsns.Count];
						dsns.CopyTo(result, 0);
					}
				}

				localHKLM.Close();
			}

			return result;
		}

		/// <summary>
		/// Get configuration information for specified DSN.
		/// </summary>
		/// <param name="dsnName"></param>
		/// <returns></returns>
		private static ODBCDSN GetDSN(RegistryKey baseKey, string dsnName)
		{
			int i = 0;
			string driverName = null;
			RegistryKey hkOdbcDataSources = null;
			RegistryKey hkDsn = null;
			string[] attribNames = null;
			string[] attribValues = null;
			ODBCDSN result = null;

			hkOdbcDataSources = OpenComplexSubKey(baseKey, DSN_LOC_IN_REGISTRY, false);
			if(hkOdbcDataSources != null)
			{
				// driverName stays null when the Data Sources key is absent; the DSN's own key is
				// still read.
				object driverValue = hkOdbcDataSources.GetValue(dsnName);
				if(driverValue != null) driverName = driverValue.ToString();
				hkOdbcDataSources.Close();
			}

			//grab information
			hkDsn = OpenComplexSubKey(baseKey, ODBC_INI_LOC_IN_REGISTRY + dsnName, false);
			
			//marshall into an ODBCDSN
			if(hkDsn != null)
			{
				attribNames = hkDsn.GetValueNames();
				attribValues = new string[attribNames.Length];
				foreach(string attribName in attribNames)
				{
					attribValues[i] = hkDsn.GetValue(attribName).ToString();
					i++;
				}

				result = ODBCDSN.ParseForODBCDSN(dsnName, driverName, attribNames, attribValues);
				hkDsn.Close();
			}

			return result;
		}
		#endregion DSN GET operations

		#endregion

		#region Utility Methods

		/// <summary>
		/// Open the key at specified location.
		/// </summary>
		/// <param name="baseKey"></param>
		/// <param name="complexKeyStr"></param>
		/// <param name="writable"></param>
		/// <returns></returns>
		public static RegistryKey OpenComplexSubKey(RegistryKey baseKey, string complexKeyStr, bool writable)
		{			
			// Opens one level per backslash-separated segment; "SOFTWARE\ODBC\ODBC.INI\" opens
			// SOFTWARE, then ODBC, then ODBC.INI. Callers treat null as "not present".
			int intPosStart = 0;
			int intPosEnd = 0;
			string keyStr = complexKeyStr;
			RegistryKey resultKey = baseKey;
						
			//check the validity of parameters
			if(baseKey == null) return null;
			// A null path returns baseKey itself, not a new subkey.
			if(complexKeyStr == null) return resultKey;
			
			do
			{
				intPosEnd = complexKeyStr.IndexOf("\\", intPosStart);
				if(intPosEnd != -1)
				{
					keyStr = complexKeyStr.Substring(intPosStart, intPosEnd-intPosStart);
					// Skips past the separator so the next search starts at the following segment.
					intPosStart = intPosEnd + 1;
				}
				else
				{
					keyStr = complexKeyStr.Substring(intPosStart);
				}
						
				// Empty segments from a leading, trailing or doubled backslash are skipped instead
				// of opened.
				if (resultKey != null && !keyStr.Equals(String.Empty))
					resultKey = resultKey.OpenSubKey(keyStr, writable);
			}while(intPosEnd != -1);
			
			return resultKey;
		}

		#endregion
	}
}
