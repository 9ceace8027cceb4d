/*
 * Lets the user pick a connection kind, hosts the matching settings control in the panel, and then
 * validates, tests and saves the values that control holds. The combo box drives
 * LoadConnectionControl, which rebuilds the panel. Add/Update, Test Connection and Create Views
 * each read the settings back from the control at panel.Controls[0] and store them in the shared
 * Settings property. Saving writes the customer portal fields, then the main settings, then a
 * separate database settings object for most kinds. For Adagio, creating views first checks the
 * decrypted database values and the schema, then reports either success or a list of errors.
 */
using System;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Veltato.Sage300.Core.Messages;
using Veltato.UI.Forms;
using Altezo_Connect_V2.Controls;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.Adagio;
using LorraTo.Settings.MSSQL;
using LorraTo.Settings.ODBC;

namespace Altezo_Connect_V2
{
    public partial class ConnectionForm : Form
    {
        /// <summary>
        /// Null when the form opens for a new connection. Each save or test replaces it with the
        /// settings object of the control now in the panel, so after a successful Add/Update it
        /// holds the saved settings.
        /// </summary>
        public WebConnectSettings Settings { get; set; }
        public FormSizer FormSizer { get; set; }

        /// <summary>
        /// Both constructors use this. Index 0 is always the placeholder text and the enum values
        /// follow from index 1, so every later check of SelectedIndex != 0 means a real type is
        /// chosen. Setting SelectedIndex before the values are added raises SelectedIndexChanged
        /// while only the placeholder exists, and that call just clears the panel.
        /// </summary>
        public void Init()
        {
            InitializeComponent();
            this.connectionTypeComboBox.Items.Insert(0, "Please select a connection type");
            this.connectionTypeComboBox.SelectedIndex = 0;
            foreach (var value in Enum.GetValues(typeof(SupportedConnectionType)))
            {
                this.connectionTypeComboBox.Items.Add(value);
            }
            // FormSizer is given this form only after the designer controls exist.
            FormSizer = new FormSizer(this);
        }

        public ConnectionForm()
        { Init(); }

        /// <summary>
        /// Edit mode. The "Update" text is what addButton_Click and SaveSettings compare against
        /// "&amp;Add", which skips the duplicate name check and the Create Views prompt. The type
        /// cannot be changed here.
        /// </summary>
        public ConnectionForm(WebConnectSettings settings)
        {
            Init();
            this.doneButton.Text = "Update";
            this.Text = "Edit Connection";
            this.connectionTypeComboBox.Enabled = false;
            // Settings is assigned before the index, so the control built by the change event
            // already gets the existing values.
            this.Settings = settings;
            // The numeric value of SettingsType is used as the combo index directly. It has to
            // line up with the entry positions, where 0 is the placeholder and the enum entries
            // start at 1.
            this.connectionTypeComboBox.SelectedIndex = (int)this.Settings.SettingsType;
            // Builds the control again explicitly. This also covers the case where the index
            // setter raises no change event because the index did not change.
            LoadConnectionControl();
        }

        /// <summary>
        /// The previous control is removed from the panel and Create Views is hidden first, so only
        /// the Adagio branch turns the button back on. SelectedItem is a boxed
        /// SupportedConnectionType compared with Equals, and the placeholder string matches none.
        /// Each control gets the current Settings, which is null for a new connection.
        /// </summary>
        private void LoadConnectionControl()
        {
            this.panel.Controls.Clear();
            CreateViewsButton.Visible = false;
            if (this.connectionTypeComboBox.SelectedIndex != 0)
            {
                if (this.connectionTypeComboBox.SelectedItem.Equals(SupportedConnectionType.Sage))
                {
                    var connectionControl = new SageConnectionControl(this.Settings);
                    connectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.panel.Controls.Add(connectionControl);
                }
                else if (this.connectionTypeComboBox.SelectedItem.Equals(SupportedConnectionType.ODBC))
                {
                    var connectionControl = new ODBCConnectionControl(this.Settings);
                    connectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.panel.Controls.Add(connectionControl);
                }
                else if (this.connectionTypeComboBox.SelectedItem.Equals(SupportedConnectionType.Adagio))
                {
                    var connectionControl = new AdagioConnectionControl(this.Settings);
                    connectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.panel.Controls.Add(connectionControl);
                    CreateViewsButton.Visible = true;
                }
                else if (this.connectionTypeComboBox.SelectedItem.Equals(SupportedConnectionType.MSSQL))
                {
                    var connectionControl = new MSSQLConnectionControl(this.Settings);
                    connectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.panel.Controls.Add(connectionControl);
                }
            }
        }

