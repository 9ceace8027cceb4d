/*
 * A WinForms control that edits a SQL Server connection profile on two tabs, Profile and Database.
 * The constructor builds the controls and, when given existing settings, stores them through the
 * Settings setter and fills the text boxes from them. Reading Settings builds a fresh
 * MSSQLSettings from the current trimmed text, passes every value through Encryptor.Encrypt, and
 * keeps the result in the settings field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.MSSQL;

namespace Altezo_Connect_V2.Controls {
    public class MSSQLConnectionControl : ConnectionControl {
        private MSSQLSettings settings;
        private IContainer components;
        private TabControl tabControl1;
        private TabPage profileTabPage;
        private Button flushButton;
        private TextBox websiteTextBox;
        private Label label12;
        private TextBox connectionNameTextBox;
        private Label label13;
        private TabPage databaseTabPage;
        private TextBox passwordTextBox;
        private Label label6;
        private TextBox usernameTextBox;
        private Label label7;
        private TextBox databaseNameTextBox;
        private Label label8;
        private TextBox serverTextBox;
        private Label label9;

        public MSSQLConnectionControl(WebConnectSettings settings) {
            InitializeComponent();
            // With null settings the boxes start blank and the connection name stays editable.
            if (settings != null) {
                // The setter casts to MSSQLSettings, so any other WebConnectSettings subtype
                // throws InvalidCastException here.
                Settings = settings;
                // Locks the connection name for an existing profile, since it supplies the Source
                // that is passed to GetValues below.
                this.connectionNameTextBox.Enabled = false;
                this.connectionNameTextBox.Text = Helpers.GetValue(this.settings.Source);
                this.websiteTextBox.Text = Helpers.GetValue(this.settings.AcceptedUrl);
                ConnectDatabaseSettings connection = this.settings.ConnectDatabaseSettings.GetValues(this.settings.Source);
                this.serverTextBox.Text = connection.ServerName;
                this.databaseNameTextBox.Text = connection.DatabaseName;
                this.usernameTextBox.Text = connection.DatabaseUsername;
                this.passwordTextBox.Text = connection.DatabasePassword;
            }
        }

        public override WebConnectSettings Settings {
            get {
                // Source goes on both the outer and the nested database settings, and AcceptedIP
                // is resolved from the same website text as AcceptedUrl.
                settings = new MSSQLSettings {
                    AcceptedUrl = Encryptor.Encrypt(websiteTextBox.Text.Trim()),
                    AcceptedIP = Encryptor.Encrypt(Helpers.GetIPAddress(websiteTextBox.Text.Trim())),
                    Source = Encryptor.Encrypt(connectionNameTextBox.Text.Trim()),
                    ConnectDatabaseSettings = new ConnectDatabaseSettings() {
                        Source = Encryptor.Encrypt(connectionNameTextBox.Text.Trim()),
                        ServerName = Encryptor.Encrypt(serverTextBox.Text.Trim()),
                        DatabaseName = Encryptor.Encrypt(databaseNameTextBox.Text.Trim()),
                        DatabaseUsername = Encryptor.Encrypt(usernameTextBox.Text.Trim()),
                        DatabasePassword = Encryptor.Encrypt(passwordTextBox.Text.Trim())
                    }
                };
                return settings;
            }
            set {
                settings = (MSSQLSettings)value;
            }
        }

        private void flushButton_Click(object sender, EventArgs e) {
            string IPAddress = Helpers.GetIPAddress(this.websiteTextBox.Text.Trim());
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended before children are added and resumed at the end, so positions are
        /// computed once instead of after every change.
        /// </summary>
        private void InitializeComponent() {
            this.tabControl1 = new TabControl();
            this.profileTabPage = new TabPage();
            this.flushButton = new Button();
            this.websiteTextBox = new TextBox();
            this.label12 = new Label();
            this.connectionNameTextBox = new TextBox();
            this.label13 = new Label();
            this.databaseTabPage = new TabPage();
            this.passwordTextBox = new TextBox();
            this.label6 = new Label();
            this.usernameTextBox = new TextBox();
            this.label7 = new Label();
            this.databaseNameTextBox = new TextBox();
            this.label8 = new Label();
            this.serverTextBox = new TextBox();
            this.label9 = new Label();
            this.tabControl1.SuspendLayout();
            this.profileTabPage.SuspendLayout();
            this.databaseTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.profileTabPage);
            this.tabControl1.Controls.Add(this.databaseTabPage);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(495, 271);
            this.tabControl1.TabIndex = 1;
            // 
            // profileTabPage
            // 
            this.profileTabPage.Controls.Add(this.flushButton);
            this.profileTabPage.Controls.Add(this.websiteTextBox);
            this.profileTabPage.Controls.Add(this.label12);
            this.profileTabPage.Controls.Add(this.connectionNameTextBox);
            this.profileTabPage.Controls.Add(this.label13);
            this.profileTabPage.Location = new Point(4, 23);
            this.profileTabPage.Name = "profileTabPage";
            this.profileTabPage.Padding = new Padding(3);
            this.profileTabPage.Size = new Size(487, 244);
            this.profileTabPage.TabIndex = 0;
            this.profileTabPage.Text = "Profile";
            this.profileTabPage.UseVisualStyleBackColor = true;
            // 
            // flushButton
            // 
            this.flushButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.flushButton.Location = new Point(404, 38);
            this.flushButton.Name = "flushButton";
            this.flushButton.Size = new Size(75, 23);
            this.flushButton.TabIndex = 23;
            this.flushButton.Text = "Flush";
            this.flushButton.UseVisualStyleBackColor = true;
            this.flushButton.Click += new EventHandler(this.flushButton_Click);
            // 
            // websiteTextBox
            // 
            this.websiteTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.websiteTextBox.Location = new Point(129, 39);
            this.websiteTextBox.Name = "websiteTextBox";
            this.websiteTextBox.Size = new Size(269, 22);
            this.websiteTextBox.TabIndex = 22;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(4, 42);
            this.label12.Name = "label12";
            this.label12.Size = new Size(56, 14);
            this.label12.TabIndex = 21;
            this.label12.Text = "Website:";
            // 
            // connectionNameTextBox
            // 
            this.connectionNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.connectionNameTextBox.Location = new Point(129, 11);
            this.connectionNameTextBox.Name = "connectionNameTextBox";
            this.connectionNameTextBox.Size = new Size(350, 22);
            this.connectionNameTextBox.TabIndex = 15;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(4, 14);
            this.label13.Name = "label13";
            this.label13.Size = new Size(108, 14);
            this.label13.TabIndex = 14;
            this.label13.Text = "Connection Name:";
            // 
            // databaseTabPage
            // 
            this.databaseTabPage.Controls.Add(this.passwordTextBox);
            this.databaseTabPage.Controls.Add(this.label6);
            this.databaseTabPage.Controls.Add(this.usernameTextBox);
            this.databaseTabPage.Controls.Add(this.label7);
            this.databaseTabPage.Controls.Add(this.databaseNameTextBox);
            this.databaseTabPage.Controls.Add(this.label8);
            this.databaseTabPage.Controls.Add(this.serverTextBox);
            this.databaseTabPage.Controls.Add(this.label9);
            this.databaseTabPage.Location = new Point(4, 23);
            this.databaseTabPage.Name = "databaseTabPage";
            this.databaseTabPage.Padding = new Padding(3);
            this.databaseTabPage.Size = new Size(487, 244);
            this.databaseTabPage.TabIndex = 2;
            this.databaseTabPage.Text = "Database";
            this.databaseTabPage.UseVisualStyleBackColor = true;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.passwordTextBox.Location = new Point(132, 94);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new Size(349, 22);
            this.passwordTextBox.TabIndex = 23;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(7, 97);
            this.label6.Name = "label6";
            this.label6.Size = new Size(62, 14);
            this.label6.TabIndex = 22;
            this.label6.Text = "Password:";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.usernameTextBox.Location = new Point(132, 66);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new Size(349, 22);
            this.usernameTextBox.TabIndex = 21;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(7, 69);
            this.label7.Name = "label7";
            this.label7.Size = new Size(65, 14);
            this.label7.TabIndex = 20;
            this.label7.Text = "Username:";
            // 
            // databaseNameTextBox
            // 
            this.databaseNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.databaseNameTextBox.Location = new Point(132, 38);
            this.databaseNameTextBox.Name = "databaseNameTextBox";
            this.databaseNameTextBox.Size = new Size(349, 22);
            this.databaseNameTextBox.TabIndex = 19;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(7, 41);
            this.label8.Name = "label8";
            this.label8.Size = new Size(61, 14);
            this.label8.TabIndex = 18;
            this.label8.Text = "Database:";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.serverTextBox.Location = new Point(132, 10);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new Size(349, 22);
            this.serverTextBox.TabIndex = 17;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(7, 13);
            this.label9.Name = "label9";
            this.label9.Size = new Size(46, 14);
            this.label9.TabIndex = 16;
            this.label9.Text = "Server:";
            // 
            // MSSQLConnectionControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MSSQLConnectionControl";
            this.Size = new Size(495, 271);
            this.tabControl1.ResumeLayout(false);
            this.profileTabPage.ResumeLayout(false);
            this.profileTabPage.PerformLayout();
            this.databaseTabPage.ResumeLayout(false);
            this.databaseTabPage.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
