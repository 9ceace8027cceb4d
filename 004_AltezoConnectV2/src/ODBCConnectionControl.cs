/*
 * Edits one ODBC connection in a tabbed control: the constructor fills the Profile, DSN and
 * Parameters fields from existing settings through Helpers.GetValue, and the Settings getter
 * builds a fresh ODBCSettings from those fields, passing each text value through
 * Security.Encryptor.Encrypt. The two grid handlers work together on password rows, with
 * CellFormatting masking the value and CellValidating clearing it when a password name is renamed.
 * The customization child controls receive the same settings object and supply the editing and
 * inserting views back to the getter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using LorraTo;
using LorraTo.Settings;
using LorraTo.Settings.ODBC;
using Security = LorraTo.Security;

namespace Altezo_Connect_V2
{
    public partial class ODBCConnectionControl : ConnectionControl
    {
        private ODBCSettings settings = new ODBCSettings();
        private string originalKey;
        private const int NameColumn = 0;
        private const int ValueColumn = 1;

        public override LorraTo.Settings.WebConnectSettings Settings
        {
            get
            {
                // Each read builds a new object and overwrites the field, so only what the
                // controls currently show ends up in the result.
                settings = (ODBCSettings) new ODBCSettings
                {
                    AcceptedUrl = Security.Encryptor.Encrypt(this.websiteTextBox.Text.Trim()),
                    AcceptedIP = Security.Encryptor.Encrypt(Helpers.GetIPAddress(this.websiteTextBox.Text.Trim())),
                    Source= Security.Encryptor.Encrypt(this.connectionNameTextBox.Text.Trim()), 
                    DSN= Security.Encryptor.Encrypt(this.odbcDsnTextBox.Text.Trim()), 
                    Parameters = new List<KeyValuePair<string, string>>(),
                };
                foreach (DataGridViewRow row in this.parametersDataGridView.Rows)
                {
                    // Rows missing a name or a value are skipped, which also drops the grid's
                    // empty new-entry row. Password cells hold the real text, because
                    // CellFormatting only changes what is displayed, so the real value is
                    // encrypted here.
                    if (row.Cells[0].Value != null && row.Cells[1].Value != null)
                    {
                        string Key = Security.Encryptor.Encrypt(row.Cells[0].Value.ToString());
                        string Value = Security.Encryptor.Encrypt(row.Cells[1].Value.ToString());
                        var param = new KeyValuePair<string, string>(Key, Value);
                        settings.Parameters.Add(param);
                    }
                }

                //editing fields
                settings.AllowEditing = editingFieldsControl1.AllowEditing;
                foreach (var v in editingFieldsControl1.UpdateableViews)
                {
                    settings.UpdateableViews.Add(v);
                }
                //insert views
                settings.AllowInserting = insertViewsControl1.AllowInserting;
                foreach (var v in insertViewsControl1.InsertableViews)
                {
                    settings.InsertableViews.Add(v);
                }


                return settings;
            }
            // Any value that is not an ODBCSettings throws InvalidCastException at this cast.
            set { settings = (ODBCSettings) value; }
        }

        public ODBCConnectionControl(LorraTo.Settings.WebConnectSettings settings)
        {
            InitializeComponent();
            Helpers.LoadHelpDoc(this.Controls);

            // A null argument means a new connection: the name stays editable and originalKey
            // stays null, and that null is what CustomerPortalControl receives.
            if (settings != null)
            {
                this.settings = (ODBCSettings) settings;
                connectionNameTextBox.Enabled = false;
                this.originalKey = Helpers.GetValue(this.settings.Source);
                this.connectionNameTextBox.Text = Helpers.GetValue(this.settings.Source);
                this.websiteTextBox.Text = Helpers.GetValue(this.settings.AcceptedUrl);
                this.odbcDsnTextBox.Text = Helpers.GetValue(this.settings.DSN);
                // Each stored key and value goes through Helpers.GetValue before it is shown,
                // matching how the getter encrypts them on the way out.
                var parameters = this.settings.GetParameters(settings.Source);
                foreach (var param in parameters)
                {
                    this.parametersDataGridView.Rows.Add(Helpers.GetValue(param.Key), Helpers.GetValue(param.Value));
                }
            }

            CustomerPortalControl customerPortalControl = new CustomerPortalControl(originalKey);
            customerPortalControl.Dock = DockStyle.Fill;
            this.customerPortalTabPage.Controls.Add(customerPortalControl);

            this.editingFieldsControl1.SetSettings(settings);
            this.insertViewsControl1.SetSettings(settings);
            // The portal control is built and attached first, then its tab is taken off the tab
            // control, so users never see it.
            tabControl1.TabPages.Remove(customerPortalTabPage);
        }

        private void parametersDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Acts only on the name column of real rows. Renaming "pwd" to "UID" compares "PWD"
            // with "UID": the old name is a password name and the new one is not, so the value is
            // blanked, because formatting would stop masking it.
            if (e.ColumnIndex == this.parametersDataGridView.Columns[0].Index && e.RowIndex >= 0)
            {
                var oldValue = Convert.ToString(this.parametersDataGridView[e.ColumnIndex, e.RowIndex].Value).ToUpper();
                if (passwordParameterNames.Contains(oldValue))
                {
                    if (!passwordParameterNames.Contains(Convert.ToString(e.FormattedValue).ToUpper()))
                    {
                        this.parametersDataGridView.Rows[e.RowIndex].Cells[1].Value = string.Empty;

                        if (passwordStorage.ContainsKey(e.RowIndex))
                        {
                            passwordStorage.Remove(e.RowIndex);
                        }
                    }
                }
            }
        }

        private Dictionary<int, string> passwordStorage = new Dictionary<int, string>();
        /// <summary>
        /// Names are upper-cased before lookup, so "Pwd" and "password" both match.
        /// </summary>
        private static HashSet<string> passwordParameterNames = new HashSet<string>()
        {
            "PWD",
            "PASSWORD",
        };

        private void parametersDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex == this.parametersDataGridView.Columns[1].Index && e.RowIndex >= 0)
            {
                var name = Convert.ToString(this.parametersDataGridView[ODBCConnectionControl.NameColumn, e.RowIndex].Value).ToUpper();
                var value = Convert.ToString(this.parametersDataGridView[ODBCConnectionControl.ValueColumn, e.RowIndex].Value).ToUpper();
                // Blank values are left as they are, so the user can tell an unset password from a
                // set one; any set password shows the same seven asterisks whatever its length.
                if (passwordParameterNames.Contains(name) && !string.IsNullOrWhiteSpace(value))
                {
                    e.FormattingApplied = true;
                    e.Value = "*******";
                }
            }
        }


        private void flushButton_Click(object sender, EventArgs e)
        {
            // Uses the same address lookup as the getter's AcceptedIP on the trimmed website text.
            var ip = Helpers.GetIPAddress(this.websiteTextBox.Text.Trim()); 

        }
    }
}