        /// <summary>
        /// After loading, focus moves to the label so the combo box no longer holds it.
        /// </summary>
        private void connectionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.connectionTypeComboBox.SelectedItem != null) { LoadConnectionControl(); }
            this.ActiveControl = label1;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with Cancel. Settings already saved
        /// through Create Views stay saved.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        { this.DialogResult = DialogResult.Cancel; }

        /// <summary>
        /// Add mode is detected by the button text. After a new Adagio connection is saved, the
        /// user is asked about views. Yes closes only if CreateViews succeeds, and No closes
        /// without creating them. Cancel keeps the form open even though the settings were already
        /// saved.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            if (SaveSettings())
            {
                var shouldClose = true;
                if (this.doneButton.Text.Equals("&Add") && this.connectionTypeComboBox.SelectedItem.Equals(SupportedConnectionType.Adagio))
                {
                    var responce = MessageBox.Show("Do you want to create the adagio views?", "Create Views", MessageBoxButtons.YesNoCancel);
                    if (responce == DialogResult.Yes)
                    {
                        if(!CreateViews())
                        {
                            shouldClose = false;
                        }
                    }
                    else if(responce == DialogResult.Cancel)
                    {
                        shouldClose = false;
                    }
                    
                }
                if (shouldClose)
                {
                    this.DialogResult = DialogResult.OK;
                }
                    
            }
        }

        /// <summary>
        /// Returns false with no message when no type is chosen. The duplicate check runs only in
        /// Add mode and compares each stored name, after trimming, with the new name as typed. For
        /// example, a stored " Main " matches a new "Main", but a new " Main" does not match.
        /// Settings is replaced from the control before validation, so it changes even when false
        /// is returned.
        /// </summary>
        private bool SaveSettings()
        {
            if (this.connectionTypeComboBox.SelectedIndex != 0)
            {
                var connectionControl = (ConnectionControl)this.panel.Controls[0];
                if (connectionControl != null)
                {
                    this.Settings = connectionControl.Settings;
                    var connectionName = Helpers.GetValue(this.Settings.Source);
                    if (string.IsNullOrEmpty(connectionName))
                    {
                        MessageBox.Show("Please enter a connection name", "Connection Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    else if (this.doneButton.Text.Equals("&Add") && WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation)
                        .Any(s => Helpers.GetValue(s.Source).Trim().Equals(connectionName)))
                    {
                        MessageBox.Show("Connection name already exists, please use a different one.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false; 
                    }

                    // Portal info is written before the settings themselves and is keyed by the
                    // connection name.
                    SavePortalInfo(connectionName);

                    this.Settings.Save();

                    // For Accpac, Adagio and MSSQL the database settings are a separate object
                    // saved on its own; ODBC has nothing extra to save.
                    if (this.Settings.SettingsType == WebConnectSettingsType.Accpac)
                    {
                        ((AccpacServerOptions)this.Settings).ConnectDatabaseSettings.Save();
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.ODBC)
                    {
                        //no need to store extra settings
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.Adagio)
                    {
                        ((AdagioSettings)this.Settings).ConnectDatabaseSettings.Save();
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.MSSQL)
                    {
                        ((MSSQLSettings)this.Settings).ConnectDatabaseSettings.Save();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each branch casts Settings to the concrete type that matches its SettingsType, so the
        /// control's settings object has to be of that type.
        /// </summary>
        private void testConnectionButton_Click(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            if (this.connectionTypeComboBox.SelectedIndex != 0)
            {
                var connectionControl = (ConnectionControl)this.panel.Controls[0];
                if (connectionControl != null)
                {
                    this.Settings = connectionControl.Settings;
                    if (this.Settings.SettingsType == WebConnectSettingsType.Accpac)
                    {
                        TestSageSettings(this.Settings);
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.ODBC)
                    {
                        TestODBCSettings(this.Settings);
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.Adagio)
                    {
                        TestAdagioSettings(this.Settings);
                    }
                    else if (this.Settings.SettingsType == WebConnectSettingsType.MSSQL)
                    {
                        TestMSSQLConnection(((MSSQLSettings)this.Settings).ConnectDatabaseSettings);
                    }
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Builds a SQL Server authentication string from the decoded values, turning nulls into
        /// empty strings, then opens and closes a connection to prove it works. Both outcomes are
        /// shown in a message box. The bool lets TestAdagioSettings continue only on success.
        /// </summary>
        private bool TestMSSQLConnection(ConnectDatabaseSettings dbSettings)
        {
            try
            {
                var databaseName = Helpers.GetValue(dbSettings.DatabaseName);
                var serverName = Helpers.GetValue(dbSettings.ServerName);
                var userName = Helpers.GetValue(dbSettings.DatabaseUsername);
                var password = Helpers.GetValue(dbSettings.DatabasePassword);

                var connectionString = new SqlConnectionStringBuilder
                {
                    DataSource = serverName ?? string.Empty,
                    InitialCatalog = databaseName ?? string.Empty,
                    UserID = userName ?? string.Empty,
                    Password = password ?? string.Empty
                }.ConnectionString;
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                    sqlConnection.Close();

                    MessageBox.Show("SQL connection is valid.");
                    return true;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The export checks run only when the SQL test passed. When both directory and file name
        /// are blank, the file name message wins because it is assigned later. A missing export
        /// file is created empty as part of the test. An exception from Path.Combine or File.Create
        /// is reported only if no earlier message was set, and nothing more is shown when the
        /// export checks pass.
        /// </summary>
        private void TestAdagioSettings(WebConnectSettings settings)
        {
            var adagioSettings = (AdagioSettings)settings;
            if(TestMSSQLConnection(adagioSettings.ConnectDatabaseSettings))
            {
                var error = string.Empty;
                var directory = Helpers.GetValue(adagioSettings.ExportFileDirectory);
                var fileName = Helpers.GetValue(adagioSettings.ExportFileName);
                if(string.IsNullOrWhiteSpace(directory))
                {
                    error = "Please specify export directory.";
                }

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    error = "Please specify export file name.";
                }

                try
                {
                    var path = System.IO.Path.Combine(directory, fileName);
                    if(!System.IO.File.Exists(path))
                    {
                        System.IO.File.Create(path).Dispose();
                    }
                }
                catch(Exception ex)
                {
                    error = string.IsNullOrEmpty(error) ? $"Export Settings - {ex.Message}" : error;
                }
                
                if(!string.IsNullOrEmpty(error))
                    MessageBox.Show(error);
            }
        }

        /// <summary>
        /// On failure the user sees two boxes: first the exception text from TestOdbcConnection,
        /// then the summary message.
        /// </summary>
        private void TestODBCSettings(WebConnectSettings settings)
        {
            var odbcSettings = (ODBCSettings)settings;
            var message = string.Empty;
            if (TestOdbcConnection(odbcSettings)) { message = "Successfully connected with ODBC credentials."; }
            else { message = "Unable to connect with ODBC credentials."; }
            MessageBox.Show(message);
        }

        private bool TestOdbcConnection(ODBCSettings odbcSettings)
        {
            try
            {
                var connectionString = odbcSettings.GetConnectionString();
                using (OdbcConnection con = new OdbcConnection(connectionString))
                {
                    con.Open();
                    con.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Both checks always run, even when the first fails. Any exception text appears in its own
        /// box before the combined summary, which has one line per check.
        /// </summary>
        private void TestSageSettings(WebConnectSettings settings)
        {
            var accpacSettings = (AccpacServerOptions)settings;
            var isSageSessionValid = TestSageSession(accpacSettings);
            var isSqlConnectionValid = TestSqlConnection(accpacSettings);
            StringBuilder message = new StringBuilder();
            if (isSageSessionValid) { message.AppendLine("Successfully signed in to Sage."); }
            else { message.AppendLine("Unable to sign in to Sage."); }
            if (isSqlConnectionValid) { message.AppendLine("Successfully connected to Sql."); }
            else { message.AppendLine("Unable to connect to Sql."); }
            MessageBox.Show(message.ToString());
        }

        /// <summary>
        /// If SignOn throws, SignOff is not reached and false is returned.
        /// </summary>
        private bool TestSageSession(AccpacServerOptions accpacOpts)
        {
            try
            {
                accpacOpts.SignOn();
                accpacOpts.SignOff();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same check as TestMSSQLConnection, but built through GetSqlConnection and with no
        /// success box, because TestSageSettings reports the result.
        /// </summary>
        private bool TestSqlConnection(AccpacServerOptions accpacOpts)
        {
            try
            {
                var databaseName = Helpers.GetValue(accpacOpts.ConnectDatabaseSettings.DatabaseName);
                var serverName = Helpers.GetValue(accpacOpts.ConnectDatabaseSettings.ServerName);
                var userName = Helpers.GetValue(accpacOpts.ConnectDatabaseSettings.DatabaseUsername);
                var password = Helpers.GetValue(accpacOpts.ConnectDatabaseSettings.DatabasePassword);

                using (SqlConnection sqlConnection = GetSqlConnection(serverName, databaseName, userName, password))
                {
                    sqlConnection.Open();
                    sqlConnection.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an unopened connection. CreateViews and ValidateSettings read only its
        /// ConnectionString.
        /// </summary>
        private SqlConnection GetSqlConnection(string server, string databaseName, string userId, string password)
        {
            var connectionString = new SqlConnectionStringBuilder
            {
                DataSource = server ?? string.Empty,
                InitialCatalog = databaseName ?? string.Empty,
                UserID = userId ?? string.Empty,
                Password = password ?? string.Empty
            }.ConnectionString;
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Works only with a connection control whose first child holds a tab page named
        /// "customerPortalTabPage"; when no such page exists, nothing is saved. Each field is found
        /// by name anywhere under the portal control, so renaming one of those controls breaks this
        /// lookup.
        /// </summary>
        private void SavePortalInfo(string connectionName)
        {
            if (panel.Controls[0].Controls[0].Controls["customerPortalTabPage"] != null)
            {
                var customerPortalControl = (CustomerPortalControl)panel.Controls[0].Controls[0].Controls["customerPortalTabPage"].Controls["customerPortalControl"];
                var imageSrc = customerPortalControl.Controls.Find("imageSrcTextBox", true).FirstOrDefault().Text;
                var phone = customerPortalControl.Controls.Find("phoneTextBox", true).FirstOrDefault().Text;
                var website = customerPortalControl.Controls.Find("websiteTextBox", true).FirstOrDefault().Text;
                var title = customerPortalControl.Controls.Find("titleTextBox", true).FirstOrDefault().Text;
                var content = customerPortalControl.Controls.Find("contentRichTextBox", true).FirstOrDefault().Text;
                var address = customerPortalControl.Controls.Find("addressTextBox", true).FirstOrDefault().Text;

                Helpers.SaveCustomerPortal(new CustomerPortal
                {
                    ConnectionName = connectionName,
                    ImageSrc = imageSrc,
                    PhoneNumber = phone,
                    Website = website,
                    Title = title,
                    Content = content,
                    Address = address
                });
            }
        }

        /// <summary>
        /// The result of SaveSettings is not checked. SaveSettings takes Settings from the panel
        /// before validating, so views are created from the panel's current values even when the
        /// save was rejected.
        /// </summary>
        private void CreateViewsButton_Click(object sender, EventArgs e)
        {
            SaveSettings();
            CreateViews();
        }

        /// <summary>
        /// Reads the stored values through Encryptor.Decrypt, while the connection tests use
        /// Helpers.GetValue. Returns true only when ValidateSettings passes and the view manager
        /// reports no messages. Otherwise any messages are shown in a dialog and false is returned,
        /// which keeps the form open in addButton_Click.
        /// </summary>
        private bool CreateViews()
        {
            var adagioSettings = (AdagioSettings)this.Settings;
            if (ValidateSettings(adagioSettings))
            {
                var serverName = Encryptor.Decrypt(adagioSettings.ConnectDatabaseSettings.ServerName);
                var databaseName = Encryptor.Decrypt(adagioSettings.ConnectDatabaseSettings.DatabaseName);
                var userName = Encryptor.Decrypt(adagioSettings.ConnectDatabaseSettings.DatabaseUsername);
                var password = Encryptor.Decrypt(adagioSettings.ConnectDatabaseSettings.DatabasePassword);

                var connectionString = GetSqlConnection(serverName, databaseName, userName, password).ConnectionString;
                var errors = LorraTo.Sql.Adagio.AdagioViewsManager.CreateViews(connectionString);
                if (errors.Messages.Count > 0)
                {
                    var messageForm = new Veltato.Sage300.MessageForm(errors.Messages);
                    messageForm.ShowDialog();
                }
                else
                {
                    MessageBox.Show("Views created successfully!");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// All four values are required here, though the connection tests accept empty ones, and
        /// the first empty value found is reported. After those checks the settings table is
        /// created before the missing table check, so it is created even when validation then
        /// fails. A missing default currency only warns and still returns true.
        /// </summary>
        private bool ValidateSettings(AdagioSettings settings)
        {
            var serverName = Encryptor.Decrypt(settings.ConnectDatabaseSettings.ServerName);
            var databaseName = Encryptor.Decrypt(settings.ConnectDatabaseSettings.DatabaseName);
            var userName = Encryptor.Decrypt(settings.ConnectDatabaseSettings.DatabaseUsername);
            var password = Encryptor.Decrypt(settings.ConnectDatabaseSettings.DatabasePassword);

            if(string.IsNullOrWhiteSpace(serverName))
            {
                MessageBox.Show("Server name is empty.");
                return false;
            }
            if(string.IsNullOrWhiteSpace(databaseName))
            {
                MessageBox.Show("Database name is empty.");
                return false;
            }
            if(string.IsNullOrWhiteSpace(userName))
            {
                MessageBox.Show("Database username is empty.");
                return false;
            }
            if(string.IsNullOrWhiteSpace(password))
            {
                MessageBox.Show("Database password is empty.");
                return false;
            }

            var connnection = GetSqlConnection(serverName, databaseName, userName, password);

            LorraTo.Sql.Adagio.AdagioViewsManager.CreateAdagioSettingsTable(connnection.ConnectionString);

            var missingTables = LorraTo.Sql.Adagio.AdagioViewsManager.GetMissingAdagioTables(connnection.ConnectionString, databaseName);
            if(missingTables.Count > 0)
            {
                MessageBox.Show($"The following tables are missing: {string.Join(", ", missingTables)}");
                return false;
            }

            if (!LorraTo.Sql.Adagio.AdagioViewsManager.CurrencyExists(connnection.ConnectionString, databaseName))
            {
                MessageBox.Show("Default currency is not set.");
            }

            return true;
        }
    }
}
