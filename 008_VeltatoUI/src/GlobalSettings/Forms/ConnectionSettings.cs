/*
 * Edits the Server, Database, User and Password values of whichever ID is selected in the embedded
 * ConnectionSettingsID control. On load it subscribes once to that control's events and takes the
 * child's Settings dictionary as its own Settings, so both refer to one object. It then merges IDs
 * read from the edit settings XML into that dictionary, fills the text boxes for the current ID
 * and copies them into CurrentSettings. After that, each text change updates one field of
 * CurrentSettings, and ID changes, additions and deletions in the child re-run the clear, load and
 * copy steps. Adding, Added and DropDown notifications are re-raised with this control as sender,
 * for the hosting form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Veltato.UI.GlobalSettings.Objects;
using Veltato.UI.Tools;

namespace Veltato.UI.GlobalSettings.Forms
{
    public class ConnectionSettings : UserControl
    {
        private Label labelServer;
        private Label labelDatabase;
        private Label labelUser;
        private Label labelPassword;
        private TextBox TextBoxServer;
        private TextBox TextBoxDatabase;
        private TextBox TextBoxUser;
        private TextBox TextBoxPassword;

        private ConnectionSettingsID connectionSettingsID;

        /// <summary>
        /// Keyed by ID, then by field name. After Load this is the same dictionary object as
        /// connectionSettingsID.Settings, so entries the host form adds or updates here are seen by
        /// the child and by LoadTextBoxes.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Settings = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// The snapshot the host form validates and saves. CompanyID is set only by
        /// SetCurrentSettings, while the four fields also follow every TextChanged.
        /// </summary>
        public GlobalSettingsObject CurrentSettings = new GlobalSettingsObject();

        /// <summary>
        /// Guards the subscriptions in Load so that a second Load does not attach each handler
        /// again, which would make every child event run its handler twice.
        /// </summary>
        private bool alreadySubscribed = false;

        private System.ComponentModel.IContainer components = null;

        public ConnectionSettings()
        {
            InitializeComponent();
        }

        private void ConnectionSettings_Load(object sender, EventArgs e)
        {
            this.Settings.Clear();
            this.CurrentSettings = new GlobalSettingsObject();
            this.TextBoxPassword.PasswordChar = '*';

            if (!alreadySubscribed)
            {
                this.connectionSettingsID.SettingsDeletedEvent += new System.EventHandler(connectionSettingsID_SettingsDeleted);
                this.connectionSettingsID.SettingsIDChangedEvent += new System.EventHandler(connectionSettingsID_SettingsIDChangedEvent);
                this.connectionSettingsID.SettingsIDDropDownEvent += new System.EventHandler(connectionSettingsID_SettingsIDDropDownEvent);
                this.connectionSettingsID.SettingsIDAddingEvent += new System.EventHandler(connectionSettingsID_SettingsIDAddingEvent);
                this.connectionSettingsID.SettingsIDAddedEvent += new System.EventHandler(connectionSettingsID_SettingsIDAddedEvent);
                alreadySubscribed = true;
            }

            this.Settings = connectionSettingsID.Settings;
            
            // Order matters here. The XML must be merged before LoadTextBoxes reads the child's
            // dictionary, and SetCurrentSettings must run last so that it copies the values the
            // boxes now show, together with the current ID.
            LoadSettingsFromXml();
            LoadTextBoxes();
            SetCurrentSettings();
        }

        /// <summary>
        /// While a new ID is being typed, the boxes are emptied and locked. Clearing fires
        /// TextChanged for any box that held text, so the CurrentSettings fields go empty while
        /// CompanyID still names the previous ID until the Added event re-runs SetCurrentSettings.
        /// </summary>
        private void connectionSettingsID_SettingsIDAddingEvent(object sender, System.EventArgs e)
        {
            ClearTextBoxes();
            ToggleTextBoxEnabled(false);
            OnSettingsIDAdding(e);
        }

        /// <summary>
        /// Unlocks the boxes and loads the entry for the new CurrentID. When the child's dictionary
        /// has no entry for that ID, the boxes stay empty and CurrentSettings carries the new ID
        /// with blank fields.
        /// </summary>
        private void connectionSettingsID_SettingsIDAddedEvent(object sender, System.EventArgs e)
        {
            ToggleTextBoxEnabled(true);
            ClearTextBoxes();
            LoadTextBoxes();
            SetCurrentSettings();

            OnSettingsIDAdded(e);
        }

        /// <summary>
        /// Re-reads the child's Settings reference before reloading, so that Settings points at
        /// whatever dictionary the child holds after the deletion.
        /// </summary>
        private void connectionSettingsID_SettingsDeleted(object sender, System.EventArgs e)
        {
            ClearTextBoxes();
            this.Settings = connectionSettingsID.Settings;
            LoadTextBoxes();
            SetCurrentSettings();
        }

        /// <summary>
        /// Clearing first matters because LoadTextBoxes only writes the fields the new ID has.
        /// Without it, an ID with no "User" entry would keep showing the previous ID's user.
        /// </summary>
        private void connectionSettingsID_SettingsIDChangedEvent(object sender, System.EventArgs e)
        {
            ClearTextBoxes();
            LoadTextBoxes();
            SetCurrentSettings();
        }

        private void connectionSettingsID_SettingsIDDropDownEvent(object sender, System.EventArgs e)
        {
            OnSettingsIDDropDown(e);
        }

        public event System.EventHandler SettingsIDDropDownEvent;
        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscription between
        /// the check and the call cannot leave a null to invoke. The two raisers below follow the
        /// same pattern.
        /// </summary>
        protected virtual void OnSettingsIDDropDown(System.EventArgs e)
        {
            EventHandler temp = SettingsIDDropDownEvent;
            if (temp != null)
                temp(this, e);
        }

        public event System.EventHandler SettingsIDAddingEvent;
        protected virtual void OnSettingsIDAdding(System.EventArgs e)
        {
            EventHandler temp = SettingsIDAddingEvent;
            if (temp != null)
                temp(this, e);
        }

        public event System.EventHandler SettingsIDAddedEvent;
        protected virtual void OnSettingsIDAdded(System.EventArgs e)
        {
            EventHandler temp = SettingsIDAddedEvent;
            if (temp != null)
                temp(this, e);
        }

        /// <summary>
        /// Reads from the child's dictionary for its CurrentID. An unknown ID leaves every box
        /// untouched, and a missing field key leaves only that box untouched, which is why callers
        /// clear the boxes first.
        /// </summary>
        private void LoadTextBoxes()
        {
            string currentCompany = connectionSettingsID.CurrentID;
            if (connectionSettingsID.Settings.ContainsKey(currentCompany))
            {
                Dictionary<string, string> dictSettings = connectionSettingsID.Settings[currentCompany];
                if (dictSettings.ContainsKey("Server"))
                    TextBoxServer.Text = dictSettings["Server"];
                if (dictSettings.ContainsKey("Database"))
                    TextBoxDatabase.Text = dictSettings["Database"];
                if (dictSettings.ContainsKey("User"))
                    TextBoxUser.Text = dictSettings["User"];
                if (dictSettings.ContainsKey("Password"))
                    TextBoxPassword.Text = dictSettings["Password"];
            }
        }

        private void ClearTextBoxes()
        {
            TextBoxServer.Text = string.Empty;
            TextBoxDatabase.Text = string.Empty;
            TextBoxUser.Text = string.Empty;
            TextBoxPassword.Text = string.Empty;
        }

        /// <summary>
        /// Does nothing when the local settings path is empty or its file is missing. Otherwise
        /// every ID element, at any depth of the edit settings document, becomes a field dictionary
        /// holding only the child elements present, with the password decrypted. For example,
        /// &lt;ID name="A"&gt;&lt;Server&gt;s1&lt;/Server&gt;&lt;/ID&gt; yields A → {Server: s1}
        /// and replaces any earlier entry for A wholesale. IDs already in the dictionary but absent
        /// from the file are kept, and when an ID appears twice the later element wins.
        /// </summary>
        private void LoadSettingsFromXml()
        {
            if (GlobalSettingsManager.LocalFileLocation == string.Empty || !File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                return;
            }


            Encryptor encrypt = new Encryptor();
            XmlDocument xmlDocEdit = GlobalSettingsHelper.GetEditSettingsXmlDocument();
            XmlNodeList nodelist = xmlDocEdit.SelectNodes("//ID");

            for (int i = 0; i < nodelist.Count; i++)
            {
                string companyID = nodelist[i].Attributes["name"].Value;
                Dictionary<string, string> newSettings = new Dictionary<string, string>();

                XmlNode serverNode = nodelist[i].SelectSingleNode("Server");
                if (serverNode != null)
                    newSettings.Add("Server", serverNode.InnerText);

                XmlNode databaseNode = nodelist[i].SelectSingleNode("Database");
                if (databaseNode != null)
                    newSettings.Add("Database", databaseNode.InnerText);

                XmlNode userNode = nodelist[i].SelectSingleNode("User");
                if (userNode != null)
                    newSettings.Add("User", userNode.InnerText);

                XmlNode passwordNode = nodelist[i].SelectSingleNode("Password");
                if (passwordNode != null)
                    newSettings.Add("Password", encrypt.Decrypt(passwordNode.InnerText));

                if (connectionSettingsID.Settings.ContainsKey(companyID))
                {
                    connectionSettingsID.Settings[companyID] = newSettings;
                }
                else
                {
                    connectionSettingsID.Settings.Add(companyID, newSettings);
                }

            }
        }

        /// <summary>
        /// Copies the current ID and all four box values at once. It is needed after each reload
        /// because the TextChanged handlers never touch CompanyID.
        /// </summary>
        private void SetCurrentSettings()
        {
            CurrentSettings.CompanyID = connectionSettingsID.CurrentID;
            CurrentSettings.SetField("Server", TextBoxServer.Text);
            CurrentSettings.SetField("Database", TextBoxDatabase.Text);
            CurrentSettings.SetField("User", TextBoxUser.Text);
            CurrentSettings.SetField("Password", TextBoxPassword.Text);
        }

        private void ToggleTextBoxEnabled(bool toggle)
        {
            TextBoxServer.Enabled = toggle;
            TextBoxDatabase.Enabled = toggle;
            TextBoxUser.Enabled = toggle;
            TextBoxPassword.Enabled = toggle;
        }

        /// <summary>
        /// Runs on every keystroke and also when the boxes are filled or cleared in code, which
        /// keeps CurrentSettings equal to what is displayed.
        /// </summary>
        private void TextBoxServer_TextChanged(object sender, EventArgs e)
        {
            CurrentSettings.SetField("Server", TextBoxServer.Text);
        }

        private void TextBoxDatabase_TextChanged(object sender, EventArgs e)
        {
            CurrentSettings.SetField("Database", TextBoxDatabase.Text);
        }


        private void TextBoxUser_TextChanged(object sender, EventArgs e)
        {
            CurrentSettings.SetField("User", TextBoxUser.Text);
        }

        private void TextBoxPassword_TextChanged(object sender, EventArgs e)
        {
            CurrentSettings.SetField("Password", TextBoxPassword.Text);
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
        /// Designer layout: the ID selector sits at the top, each box accepts at most 100
        /// characters, and TextChanged and Load are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelServer = new System.Windows.Forms.Label();
            this.labelDatabase = new System.Windows.Forms.Label();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.TextBoxServer = new System.Windows.Forms.TextBox();
            this.TextBoxDatabase = new System.Windows.Forms.TextBox();
            this.TextBoxUser = new System.Windows.Forms.TextBox();
            this.TextBoxPassword = new System.Windows.Forms.TextBox();
            this.connectionSettingsID = new ConnectionSettingsID();
            this.SuspendLayout();
            // 
            // labelServer
            // 
            this.labelServer.AutoSize = true;
            this.labelServer.Location = new System.Drawing.Point(3, 33);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(38, 13);
            this.labelServer.TabIndex = 1;
            this.labelServer.Text = "Server";
            // 
            // labelDatabase
            // 
            this.labelDatabase.AutoSize = true;
            this.labelDatabase.Location = new System.Drawing.Point(3, 59);
            this.labelDatabase.Name = "labelDatabase";
            this.labelDatabase.Size = new System.Drawing.Size(53, 13);
            this.labelDatabase.TabIndex = 2;
            this.labelDatabase.Text = "Database";
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(3, 85);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(29, 13);
            this.labelUser.TabIndex = 3;
            this.labelUser.Text = "User";
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(3, 111);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(53, 13);
            this.labelPassword.TabIndex = 4;
            this.labelPassword.Text = "Password";
            // 
            // TextBoxServer
            // 
            this.TextBoxServer.Location = new System.Drawing.Point(62, 30);
            this.TextBoxServer.MaxLength = 100;
            this.TextBoxServer.Name = "TextBoxServer";
            this.TextBoxServer.Size = new System.Drawing.Size(121, 20);
            this.TextBoxServer.TabIndex = 12;
            this.TextBoxServer.TextChanged += new System.EventHandler(this.TextBoxServer_TextChanged);
            // 
            // TextBoxDatabase
            // 
            this.TextBoxDatabase.Location = new System.Drawing.Point(62, 56);
            this.TextBoxDatabase.MaxLength = 100;
            this.TextBoxDatabase.Name = "TextBoxDatabase";
            this.TextBoxDatabase.Size = new System.Drawing.Size(121, 20);
            this.TextBoxDatabase.TabIndex = 13;
            this.TextBoxDatabase.TextChanged += new System.EventHandler(this.TextBoxDatabase_TextChanged);
            // 
            // TextBoxUser
            // 
            this.TextBoxUser.Location = new System.Drawing.Point(62, 82);
            this.TextBoxUser.MaxLength = 100;
            this.TextBoxUser.Name = "TextBoxUser";
            this.TextBoxUser.Size = new System.Drawing.Size(121, 20);
            this.TextBoxUser.TabIndex = 14;
            this.TextBoxUser.TextChanged += new System.EventHandler(this.TextBoxUser_TextChanged);
            // 
            // TextBoxPassword
            // 
            this.TextBoxPassword.Location = new System.Drawing.Point(62, 108);
            this.TextBoxPassword.MaxLength = 100;
            this.TextBoxPassword.Name = "TextBoxPassword";
            this.TextBoxPassword.Size = new System.Drawing.Size(121, 20);
            this.TextBoxPassword.TabIndex = 15;
            this.TextBoxPassword.TextChanged += new System.EventHandler(this.TextBoxPassword_TextChanged);
            // 
            // connectionSettingsID
            // 
            this.connectionSettingsID.Location = new System.Drawing.Point(-2, 1);
            this.connectionSettingsID.Name = "connectionSettingsID";
            this.connectionSettingsID.Size = new System.Drawing.Size(303, 27);
            this.connectionSettingsID.TabIndex = 11;
            // 
            // ConnectionSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.connectionSettingsID);
            this.Controls.Add(this.TextBoxPassword);
            this.Controls.Add(this.TextBoxUser);
            this.Controls.Add(this.TextBoxDatabase);
            this.Controls.Add(this.TextBoxServer);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.labelDatabase);
            this.Controls.Add(this.labelServer);
            this.Name = "ConnectionSettings";
            this.Size = new System.Drawing.Size(300, 133);
            this.Load += new System.EventHandler(this.ConnectionSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
