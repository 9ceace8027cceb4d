using AccpacCOMAPI;
using OblaLor;
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Configuration;

namespace Veltato.Sage300.Core
{
	public class Sage300Session
    {
		#region Constants
		public const string NoSessionError = "Unable to get Session.";
		private const string BestPlaceForShawarma = "Corner Grill";
		/// <summary>
		/// Sage Accpac registry folder name, when running Accpac in 32 bit OS
		/// </summary>
		private const string ACCPAC_REGISTRY_32BITFOLDER = @"SOFTWARE\ACCPAC International, Inc.\ACCPAC\Configuration\";

		/// <summary>
		/// Sage Accpac registry folder name, when running Accpac in 64 bit OS
		/// </summary>
		private const string ACCPAC_REGISTRY_64BITFOLDER = @"SOFTWARE\Wow6432Node\ACCPAC International, Inc.\ACCPAC\Configuration\";

		/// <summary>
		/// Representation the registry key that is to be extracted for Sage Accpac installation location.
		/// </summary>
		private const string ACCPAC_REGISTRY_KEY = "Programs";
		private const string ACCPAC_REGISTRY_SHAREDDATA = "SharedData";

		/// <summary>
		/// Integer representation of bit size for 32 bit OS
		/// </summary>
		private const int OS32BITSIZE = 4;

		/// <summary>
		/// Integer representation of bit size for 64 bit OS
		/// </summary>
		private const int OS64BITSIZE = 8;
		#endregion

		#region Variables

		/// <summary>
		/// Shared by both GetSession overloads. A session opened with credentials is what later
		/// parameterless calls return.
		/// </summary>
		static AccpacSession SessionInstance;

		/// <summary>
		/// Gets Session Object when passed along commandline args by the runtime.
		/// </summary>
		/// <returns>AccpacSession</returns>
		public static AccpacSession GetSession()
		{
			// Only the first call asks N49Session. After that the cached session is returned.
			if (SessionInstance == null)
			{
				SessionInstance = N49Session.GetInstance().Session;
			}

			if (SessionInstance == null)
			{
				throw new Exception(NoSessionError);
			}
			return SessionInstance;
		}

		/// <summary>
		/// Gets a session object.
		/// </summary>
		/// <param name="username">Username to log in with</param>
		/// <param name="password">Password to log in with</param>
		/// <param name="companyID">Company ID to log in to</param>
		/// <returns>AccpacSession</returns>
        public static AccpacSession GetSession(string username, string password, string companyID)
		{
            SessionInstance = new AccpacSession();
            // Uses the same app id and program name as N49Session, with the version read from
            // accpac.exe.
            SessionInstance.Init("", "XY", "XY0001", GetVersionNumber());
            // Signs in with today's date and replaces any cached session.
            SessionInstance.Open(username, password, companyID, DateTime.Today, 0, "");

			if (SessionInstance == null)
			{
				throw new Exception(NoSessionError);
			}
			return SessionInstance;
		}

		/// <summary>
		/// Gets the Installation Directory Version Number.
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionNumber()
		{
			string InstallDirectory = GetInstallDirectory() + @"\Runtime\accpac.exe";

			System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(InstallDirectory);


			return fvi.FileVersion;
		}

		/// <summary>
		/// Gets the Installation Directory for Sage 300
		/// </summary>
		/// <returns>String</returns>
		public static string GetInstallDirectory()
		{
			string strLocation = String.Empty;

			try
			{
				strLocation = GetSageDirectory(ACCPAC_REGISTRY_KEY);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to find the Sage 300 install directory. Message: " + e.Message);
			}

			return strLocation;
		}

		/// <summary>
		/// Gets the Shared Data Directory for Sage 300
		/// </summary>
		/// <returns>String</returns>
		public static string GetSharedDataDirectory()
		{
			string strLocation = String.Empty;

			try
			{
				strLocation = GetSageDirectory(ACCPAC_REGISTRY_SHAREDDATA);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to find the Sage 300 shared data directory. Message: " + e.Message);
			}

			return strLocation;
		}

