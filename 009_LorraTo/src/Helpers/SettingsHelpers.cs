using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.Adagio;
using LorraTo.Settings.MSSQL;
using LorraTo.Settings.ODBC;

namespace LorraTo.Helpers
{
    using System;

    /// <summary>
    /// Utility class for common actions with settings.
    /// </summary>
    internal class SettingsHelpers
    {
        #region Methods

        /// <summary>
        /// Null, empty and undecryptable values all return an empty string, so a bad stored value
        /// looks the same as an unset one.
        /// </summary>
        public static string GetValue(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
            {
                return string.Empty;
            }

            try
            {
                return LorraTo.Security.Encryptor.Decrypt(encryptedValue);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Custom test for an SQL connection.
        /// </summary>
        /// <param name="dbSettings">The settings for the connection.</param>
        /// <param name="msg">The error message produced from the test.</param>
        /// <returns>Whether the connection is valid.</returns>
        public static bool TestMSSQLConnection(ConnectDatabaseSettings dbSettings, out string msg)
        {
            msg = string.Empty;

            try
            {
                string databaseName = dbSettings.DatabaseName;
                string serverName = dbSettings.ServerName;
                string userName = dbSettings.DatabaseUsername;
                string password = dbSettings.DatabasePassword;

                System.Data.SqlClient.SqlConnection con = GetSqlConnection(serverName, databaseName, userName, password);
                using (con)
                {
                    con.Open();
                    con.Close();
                    msg += "SQL connection is valid.";
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a wrong server name or login, is reported through msg
                // with the exception's text.
                msg += ex.Message;
                return false;
            }
        }

        public static bool TestAdagioSettings(WebConnectSettings settings, out string msg)
        {
            AdagioSettings adagioSettings = (AdagioSettings)settings;

            if (TestMSSQLConnection(adagioSettings.ConnectDatabaseSettings, out msg))
            {
                // The connection message is cleared so that any text added below means the check
                // failed.
                msg = string.Empty;

                string exportFile = GetValue(adagioSettings.ExportFileDirectory);
                string exportName = GetValue(adagioSettings.ExportFileName);

                // Messages are joined with no separator. An empty directory or name still reaches
                // the file check below, which adds its own error.
                if (string.IsNullOrWhiteSpace(exportFile))
                {
                    msg += "Please specify export directory.";
                }

                if (string.IsNullOrWhiteSpace(exportName))
                {
                    msg += "Please specify export file name.";
                }

                // Example: directory C:\Export and name data.csv give C:\Export\data.csv.
                var exportPath = System.IO.Path.Combine(exportFile, exportName);

                // An existing file is taken as writable without a test. A missing one is created
                // empty and left in place.
                if (!System.IO.File.Exists(exportPath))
                {
                    try
                    {
                        // Make sure we can write to the file we're dumping the data to.
                        System.IO.File.Create(exportPath).Dispose();
                    }
                    catch (Exception ex)
                    {
                        msg += $"Export Settings - {ex.Message}";
                    }
                }

                // Succeeds only when no step added a message.
                return string.IsNullOrEmpty(msg);
            }

            return false;
        }

        public static bool TestODBCSettings(WebConnectSettings settings)
        {
            // Non-ODBC settings throw InvalidCastException here, outside the try in
            // TestOdbcConnection.
            var odbcSettings = (ODBCSettings)settings;
            string msg = string.Empty;
            return TestOdbcConnection(odbcSettings);
        }

        public static bool TestOdbcConnection(ODBCSettings odbcSettings)
        {
            try
            {
                var connectionString = odbcSettings.GetConnectionString();
                var conn = new System.Data.Odbc.OdbcConnection(connectionString);
                using (conn)
                {
                    conn.Open();
                    conn.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Custom test for Accpac connecitons.
        /// </summary>
        /// <param name="settings">The settings to test.</param>
        /// <param name="msg">The error message produced from the test.</param>
        /// <returns>Whether the connection is valid.</returns>
        public static bool TestSageSettings(WebConnectSettings settings, out string msg)
        {
            AccpacServerOptions accpacOpts = (AccpacServerOptions)settings;

            // Both tests always run, so the message reports Sage and SQL separately.
            bool success1 = TestSageSession(accpacOpts);
            bool success2 = TestSqlConnection(accpacOpts);
            msg = string.Empty;

            if (success1)
            {
                msg += "Successfully signed in to Sage.\n";
            }
            else
            {
                msg += "Unable to sign in to Sage.\n";
            }

            if (success2)
            {
                msg += "Successfully connected to Sql.\n";
            }
            else
            {
                msg += "Unable to connect to Sql.\n";
            }

            return success1 && success2;
        }

        /// <summary>
        /// Checks if a session can be created.
        /// </summary>
        /// <param name="accpacOpts">The options to use.</param>
        /// <returns>Whether a session can be created.</returns>
        public static bool TestSageSession(AccpacServerOptions accpacOpts)
        {
            try
            {
                // An already signed-in session counts as success without a new sign-on.
                if (!accpacOpts.SignedIn)
                {
                    accpacOpts.SignOn();
                    accpacOpts.SignOff();
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if an SqlConnection can be established.
        /// </summary>
        /// <param name="accpacOpts">The options to use.</param>
        /// <returns>Whether an SqlConnection can be established.</returns>
        public static bool TestSqlConnection(AccpacServerOptions accpacOpts)
        {
            try
            {
                string databaseName = accpacOpts.ConnectDatabaseSettings.DatabaseName;
                string serverName = accpacOpts.ConnectDatabaseSettings.ServerName;
                string userName = accpacOpts.ConnectDatabaseSettings.DatabaseUsername;
                string password = accpacOpts.ConnectDatabaseSettings.DatabasePassword;

                System.Data.SqlClient.SqlConnection con = GetSqlConnection(serverName, databaseName, userName, password);
                using (con)
                {
                    con.Open();
                    con.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a connection with the given server, database, username, and password.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="databaseName">The database name.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <returns>A connection with the given server, database, username, and password.</returns>
        public static System.Data.SqlClient.SqlConnection GetSqlConnection(string server, string databaseName, string userId, string password)
        {
            // User and password are set through the builder, while server and database go into the
            // raw string.
            return new System.Data.SqlClient.SqlConnection(new System.Data.SqlClient.SqlConnectionStringBuilder($"Server={server};Database={databaseName}") { UserID = userId, Password = password }.ConnectionString);
        }

        #endregion
    }
}
