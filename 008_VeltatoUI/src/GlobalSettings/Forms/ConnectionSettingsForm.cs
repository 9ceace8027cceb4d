/*
 * A dialog that hosts one ConnectionSettings control with Update and Close buttons. Update
 * validates the control's CurrentSettings, merges it into the control's Settings dictionary and
 * writes every ID through GlobalSettingsHelper.SaveSettingsToXmlFile. Between the control's Adding
 * and Added events, updating is blocked both by the button state and by the allowUpdate flag. On
 * closing, CurrentSettings is compared against the edit settings file and the user is asked
 * whether to save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Veltato.UI.GlobalSettings.Objects;
using Veltato.UI.Tools;

namespace Veltato.UI.GlobalSettings.Forms
{
    public class ConnectionSettingsForm : Form
    {
        private ConnectionSettings connectionSettingsEdit;
        private Button ButtonUpdate;
        private Button ButtonClose;

        /// <summary>
        /// Cleared while an ID is being added. ValidateCurrentSettings checks it, so the save
        /// offered on closing is also blocked, even though that save does not go through the
        /// disabled button.
        /// </summary>
        private bool allowUpdate = true;
        /// <summary>
        /// Keeps a repeated Load from subscribing the handlers a second time.
        /// </summary>
        private bool alreadySubscribed = false;

        private System.ComponentModel.IContainer components = null;

        public ConnectionSettingsForm()
        {
            InitializeComponent();
        }

        private void ButtonUpdate_Click(object sender, EventArgs e)
        {
            UpdateGlobalSettings();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void GlobalSettingsEditForm_Load(object sender, EventArgs e)
        {
            if (!alreadySubscribed)
            {
                connectionSettingsEdit.SettingsIDDropDownEvent += new System.EventHandler(ConnectionSettingsEdit_SettingsIDDropDownEvent);
                connectionSettingsEdit.SettingsIDAddingEvent += new System.EventHandler(connectionSettings_SettingsIDAddingEvent);
                connectionSettingsEdit.SettingsIDAddedEvent += new System.EventHandler(connectionSettings_SettingsIDAddedEvent);
                alreadySubscribed = true;
            }
        }

        private void connectionSettings_SettingsIDAddingEvent(object sender, System.EventArgs e)
        {
            this.ButtonUpdate.Enabled = false;
            allowUpdate = false;
        }

        private void connectionSettings_SettingsIDAddedEvent(object sender, System.EventArgs e)
        {
            this.ButtonUpdate.Enabled = true;
            allowUpdate = true;
        }

        private void ConnectionSettingsEdit_SettingsIDDropDownEvent(object sender, System.EventArgs e)
        {
            return;
        }


        /// <summary>
        /// Choosing Yes saves and then re-checks. If the file still differs from CurrentSettings
        /// (validation failed, the local-save prompt was cancelled or the write failed), the close
        /// is cancelled so the edits stay on screen. No closes without saving, and Cancel keeps the
        /// form open.
        /// </summary>
        private void ConnectionSettingsEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (CheckChanges())
            {
                DialogResult result = MessageBox.Show("Do you want to save the changes?", "Confirmation", MessageBoxButtons.YesNoCancel);

                if (result == DialogResult.Yes)
                {
                    UpdateGlobalSettings();
                    if (CheckChanges())
                    {
                        e.Cancel = true;
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// The dictionary changes only once validation passes. The save writes every ID the
        /// dictionary holds, not only the current one, and "Updated!" appears only when the helper
        /// reports success.
        /// </summary>
        private void UpdateGlobalSettings()
        {
            GlobalSettingsObject currentSettings = connectionSettingsEdit.CurrentSettings;
            if (ValidateCurrentSettings(currentSettings))
            {
                Dictionary<string, Dictionary<string, string>> settings = connectionSettingsEdit.Settings;
                AddCurrentSettingsToSettings(settings, currentSettings);

                // If saved, then show update. Else nothing.
                if (GlobalSettingsHelper.SaveSettingsToXmlFile(settings))
                {
                    MessageBox.Show("Updated!");
                }
            }
        }

        /// <summary>
        /// The checks run in order and only the first failure's message is shown. A blank user with
        /// password "x" is rejected, while a blank user with a blank password is accepted; server
        /// and database may be blank.
        /// </summary>
        private bool ValidateCurrentSettings(GlobalSettingsObject currentSettings)
        {
            if (!allowUpdate)
            {
                MessageBox.Show("Please complete adding ID before updating.");
                return false;
            }
            
            if (currentSettings.CompanyID == string.Empty)
            {
                MessageBox.Show("ID cannot be blank.");
                return false;
            }

            if (currentSettings.GetField("User") == string.Empty && currentSettings.GetField("Password") != string.Empty)
            {
                MessageBox.Show("User cannot be blank when password is not blank.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// An existing entry is updated in place and receives all four keys, even ones the file
        /// lacked. A new ID gets a fresh entry. Because settings is the control's shared
        /// dictionary, the child control sees the change.
        /// </summary>
        private void AddCurrentSettingsToSettings(Dictionary<string, Dictionary<string, string>> settings, GlobalSettingsObject currentSettings)
        {
            // Set the value in the settings
            if (settings.ContainsKey(currentSettings.CompanyID))
            {
                Dictionary<string, string> singleSetting = settings[currentSettings.CompanyID];
                singleSetting["Server"] = currentSettings.GetField("Server");
                singleSetting["Database"] = currentSettings.GetField("Database");
                singleSetting["User"] = currentSettings.GetField("User");
                singleSetting["Password"] = currentSettings.GetField("Password");
            }
            else
            {
                Dictionary<string, string> singleSetting = new Dictionary<string, string>();
                singleSetting.Add("Server", currentSettings.GetField("Server"));
                singleSetting.Add("Database", currentSettings.GetField("Database"));
                singleSetting.Add("User", currentSettings.GetField("User"));
                singleSetting.Add("Password", currentSettings.GetField("Password"));

                settings.Add(currentSettings.CompanyID, singleSetting);
            }
        }

        /// <summary>
        /// Returns true when the selected ID's values differ from what the edit settings file
        /// holds. An ID absent from the file counts as changed only if some field has
        /// non-whitespace text, so a newly added ID left blank is not a change.
        /// </summary>
        private bool CheckChanges()
        {
            GlobalSettingsObject currentSettings = connectionSettingsEdit.CurrentSettings;
            if (currentSettings == null)
            {
                return false;
            }

            XmlDocument xmlDoc = GlobalSettingsHelper.GetEditSettingsXmlDocument();

            // The ID is passed through ToXPathLiteral so that an apostrophe in it cannot end the
            // quoted string early.
            XmlNode companyNode = xmlDoc.SelectSingleNode(string.Format("//ID[@name={0}]", ToXPathLiteral(currentSettings.CompanyID)));

            // Is no longer a node.
            if (companyNode == null)
            {
                if ((!string.IsNullOrWhiteSpace(currentSettings.GetField("Server"))) ||
                    (!string.IsNullOrWhiteSpace(currentSettings.GetField("Database"))) ||
                    (!string.IsNullOrWhiteSpace(currentSettings.GetField("User"))) ||
                    (!string.IsNullOrWhiteSpace(currentSettings.GetField("Password"))))
                {
                    return true;
                }
            }
            else
            {
                // Missing child elements compare as empty strings. The comparison is exact, so a
                // trailing space in a box ("db1 " against "db1") counts as a change.
                string serverText = string.Empty;
                if (companyNode.SelectSingleNode("Server") != null)
                    serverText = companyNode.SelectSingleNode("Server").InnerText;

                string databaseText = string.Empty;
                if (companyNode.SelectSingleNode("Database") != null)
                    databaseText = companyNode.SelectSingleNode("Database").InnerText;

                string userText = string.Empty;
                if (companyNode.SelectSingleNode("User") != null)
                    userText = companyNode.SelectSingleNode("User").InnerText;

                Encryptor encryptor = new Encryptor();

                string passwordText = string.Empty;
                if (companyNode.SelectSingleNode("Password") != null)
                    passwordText = companyNode.SelectSingleNode("Password").InnerText;

                // Only a non-empty stored password is decrypted; an empty or missing one compares
                // as an empty string.
                string passwordTextDecrypt = string.Empty;
                if (passwordText != string.Empty)
                    passwordTextDecrypt = encryptor.Decrypt(passwordText);

                if ((serverText != currentSettings.GetField("Server")) ||
                    (databaseText != currentSettings.GetField("Database")) ||
                    (userText != currentSettings.GetField("User")) ||
                    (passwordTextDecrypt != currentSettings.GetField("Password")))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds an XPath string literal for any text. "abc" becomes 'abc'. O'Brien has no double
        /// quote, so it becomes "O'Brien". A value with both kinds of quote, a'b"c, is split at
        /// each apostrophe into concat('a',"'",'b"c'). Null is treated as empty and yields ''.
        /// </summary>
        internal static string ToXPathLiteral(string value)
        {
            value = value ?? string.Empty;
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: equal minimum and maximum sizes fix the window size, and FormClosing
        /// and Load are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionSettingsForm));
            this.ButtonUpdate = new System.Windows.Forms.Button();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.connectionSettingsEdit = new ConnectionSettings();
            this.SuspendLayout();
            // 
            // ButtonUpdate
            // 
            this.ButtonUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonUpdate.Location = new System.Drawing.Point(12, 161);
            this.ButtonUpdate.Name = "ButtonUpdate";
            this.ButtonUpdate.Size = new System.Drawing.Size(75, 23);
            this.ButtonUpdate.TabIndex = 16;
            this.ButtonUpdate.Text = "Update";
            this.ButtonUpdate.UseVisualStyleBackColor = true;
            this.ButtonUpdate.Click += new System.EventHandler(this.ButtonUpdate_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonClose.Location = new System.Drawing.Point(232, 161);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(75, 23);
            this.ButtonClose.TabIndex = 17;
            this.ButtonClose.Text = "Close";
            this.ButtonClose.UseVisualStyleBackColor = true;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // connectionSettingsEdit
            // 
            this.connectionSettingsEdit.Location = new System.Drawing.Point(12, 12);
            this.connectionSettingsEdit.Name = "connectionSettingsEdit";
            this.connectionSettingsEdit.Size = new System.Drawing.Size(307, 129);
            this.connectionSettingsEdit.TabIndex = 0;
            // 
            // ConnectionSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 196);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.ButtonUpdate);
            this.Controls.Add(this.connectionSettingsEdit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(335, 235);
            this.MinimumSize = new System.Drawing.Size(335, 235);
            this.Name = "ConnectionSettingsForm";
            this.Text = "Edit Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectionSettingsEditForm_FormClosing);
            this.Load += new System.EventHandler(this.GlobalSettingsEditForm_Load);
            this.ResumeLayout(false);
        }
    }
}