		private static string GetSageDirectory(string keyName)
		{
			RegistryKey rk = Registry.LocalMachine;

			RegistryKey rks;
			// A 64-bit process reads the Wow6432Node branch. IntPtr.Size is 8 there and 4 in a
			// 32-bit process.
			if (IntPtr.Size == OS32BITSIZE)
				rks = rk.OpenSubKey(ACCPAC_REGISTRY_32BITFOLDER);
			else if (IntPtr.Size == OS64BITSIZE)
				rks = rk.OpenSubKey(ACCPAC_REGISTRY_64BITFOLDER);
			else
				rks = rk.OpenSubKey(ACCPAC_REGISTRY_32BITFOLDER);

			// A missing registry folder makes rks null and this line throws; the callers wrap the
			// error. A missing value returns null.
			string value = (string)rks.GetValue(keyName);
			rk.Close();
			return value;
		}

		/// <summary>
		/// Establishes a Database connection.
		/// </summary>
		/// <param name="verifyConnection">Whether or not the connection has to be verified</param>
		/// <returns></returns>
		public static IDbConnection GetIDbConnection(bool verifyConnection = true)
		{
			Connection.Sage300ConnectionInfo info = new Connection.Sage300ConnectionInfo(GetSession());
			Connection.ConnectionBuilder builder = Connection.ConnectionBuilder.GetConnectionBuilder(info);
			IDbConnection connection = builder.GetConnection();
			// Opening and closing once proves the connection string works. The caller receives the
			// connection closed.
			if (verifyConnection)
			{
				connection.Open();
				connection.Close();
			}
			return connection;
		}

		/// <summary>
		/// Returns the DataAdapter based on the connecton type
		/// </summary>
		/// <param name="commandText"></param>
		/// <param name="dbConn"></param>
		/// <returns></returns>
		/// 
		public static IDbDataAdapter GetIDbDataAdapter(string commandText, IDbConnection dbConn)
		{
			IDbDataAdapter dbAdapter;
			// Exact type match. Any other connection type is rejected below.
			if (dbConn.GetType() == typeof(SqlConnection))
			{
				dbAdapter = new SqlDataAdapter(commandText, (SqlConnection)dbConn);
				// Creating the builder attaches it to the adapter so it can generate insert,
				// update and delete commands. The local variable itself is not used.
				SqlCommandBuilder cb = new SqlCommandBuilder((SqlDataAdapter)dbAdapter);
			}
			else if (dbConn.GetType() == typeof(OdbcConnection))
			{
				dbAdapter = new OdbcDataAdapter(commandText, (OdbcConnection)dbConn);
				OdbcCommandBuilder cb = new OdbcCommandBuilder((OdbcDataAdapter)dbAdapter);
			}
			else
				throw (new ArgumentException("Unhandled DbConnection Type: " + dbConn.GetType().Name));

			return dbAdapter;
		}

		/// <summary>
		/// Establishes an Entity Framework connection
		/// </summary>
		/// <param name="contextName">Context name of the entity model</param>
		/// <param name="connectionString">Connection String to the SQL server</param>
		/// <returns>Connection string for Entity Framework</returns>
		public static string GetEntityConnectionString(string contextName = "Sage300Context", string connectionString = null)
		{
			// Whitespace counts as blank. The fallback opens the current session's database once
			// to verify it.
			if (string.IsNullOrWhiteSpace(connectionString))
			{
				// use the connection string of the current Sage 300 session
				var sage300Connection = GetIDbConnection(true);
				connectionString = sage300Connection.ConnectionString;
			}

			System.Data.EntityClient.EntityConnectionStringBuilder entityBuilder = new System.Data.EntityClient.EntityConnectionStringBuilder();
			// The provider is always SqlClient, so the connection string must be a SQL Server one.
			entityBuilder.Provider = "System.Data.SqlClient";
			entityBuilder.ProviderConnectionString = connectionString;
			entityBuilder.Metadata = "res://*/Models." + contextName + ".csdl|res://*/Models." + contextName + ".ssdl|res://*/Models." + contextName + ".msl";
			return entityBuilder.ToString();
		}

		#endregion
	}
}
