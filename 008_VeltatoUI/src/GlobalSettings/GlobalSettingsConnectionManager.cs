/*
 * Builds SQL Server connections from stored per-company settings and checks them by opening and
 * closing them. GetConnection(companyID) reads the server, database, user and password fields and
 * tests them. On failure it loops through a retry prompt and the settings form until a test
 * succeeds, and declining ends the process after an error dialog. The four-string overload only
 * assembles the connection string and never opens anything.
 */
using Veltato.UI.Forms;
using Veltato.UI.GlobalSettings.Forms;
using Veltato.UI.GlobalSettings.Objects;
using System;
using System.Data.SqlClient;
using System.Xml;

namespace Veltato.UI.GlobalSettings
{
    public class GlobalSettingsConnectionManager
    {
        public static bool TestConnection(SqlConnection connection)
        {
            try
            {
                using (connection)
                {
                    connection.Open();
                    connection.Close();

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string when the connection opens, otherwise the exception message; the
        /// using block disposes the connection passed in.
        /// </summary>
        public static string TestConnectionErrorMessage(SqlConnection connection)
        {
            try
            {
                using (connection)
                {
                    connection.Open();
                    connection.Close();

                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public static SqlConnection GetConnection(string companyID)
        {
            SqlConnection connection = new SqlConnection();

            GlobalSettingsObject settingsObj = GlobalSettingsHelper.ExtractSQLConnection(GlobalSettingsManager.GetXmlSettings(), companyID);
            connection = GetConnection(settingsObj.GetField("Server"), settingsObj.GetField("Database"), settingsObj.GetField("User"), settingsObj.GetField("Password"));

            string testErrorMessage = string.Empty; ;
            testErrorMessage = TestConnectionErrorMessage(connection);
            if (testErrorMessage != string.Empty)
            {
                try
                {
                    while (testErrorMessage != string.Empty)
                    {
                        if (GlobalSettingsHelper.RetryConnectionPrompt())
                        {
                            GlobalSettingsManager.RunGlobalSettingsForm(companyID);
                            // Each retry tests a connection from a recursive GetConnection call,
                            // which runs its own test and prompt before returning.
                            testErrorMessage = TestConnectionErrorMessage(GetConnection(companyID));
                        }
                        else
                        {
                            throw new Exception("The provided SQL login information could not access the database.");
                        }
                    }

                    settingsObj = GlobalSettingsHelper.ExtractSQLConnection(GlobalSettingsManager.GetXmlSettings(), companyID);
                }
                catch (Exception e)
                {
                    // Shows the failure reason with the last test message, then exits the
                    // application with code 0 instead of returning.
                    ToolTipMessageBox frm = new ToolTipMessageBox(e.Message, "Error", testErrorMessage);
                    frm.ShowDialog();
                    Environment.Exit(0);
                }
            }

            // A new connection is built because the tested one was disposed; after a retry,
            // settingsObj holds the re-read values.
            connection = GetConnection(settingsObj.GetField("Server"), settingsObj.GetField("Database"), settingsObj.GetField("User"), settingsObj.GetField("Password"));
            return connection;
        }

        /// <summary>
        /// The given document is written only when no local file exists, so an existing file is
        /// never overwritten.
        /// </summary>
        public static void SetDefaultConnection(XmlDocument xml)
        {
            if (!System.IO.File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                GlobalSettingsHelper.SaveXmlFile(GlobalSettingsManager.LocalFileLocation, xml);
            }
        }

        /// <summary>
        /// Null parts become empty strings because these builder properties throw on null.
        /// </summary>
        public static SqlConnection GetConnection(string server, string database, string user, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? string.Empty;
            builder.InitialCatalog = database ?? string.Empty;
            builder.UserID = user ?? string.Empty;
            builder.Password = password ?? string.Empty;
            return new SqlConnection(builder.ConnectionString);
        }
    }
}
