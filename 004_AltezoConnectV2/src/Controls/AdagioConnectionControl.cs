using System.Drawing;
using System.Windows.Forms;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Adagio;
using LorraTo.Settings.MSSQL;

namespace Altezo_Connect_V2.Controls {
    /// <summary>
    /// Edits one Adagio connection: the SQL Server page for the database that holds the Adagio
    /// tables, with an Export page for the folder and file that cash receipts are written to.
    /// Given saved settings, it fills the fields for editing; given null, it starts blank.
    /// </summary>
    public class AdagioConnectionControl : ConnectionControl {
        private readonly MSSQLConnectionControl databaseControl = new MSSQLConnectionControl(null) { Dock = DockStyle.Fill };
        private readonly TextBox exportFileDirectoryTextBox = new TextBox { Name = "exportFileDirectoryTextBox", Location = new Point(132, 10), Width = 349, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly TextBox exportFileNameTextBox = new TextBox { Name = "exportFileNameTextBox", Location = new Point(132, 38), Width = 349, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };

        public AdagioConnectionControl(WebConnectSettings settings) {
            var exportTabPage = new TabPage("Export") { Name = "exportTabPage", UseVisualStyleBackColor = true };
            exportTabPage.Controls.Add(new Label { Text = "Export Directory:", Location = new Point(7, 13), AutoSize = true });
            exportTabPage.Controls.Add(this.exportFileDirectoryTextBox);
            exportTabPage.Controls.Add(new Label { Text = "File Name:", Location = new Point(7, 41), AutoSize = true });
            exportTabPage.Controls.Add(this.exportFileNameTextBox);
            ((TabControl)this.databaseControl.Controls["tabControl1"]).TabPages.Add(exportTabPage);
            this.Controls.Add(this.databaseControl);
            this.Name = "AdagioConnectionControl";
            this.Size = this.databaseControl.Size;

            if (settings != null) {
                var adagioSettings = (AdagioSettings)settings;
                // The name stays locked while editing, as on the other pages.
                Find("connectionNameTextBox").Enabled = false;
                Find("connectionNameTextBox").Text = Helpers.GetValue(adagioSettings.Source);
                Find("websiteTextBox").Text = Helpers.GetValue(adagioSettings.AcceptedUrl);
                ConnectDatabaseSettings connection = adagioSettings.ConnectDatabaseSettings.GetValues(adagioSettings.Source);
                Find("serverTextBox").Text = connection.ServerName;
                Find("databaseNameTextBox").Text = connection.DatabaseName;
                Find("usernameTextBox").Text = connection.DatabaseUsername;
                Find("passwordTextBox").Text = connection.DatabasePassword;
                this.exportFileDirectoryTextBox.Text = Helpers.GetValue(adagioSettings.ExportFileDirectory);
                this.exportFileNameTextBox.Text = Helpers.GetValue(adagioSettings.ExportFileName);
            }
        }

        private Control Find(string name) {
            return this.databaseControl.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Every read rebuilds the settings from the SQL Server page and the export boxes.
        /// </summary>
        public override WebConnectSettings Settings {
            get {
                var database = (MSSQLSettings)this.databaseControl.Settings;
                return new AdagioSettings {
                    Source = database.Source,
                    AcceptedUrl = database.AcceptedUrl,
                    AcceptedIP = database.AcceptedIP,
                    ConnectDatabaseSettings = database.ConnectDatabaseSettings,
                    ExportFileDirectory = Encryptor.Encrypt(this.exportFileDirectoryTextBox.Text.Trim()),
                    ExportFileName = Encryptor.Encrypt(this.exportFileNameTextBox.Text.Trim())
                };
            }
        }
    }
}
