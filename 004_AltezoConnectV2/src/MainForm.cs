/*
 * Builds the connection list and the server settings from WebConnectSettings.OptionsLocation. New
 * and Edit open ConnectionForm modally and reload the list only on OK. Portal Users first makes
 * sure the login tables exist, then hosts an N49LoginUserControl in a plain dialog. The server box
 * saves key and port in one call, and logging and log retention in two more.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Altezo_Connect_V2.Controls;
using LorraTo.Authentication;
using LorraTo.Security;
using LorraTo.Settings;

namespace Altezo_Connect_V2
{
    /// <summary>
    /// The connections of PortalSetup.xml with New, Edit, Delete and their portal users, and the
    /// server settings that the service reads from the same file.
    /// </summary>
    public class MainForm : Form
    {
        private ListBox connectionsListBox;
        private Button newButton;
        private Button editButton;
        private Button deleteButton;
        private Button portalUsersButton;
        private GroupBox serverGroupBox;
        private Label keyLabel;
        private TextBox keyTextBox;
        private Label portLabel;
        private NumericUpDown portNumericUpDown;
        private CheckBox loggingCheckBox;
        private Label daysToKeepLogLabel;
        private NumericUpDown daysToKeepLogNumericUpDown;
        private Button saveServerButton;

        public MainForm()
        {
            InitializeComponent();
            // Every reader loads the file and needs its ROOT element.
            if (!File.Exists(WebConnectSettings.OptionsLocation))
                File.WriteAllText(WebConnectSettings.OptionsLocation, "<ROOT></ROOT>");
            // LoadConnections also sets the button states, so Edit, Delete and Portal Users start
            // disabled while nothing is selected.
            LoadConnections();
            LoadServerSettings();
        }

        /// <summary>
        /// Null while nothing is selected. The list items are the settings objects themselves, so
        /// their ToString is what the list, the delete prompt and the users dialog title show.
        /// </summary>
        private WebConnectSettings SelectedSettings
        {
            get { return (WebConnectSettings)connectionsListBox.SelectedItem; }
        }

        private void LoadConnections()
        {
            connectionsListBox.Items.Clear();
            connectionsListBox.Items.AddRange(WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation).ToArray());
            // The handler is called directly so the buttons match the refilled list, which has no
            // selection after Clear.
            connectionsListBox_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// KEY is stored encrypted twice and PORT once; GetConnectPort and GetDaysToKeepLog give
        /// their defaults while the file has none.
        /// </summary>
        private void LoadServerSettings()
        {
            var key = WebConnectSettings.GetEncryptionKey();
            // The two Decrypt calls undo the two Encrypt calls in saveServerButton_Click; a
            // missing key skips decryption and shows an empty box.
            keyTextBox.Text = string.IsNullOrEmpty(key) ? string.Empty : Encryptor.Decrypt(Encryptor.Decrypt(key));
            // NumericUpDown.Value throws ArgumentOutOfRangeException for a stored port outside 1
            // to 65535, or a day count outside 0 to 3650.
            portNumericUpDown.Value = WebConnectSettings.GetConnectPort();
            loggingCheckBox.Checked = WebConnectSettings.IsLogging();
            daysToKeepLogNumericUpDown.Value = WebConnectSettings.GetDaysToKeepLog();
        }

        private void connectionsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            editButton.Enabled = deleteButton.Enabled = SelectedSettings != null;
            // Portal users live in the connection's database; ODBC connections have none.
            portalUsersButton.Enabled = SelectedSettings?.DatabaseSettings != null;
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            using (var form = new ConnectionForm())
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    LoadConnections();
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // Edit is disabled while nothing is selected, so the dialog always opens on an
            // existing connection here.
            using (var form = new ConnectionForm(SelectedSettings))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    LoadConnections();
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show($"Are you sure you want to delete [{SelectedSettings}]?", "Delete confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SelectedSettings.Delete();
                LoadConnections();
            }
        }

        private void portalUsersButton_Click(object sender, EventArgs e)
        {
            // Initialize makes the login tables with their Default instruction; once they exist,
            // nothing changes.
            try { new N49Login(SelectedSettings.DatabaseSettings).Initialize(); }
            catch (SqlException) { }

            // A SqlException from Initialize is swallowed, so this dialog still opens when the
            // tables could not be made.
            using (var form = new Form { Text = $"Portal Users - {SelectedSettings}", ClientSize = new Size(577, 292), StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(new N49LoginUserControl(SelectedSettings.ToString()) { Dock = DockStyle.Fill });
                form.ShowDialog(this);
            }
        }

        private void saveServerButton_Click(object sender, EventArgs e)
        {
            // The port goes through its decimal text, so a value of 8221 is stored as the
            // encryption of "8221".
            WebConnectSettings.SaveEncryptionKey(Encryptor.Encrypt(Encryptor.Encrypt(keyTextBox.Text)), Encryptor.Encrypt(portNumericUpDown.Value.ToString()), WebConnectSettings.OptionsLocation);
            WebConnectSettings.SetLogging(loggingCheckBox.Checked);
            WebConnectSettings.SetDaysToKeepLog((int)daysToKeepLogNumericUpDown.Value);
            MessageBox.Show("Server settings saved.");
        }

        /// <summary>
        /// Every button shares the column at x 330 and a 110 by 28 size, anchored top right so it
        /// follows the form's right edge; only the top changes, in steps of 34.
        /// </summary>
        private static Button NewButton(string name, string text, int top, EventHandler click)
        {
            var button = new Button { Name = name, Text = text, Location = new Point(330, top), Size = new Size(110, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            this.connectionsListBox = new ListBox();
            this.newButton = NewButton("newButton", "&New", 12, this.newButton_Click);
            this.editButton = NewButton("editButton", "&Edit", 46, this.editButton_Click);
            this.deleteButton = NewButton("deleteButton", "&Delete", 80, this.deleteButton_Click);
            this.portalUsersButton = NewButton("portalUsersButton", "&Portal Users", 114, this.portalUsersButton_Click);
            this.serverGroupBox = new GroupBox();
            this.keyLabel = new Label();
            this.keyTextBox = new TextBox();
            this.portLabel = new Label();
            this.portNumericUpDown = new NumericUpDown();
            this.loggingCheckBox = new CheckBox();
            this.daysToKeepLogLabel = new Label();
            this.daysToKeepLogNumericUpDown = new NumericUpDown();
            this.saveServerButton = new Button();
            this.serverGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectionsListBox
            // 
            this.connectionsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.connectionsListBox.Location = new Point(12, 12);
            this.connectionsListBox.Name = "connectionsListBox";
            this.connectionsListBox.Size = new Size(306, 200);
            this.connectionsListBox.SelectedIndexChanged += new EventHandler(this.connectionsListBox_SelectedIndexChanged);
            // 
            // serverGroupBox
            // 
            this.serverGroupBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.serverGroupBox.Controls.AddRange(new Control[] { this.keyLabel, this.keyTextBox, this.portLabel, this.portNumericUpDown, this.loggingCheckBox, this.daysToKeepLogLabel, this.daysToKeepLogNumericUpDown, this.saveServerButton });
            this.serverGroupBox.Location = new Point(12, 222);
            this.serverGroupBox.Name = "serverGroupBox";
            this.serverGroupBox.Size = new Size(428, 112);
            this.serverGroupBox.Text = "Server";
            this.keyLabel.Location = new Point(8, 25);
            this.keyLabel.Size = new Size(40, 20);
            this.keyLabel.Text = "&Key:";
            // The service encrypts with DES, whose key is 8 characters.
            this.keyTextBox.Location = new Point(52, 22);
            this.keyTextBox.MaxLength = 8;
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new Size(120, 22);
            this.portLabel.Location = new Point(190, 25);
            this.portLabel.Size = new Size(40, 20);
            this.portLabel.Text = "P&ort:";
            this.portNumericUpDown.Location = new Point(234, 22);
            this.portNumericUpDown.Maximum = 65535;
            this.portNumericUpDown.Minimum = 1;
            this.portNumericUpDown.Name = "portNumericUpDown";
            this.portNumericUpDown.Size = new Size(80, 22);
            this.portNumericUpDown.Value = 8221;
            this.loggingCheckBox.Location = new Point(8, 52);
            this.loggingCheckBox.Name = "loggingCheckBox";
            this.loggingCheckBox.Size = new Size(80, 22);
            this.loggingCheckBox.Text = "&Logging";
            this.daysToKeepLogLabel.Location = new Point(100, 55);
            this.daysToKeepLogLabel.Size = new Size(130, 20);
            this.daysToKeepLogLabel.Text = "Days to keep logs:";
            this.daysToKeepLogNumericUpDown.Location = new Point(234, 52);
            this.daysToKeepLogNumericUpDown.Maximum = 3650;
            this.daysToKeepLogNumericUpDown.Name = "daysToKeepLogNumericUpDown";
            this.daysToKeepLogNumericUpDown.Size = new Size(80, 22);
            this.saveServerButton.Location = new Point(8, 80);
            this.saveServerButton.Name = "saveServerButton";
            this.saveServerButton.Size = new Size(110, 26);
            this.saveServerButton.Text = "&Save";
            this.saveServerButton.Click += new EventHandler(this.saveServerButton_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new Size(452, 346);
            this.Controls.AddRange(new Control[] { this.connectionsListBox, this.newButton, this.editButton, this.deleteButton, this.portalUsersButton, this.serverGroupBox });
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new Size(468, 385);
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Altezo Connect";
            this.serverGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
