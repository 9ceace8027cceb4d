/*
 * Builds a Windows Forms editor for one Sage connection profile. The editor spreads over Profile,
 * Sage, Database, Customization, Payments and Orders tabs, plus a Customer Portal page that is
 * created but taken off the tab strip. The constructor either loads an existing
 * AccpacServerOptions into the controls or fills defaults for a new profile. The Settings getter
 * reads every control back into a fresh AccpacServerOptions, passing text values through
 * Encryptor.Encrypt. The private settings field is shared state: the edit-view handlers add views
 * to it, and each read of Settings replaces it. InitializeComponent must run before anything
 * touches a control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using Altezo_Connect_V2.Controls;
using Veltato.UI;

namespace Altezo_Connect_V2
{
    public class SageConnectionControl : ConnectionControl
    {
        /// <summary>
        /// Connection name of the profile being edited, set once in the constructor; it stays null
        /// for a new profile and is handed to CustomerPortalControl either way.
        /// </summary>
        string originalKey;
        /// <summary>
        /// Holds the Customer Portal page after the constructor removes it from tabControl1, so the
        /// page and its portal control stay referenced while not shown.
        /// </summary>
        TabPage customerPortalTabPageHidden;

        /// <summary>
        /// Dispose checks this for null; InitializeComponent does not assign it.
        /// </summary>
        private IContainer components;
        private TabControl tabControl1;
        private TabPage sageTabPage;
        private TabPage webstoreTabPage;
        private TabPage databaseTabPage;
        private TabPage customizationTabPage;
        private Label label1;
        private TextBox sageUserIDTextBox;
        private TextBox sagePasswordTextBox;
        private Label label2;
        private TextBox companyIDTextBox;
        private Label label3;
        private TextBox companyNameTextBox;
        private Label label4;
        private TextBox versionTextBox;
        private Label label5;
        private TextBox passwordTextBox;
        private Label label6;
        private TextBox usernameTextBox;
        private Label label7;
        private TextBox databaseNameTextBox;
        private Label label8;
        private TextBox serverTextBox;
        private Label label9;
        private TextBox websiteTextBox;
        private Label label12;
        private TextBox connectionNameTextBox;
        private Label label13;
        private GroupBox allowEditingGroupBox;
        private DataGridView editingFieldsGridView;
        private CheckBox allowFieldEditingCheckBox;
        private ComboBox editViewComboBox;
        private Label label14;
        private TextBox editViewTextBox;
        private Button newEditViewButton;
        private Button deleteEditViewButton;
        private TabPage customerPortalTabPage;
        private PictureBox sageProfileInfo;
        private PictureBox sageInfo;
        private PictureBox sageDatabaseInfo;
        private PictureBox sageCustomizationInfo;
        private PictureBox sageCustomerPortalInfo;
        private Button flushButton;
        private GroupBox groupBox1;
        private Label label15;
        private TextBox spsProcessingCodeTextBox;
        private DataGridView banksDataGridView;
        private TextBox cardPaymentCodeTextBox;
        private Label label11;
        private TextBox achPaymentCodeTextBox;
        private Label label10;
        private CheckBox enablePaymentCheckBox;
        private TabPage paymentsTabPage;
        private InsertViewsControl insertViewsControl;
        private TabPage OrdersTabPage;
        private Label label16;
        private CheckBox OrderOnHoldCheckBox;
        private CheckBox CalculateTaxCheckBox;
        private ComboBox OrderSourceComboBox;
        private CheckBox InsertZeroValueMiscChargesCheckBox;
        private CheckBox OverwriteLineItemDescCheckBox;
        private CheckBox InsertWebOrderRefCheckBox;
        private CheckBox InsertWebOrderDescCheckBox;
        private DateTimePicker ResetConnectDateTimePicker;
        private CheckBox ResetConnectCheckBox;

        /// <summary>
        /// Reading builds a new AccpacServerOptions from the current control values, stores it in
        /// the settings field and returns it, so the field is replaced on every read and later
        /// edit-view handlers work on that new object. Writing only replaces the field and
        /// refreshes no control.
        /// </summary>
        public override WebConnectSettings Settings
        {
            get
            {
                // Each text value is trimmed before encryption, so "  ABC " and "ABC" are stored
                // alike. The connection name goes into both the profile Source and the database
                // Source. AcceptedIP is resolved from the website text at the moment of the read.
                // OrderSource is the int Value of the selected dictionary entry, so choosing
                // "Internet" stores 1.
                this.settings = new AccpacServerOptions
                {
                    Source = Encryptor.Encrypt(connectionNameTextBox.Text.Trim()),
                    AcceptedUrl = Encryptor.Encrypt(websiteTextBox.Text.Trim()),
                    AcceptedIP = Encryptor.Encrypt(Helpers.GetIPAddress(websiteTextBox.Text.Trim())),
                    Username = Encryptor.Encrypt(sageUserIDTextBox.Text.Trim()),
                    Password = Encryptor.Encrypt(sagePasswordTextBox.Text.Trim()),
                    OrgID = Encryptor.Encrypt(companyIDTextBox.Text.Trim()),
                    OrgName = Encryptor.Encrypt(companyNameTextBox.Text.Trim()),
                    AccpacVersion = Encryptor.Encrypt(versionTextBox.Text.Trim()),
                    ConnectDatabaseSettings = new ConnectDatabaseSettings
                    {
                        Source = Encryptor.Encrypt(connectionNameTextBox.Text.Trim()),
                        ServerName = Encryptor.Encrypt(serverTextBox.Text.Trim()),
                        DatabaseName = Encryptor.Encrypt(databaseNameTextBox.Text.Trim()),
                        DatabaseUsername = Encryptor.Encrypt(usernameTextBox.Text.Trim()),
                        DatabasePassword = Encryptor.Encrypt(passwordTextBox.Text.Trim())
                    },
                    PaymentsEnabled = enablePaymentCheckBox.Checked,
                    CardPaymentCode = Encryptor.Encrypt(cardPaymentCodeTextBox.Text.Trim()),
                    CheckPaymentCode = Encryptor.Encrypt(achPaymentCodeTextBox.Text.Trim()),
                    SPSProcessingCode = Encryptor.Encrypt(spsProcessingCodeTextBox.Text.Trim()),
                    AllowEditing = allowFieldEditingCheckBox.Checked,
                    AllowInserting = insertViewsControl.AllowInserting,
                    OrderSource = Convert.ToInt32(OrderSourceComboBox.SelectedValue),
                    CalculateTax = CalculateTaxCheckBox.Checked,
                    OrderOnHold = OrderOnHoldCheckBox.Checked,
                    InsertZeroValueMiscCharges = InsertZeroValueMiscChargesCheckBox.Checked,
                    InsertWebOrderDesc = InsertWebOrderDescCheckBox.Checked,
                    InsertWebOrderRef = InsertWebOrderRefCheckBox.Checked,
                    OverwriteLineItemDesc = OverwriteLineItemDescCheckBox.Checked,
                    ResetConnect = ResetConnectCheckBox.Checked,
                    ResetConnectTime = ResetConnectDateTimePicker.Value
                };

                // Views are copied from the combo box items, not from the old settings field, so
                // the combo box decides which views are saved; with editing off none are copied.
                if (settings.AllowEditing)
                {
                    foreach (var item in editViewComboBox.Items)
                        settings.UpdateableViews.Add((UpdateableView)item);
                }

                // Insertable views come from insertViewsControl and are copied only when that
                // control reports inserting as allowed.
                if (settings.AllowInserting)
                {
                    foreach (LorraTo.Settings.InsertableView updateableView in insertViewsControl.InsertableViews)
                        settings.InsertableViews.Add(updateableView);
                }

                // Bank rows are read only while payments are on. The first cell of a row is the
                // bank code and the second is the currency; an empty cell gives null through the
                // ?. operator.
                if (enablePaymentCheckBox.Checked)
                {
                    foreach (DataGridViewRow banksDataGridViewRow in banksDataGridView.Rows)
                    {
                        // The grid's trailing placeholder row for new entries holds no bank, so it
                        // is skipped.
                        if (!banksDataGridViewRow.IsNewRow)
                            settings.BanksInfo.AllBanks.Add(new Bank
                            {
                                BankCode = banksDataGridViewRow.Cells[0].Value?.ToString(),
                                Currency = banksDataGridViewRow.Cells[1].Value?.ToString()
                            });
                    }
                }

                return settings;
            }
            set
            {
                // The cast throws InvalidCastException for any WebConnectSettings that is not an
                // AccpacServerOptions; null passes through.
                settings = (AccpacServerOptions)value;
            }
        }

        /// <summary>
        /// Working copy of the profile. It starts as a fresh object for a new connection, is
        /// replaced by the constructor when editing and is replaced by every Settings read.
        /// </summary>
        AccpacServerOptions settings = new AccpacServerOptions();

        /// <summary>
        /// Database part of the profile, used only in the constructor to fill the Database tab.
        /// </summary>
        ConnectDatabaseSettings databaseSettings = new ConnectDatabaseSettings();

        /// <summary>
        /// A null argument means a new profile: field editing starts off, the version comes from
        /// the installed Sage and the reset time defaults to 3:00 today. A non-null argument must
        /// be an AccpacServerOptions, since it is cast directly.
        /// </summary>
        public SageConnectionControl(WebConnectSettings settings)
        {
            InitializeComponent();

            Helpers.LoadHelpDoc(this.Controls);
            // Wired here rather than in InitializeComponent, so the banks grid follows the
            // payments checkbox.
            enablePaymentCheckBox.CheckedChanged += EnablePaymentCheckBox_CheckedChanged;

            // Provisional value only; for an existing profile it is overwritten below by the
            // stored AllowEditing flag.
            editingFieldsGridView.Enabled = allowFieldEditingCheckBox.Checked = settings != null;

            // Maps display names to the numeric order source. The BindingSource lists the
            // dictionary's KeyValuePair entries, showing Key and returning Value as SelectedValue.
            // This binding must be in place before SelectedValue is set from the stored profile
            // below.
            Dictionary<string, int> orderSource = new Dictionary<string, int> {
                { "Entered", 0 },
                { "Internet", 1 },
                { "Electronic Commerce", 2 },
                { "ePOS", 3 }
            };
            OrderSourceComboBox.DataSource = new BindingSource(orderSource, null);
            OrderSourceComboBox.DisplayMember = "Key";
            OrderSourceComboBox.ValueMember = "Value";

            if (settings != null)
            {
                this.settings = (AccpacServerOptions)settings;
                // The connection name is locked when editing because it is the profile's Source,
                // used below as originalKey and for the database lookup.
                connectionNameTextBox.Enabled = false;

                #region Initializing controls values

                databaseSettings = this.settings.ConnectDatabaseSettings;
                originalKey = Helpers.GetValue(this.settings.Source);

                //Sage Connection Settings
                {
                    connectionNameTextBox.Text = Helpers.GetValue(this.settings.Source);

                    websiteTextBox.Text = Helpers.GetValue(this.settings.AcceptedUrl);

                    sageUserIDTextBox.Text = Helpers.GetValue(this.settings.Username);

                    sagePasswordTextBox.Text = Helpers.GetValue(this.settings.Password);

                    companyIDTextBox.Text = Helpers.GetValue(this.settings.OrgID);

                    companyNameTextBox.Text = Helpers.GetValue(this.settings.OrgName);

                    versionTextBox.Text = Helpers.GetValue(this.settings.AccpacVersion);

                    // The database fields come from the result of GetValues called with the stored
                    // Source, not from the embedded ConnectDatabaseSettings. They go into the text
                    // boxes without Helpers.GetValue.
                    databaseSettings = databaseSettings.GetValues(this.settings.Source);
                    serverTextBox.Text = databaseSettings.ServerName;
                    databaseNameTextBox.Text = databaseSettings.DatabaseName;
                    usernameTextBox.Text = databaseSettings.DatabaseUsername;
                    passwordTextBox.Text = databaseSettings.DatabasePassword;

                    editingFieldsGridView.Enabled = allowFieldEditingCheckBox.Checked = Convert.ToBoolean(this.settings.AllowEditing);
                    // Assigning Checked also raises CheckedChanged when the value changes, which
                    // sets the grid's Enabled again to the same value.
                    banksDataGridView.Enabled = enablePaymentCheckBox.Checked = Convert.ToBoolean(this.settings.PaymentsEnabled);
                    achPaymentCodeTextBox.Text = Helpers.GetValue(this.settings.CheckPaymentCode);
                    cardPaymentCodeTextBox.Text = Helpers.GetValue(this.settings.CardPaymentCode);
                    banksDataGridView.DataSource = new BindingList<Bank>(this.settings.BanksInfo.AllBanks);
                    spsProcessingCodeTextBox.Text = Helpers.GetValue(this.settings.SPSProcessingCode);

                    // This works only because the combo box was bound above; a stored 2 selects
                    // "Electronic Commerce".
                    OrderSourceComboBox.SelectedValue = this.settings.OrderSource;
                    CalculateTaxCheckBox.Checked = this.settings.CalculateTax;
                    OrderOnHoldCheckBox.Checked = this.settings.OrderOnHold;
                    InsertZeroValueMiscChargesCheckBox.Checked = this.settings.InsertZeroValueMiscCharges;
                    InsertWebOrderDescCheckBox.Checked = this.settings.InsertWebOrderDesc;
                    InsertWebOrderRefCheckBox.Checked = this.settings.InsertWebOrderRef;
                    OverwriteLineItemDescCheckBox.Checked = this.settings.OverwriteLineItemDesc;
                    ResetConnectCheckBox.Checked = this.settings.ResetConnect;
                    ResetConnectDateTimePicker.Value = this.settings.ResetConnectTime;
                    // Called directly because assigning Checked raises CheckedChanged only on a
                    // change. When ResetConnect is false, the checkbox stays at its unchecked
                    // start, so no event would update the picker.
                    ToggleResetConnectControls(this.settings.ResetConnect);

                    editViewComboBox.Items.AddRange(this.settings.UpdateableViews.ToArray());
                    // Selecting index 0 raises SelectedIndexChanged, which binds the field grid to
                    // the first view's Fields.
                    if (editViewComboBox.Items.Count > 0)
                        editViewComboBox.SelectedIndex = 0;

                    // Passes the constructor argument itself, not the cast field, to the insert
                    // views control.
                    insertViewsControl.SetSettings(settings);
                }

                #endregion
            }
            else
            {
                versionTextBox.Text = Helpers.GetInstalledSageVersion();
                // The picker shows only h:mm tt in up-down mode, so the user sets just the time;
                // the date part is today's.
                ResetConnectDateTimePicker.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 3, 0, 0);
            }

            // Built for both new and existing profiles; for a new one originalKey is still null
            // here.
            CustomerPortalControl customerPortalControl = new CustomerPortalControl(originalKey)
            {
                Name = "customerPortalControl",
                Dock = DockStyle.Fill
            };

            customerPortalTabPage.Controls.Add(customerPortalControl);
            customerPortalTabPageHidden = customerPortalTabPage;
            // The page is removed from the tab strip after the portal control is placed on it, so
            // it is not shown; customerPortalTabPageHidden keeps the reference.
            tabControl1.TabPages.Remove(customerPortalTabPage);

        }

        /// <summary>
        /// The stored PaymentsEnabled flag is taken from this checkbox only when Settings is read.
        /// </summary>
        private void EnablePaymentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            banksDataGridView.Enabled = enablePaymentCheckBox.Checked;
        }

        /// <summary>
        /// Runs on every selection change, including those caused by selecting the first item in
        /// the constructor and by removing an item. With no selection the grid is disabled, unbound
        /// and emptied. Otherwise it is bound to a BindingList over the selected view's Fields and
        /// enabled only if field editing is allowed.
        /// </summary>
        private void editViewComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (editViewComboBox.SelectedItem == null)
            {
                editingFieldsGridView.Enabled = false;
                editingFieldsGridView.DataSource = null;
                editingFieldsGridView.Rows.Clear();
            }
            else
            {
                editingFieldsGridView.Enabled = allowFieldEditingCheckBox.Checked;
                editingFieldsGridView.AllowUserToAddRows = true;

                BindingList<ViewField> viewFields = new BindingList<ViewField>(((UpdateableView)editViewComboBox.SelectedItem).Fields);
                editingFieldsGridView.DataSource = viewFields;
            }
        }

        /// <summary>
        /// The text box sits at the combo box's location, so this swaps one for the other; the
        /// typed name is taken when the text box loses focus, in editViewTextBox_Leave.
        /// </summary>
        private void newEditViewButton_Click(object sender, EventArgs e)
        {
            editViewComboBox.Visible = false;
            editViewTextBox.Visible = true;
        }

        /// <summary>
        /// Matches the combo box text against each stored view's ViewID read through
        /// Helpers.GetValue. After a Yes it removes only the combo box item; since the Settings
        /// getter rebuilds UpdateableViews from the combo box items, the view drops out on the next
        /// read.
        /// </summary>
        private void deleteEditViewButton_Click(object sender, EventArgs e)
        {
            string selectedViewID = editViewComboBox.SelectedItem?.ToString();
            if (!string.IsNullOrEmpty(selectedViewID))
            {
                if (MessageBox.Show($"Are you sure you want to remove [{selectedViewID}] view?", "Delete confirmation"
                    , MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    if (settings.UpdateableViews.Any(c => Helpers.GetValue(c.ViewID) == selectedViewID))
                        editViewComboBox.Items.RemoveAt(editViewComboBox.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// An empty name just restores the combo box. A name equal to an existing view's ToString
        /// shows a message and selects that view. A new name becomes an UpdateableView with an
        /// encrypted ViewID, added to both the settings field and the combo box and selected, which
        /// binds the field grid to it. In every non-empty case the text box is hidden and cleared.
        /// </summary>
        private void editViewTextBox_Leave(object sender, EventArgs e)
        {
            UpdateableView editableView = null;
            string viewID = editViewTextBox.Text;

            if (string.IsNullOrEmpty(viewID))
            {
                editViewComboBox.Visible = true;
                editViewTextBox.Visible = false;
                return;
            }

            foreach (UpdateableView uView in settings.UpdateableViews)
            {
                if (viewID.Equals(uView.ToString()))
                {
                    editableView = uView;
                    MessageBox.Show("View <" + viewID + "> already exists.");
                }
            }

            if (editableView != null)
                editViewComboBox.SelectedItem = editableView;
            else
            {
                editableView = new UpdateableView();
                editableView.ViewID = Encryptor.Encrypt(viewID);
                settings.UpdateableViews.Add(editableView);
                editViewComboBox.Items.Add(editableView);
                editViewComboBox.SelectedItem = editableView;
            }
            editViewComboBox.Visible = true;
            editViewTextBox.Visible = false;
            editViewTextBox.Clear();
        }

        private void enablePaymentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            banksDataGridView.Enabled = settings.PaymentsEnabled = enablePaymentCheckBox.Checked;
        }

        /// <summary>
        /// The field grid needs both editing allowed and a selected view; checking the box with an
        /// empty combo box leaves it disabled.
        /// </summary>
        private void allowFieldEditingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            editingFieldsGridView.Enabled = allowFieldEditingCheckBox.Checked && editViewComboBox.SelectedItem != null;
        }

        /// <summary>
        /// Resolves the website text through Helpers.GetIPAddress; the returned address is not used
        /// here.
        /// </summary>
        private void flushButton_Click(object sender, EventArgs e)
        {
            Helpers.GetIPAddress(websiteTextBox.Text.Trim());
        }

        private void ResetConnectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ToggleResetConnectControls(ResetConnectCheckBox.Checked);
        }

        /// <summary>
        /// Shared by the constructor and the checkbox handler, so the time picker is enabled only
        /// while reset is on.
        /// </summary>
        private void ToggleResetConnectControls(bool resetConnect)
        {
            ResetConnectDateTimePicker.Enabled = resetConnect;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out all controls. Pages are added in the order Profile, Sage, Database,
        /// Customization, Payments, Customer Portal, Orders. editViewComboBox is a drop-down list
        /// with editViewTextBox hidden at the same place. The help picture boxes start hidden, and
        /// both password boxes mask input. enablePaymentCheckBox gets no handler here; the
        /// constructor wires it.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.webstoreTabPage = new TabPage();
            this.flushButton = new Button();
            this.sageProfileInfo = new PictureBox();
            this.websiteTextBox = new TextBox();
            this.label12 = new Label();
            this.connectionNameTextBox = new TextBox();
            this.label13 = new Label();
            this.sageTabPage = new TabPage();
            this.ResetConnectCheckBox = new CheckBox();
            this.ResetConnectDateTimePicker = new DateTimePicker();
            this.sageInfo = new PictureBox();
            this.versionTextBox = new TextBox();
            this.label5 = new Label();
            this.companyNameTextBox = new TextBox();
            this.label4 = new Label();
            this.companyIDTextBox = new TextBox();
            this.label3 = new Label();
            this.sagePasswordTextBox = new TextBox();
            this.label2 = new Label();
            this.sageUserIDTextBox = new TextBox();
            this.label1 = new Label();
            this.databaseTabPage = new TabPage();
            this.sageDatabaseInfo = new PictureBox();
            this.passwordTextBox = new TextBox();
            this.label6 = new Label();
            this.usernameTextBox = new TextBox();
            this.label7 = new Label();
            this.databaseNameTextBox = new TextBox();
            this.label8 = new Label();
            this.serverTextBox = new TextBox();
            this.label9 = new Label();
            this.customizationTabPage = new TabPage();
            this.insertViewsControl = new InsertViewsControl();
            this.sageCustomizationInfo = new PictureBox();
            this.allowEditingGroupBox = new GroupBox();
            this.deleteEditViewButton = new Button();
            this.newEditViewButton = new Button();
            this.editViewComboBox = new ComboBox();
            this.editViewTextBox = new TextBox();
            this.label14 = new Label();
            this.editingFieldsGridView = new DataGridView();
            this.allowFieldEditingCheckBox = new CheckBox();
            this.paymentsTabPage = new TabPage();
            this.groupBox1 = new GroupBox();
            this.label15 = new Label();
            this.spsProcessingCodeTextBox = new TextBox();
            this.banksDataGridView = new DataGridView();
            this.cardPaymentCodeTextBox = new TextBox();
            this.label11 = new Label();
            this.achPaymentCodeTextBox = new TextBox();
            this.label10 = new Label();
            this.enablePaymentCheckBox = new CheckBox();
            this.customerPortalTabPage = new TabPage();
            this.sageCustomerPortalInfo = new PictureBox();
            this.OrdersTabPage = new TabPage();
            this.OverwriteLineItemDescCheckBox = new CheckBox();
            this.InsertWebOrderRefCheckBox = new CheckBox();
            this.InsertWebOrderDescCheckBox = new CheckBox();
            this.InsertZeroValueMiscChargesCheckBox = new CheckBox();
            this.label16 = new Label();
            this.OrderOnHoldCheckBox = new CheckBox();
            this.CalculateTaxCheckBox = new CheckBox();
            this.OrderSourceComboBox = new ComboBox();
            this.tabControl1.SuspendLayout();
            this.webstoreTabPage.SuspendLayout();
            ((ISupportInitialize)this.sageProfileInfo).BeginInit();
            this.sageTabPage.SuspendLayout();
            ((ISupportInitialize)this.sageInfo).BeginInit();
            this.databaseTabPage.SuspendLayout();
            ((ISupportInitialize)this.sageDatabaseInfo).BeginInit();
            this.customizationTabPage.SuspendLayout();
            ((ISupportInitialize)this.sageCustomizationInfo).BeginInit();
            this.allowEditingGroupBox.SuspendLayout();
            ((ISupportInitialize)this.editingFieldsGridView).BeginInit();
            this.paymentsTabPage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)this.banksDataGridView).BeginInit();
            this.customerPortalTabPage.SuspendLayout();
            ((ISupportInitialize)this.sageCustomerPortalInfo).BeginInit();
            this.OrdersTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.webstoreTabPage);
            this.tabControl1.Controls.Add(this.sageTabPage);
            this.tabControl1.Controls.Add(this.databaseTabPage);
            this.tabControl1.Controls.Add(this.customizationTabPage);
            this.tabControl1.Controls.Add(this.paymentsTabPage);
            this.tabControl1.Controls.Add(this.customerPortalTabPage);
            this.tabControl1.Controls.Add(this.OrdersTabPage);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(495, 295);
            this.tabControl1.TabIndex = 0;
            // 
            // webstoreTabPage
            // 
            this.webstoreTabPage.Controls.Add(this.flushButton);
            this.webstoreTabPage.Controls.Add(this.sageProfileInfo);
            this.webstoreTabPage.Controls.Add(this.websiteTextBox);
            this.webstoreTabPage.Controls.Add(this.label12);
            this.webstoreTabPage.Controls.Add(this.connectionNameTextBox);
            this.webstoreTabPage.Controls.Add(this.label13);
            this.webstoreTabPage.Location = new Point(4, 23);
            this.webstoreTabPage.Name = "webstoreTabPage";
            this.webstoreTabPage.Padding = new Padding(3);
            this.webstoreTabPage.Size = new Size(487, 268);
            this.webstoreTabPage.TabIndex = 1;
            this.webstoreTabPage.Text = "Profile";
            this.webstoreTabPage.UseVisualStyleBackColor = true;
            // 
            // flushButton
            // 
            this.flushButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.flushButton.Location = new Point(402, 38);
            this.flushButton.Name = "flushButton";
            this.flushButton.Size = new Size(75, 23);
            this.flushButton.TabIndex = 19;
            this.flushButton.Text = "Flush";
            this.flushButton.UseVisualStyleBackColor = true;
            this.flushButton.Click += new EventHandler(this.flushButton_Click);
            // 
            // sageProfileInfo
            // 
            this.sageProfileInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sageProfileInfo.Image = Properties.Resources.help;
            this.sageProfileInfo.Location = new Point(460, 241);
            this.sageProfileInfo.Name = "sageProfileInfo";
            this.sageProfileInfo.Size = new Size(24, 24);
            this.sageProfileInfo.TabIndex = 12;
            this.sageProfileInfo.TabStop = false;
            this.sageProfileInfo.Visible = false;
            // 
            // websiteTextBox
            // 
            this.websiteTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.websiteTextBox.Location = new Point(131, 39);
            this.websiteTextBox.Name = "websiteTextBox";
            this.websiteTextBox.Size = new Size(265, 22);
            this.websiteTextBox.TabIndex = 11;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(6, 42);
            this.label12.Name = "label12";
            this.label12.Size = new Size(56, 14);
            this.label12.TabIndex = 10;
            this.label12.Text = "Website:";
            // 
            // connectionNameTextBox
            // 
            this.connectionNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.connectionNameTextBox.Location = new Point(131, 11);
            this.connectionNameTextBox.Name = "connectionNameTextBox";
            this.connectionNameTextBox.Size = new Size(346, 22);
            this.connectionNameTextBox.TabIndex = 9;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(6, 14);
            this.label13.Name = "label13";
            this.label13.Size = new Size(108, 14);
            this.label13.TabIndex = 8;
            this.label13.Text = "Connection Name:";
            // 
            // sageTabPage
            // 
            this.sageTabPage.Controls.Add(this.ResetConnectCheckBox);
            this.sageTabPage.Controls.Add(this.ResetConnectDateTimePicker);
            this.sageTabPage.Controls.Add(this.sageInfo);
            this.sageTabPage.Controls.Add(this.versionTextBox);
            this.sageTabPage.Controls.Add(this.label5);
            this.sageTabPage.Controls.Add(this.companyNameTextBox);
            this.sageTabPage.Controls.Add(this.label4);
            this.sageTabPage.Controls.Add(this.companyIDTextBox);
            this.sageTabPage.Controls.Add(this.label3);
            this.sageTabPage.Controls.Add(this.sagePasswordTextBox);
            this.sageTabPage.Controls.Add(this.label2);
            this.sageTabPage.Controls.Add(this.sageUserIDTextBox);
            this.sageTabPage.Controls.Add(this.label1);
            this.sageTabPage.Location = new Point(4, 23);
            this.sageTabPage.Name = "sageTabPage";
            this.sageTabPage.Padding = new Padding(3);
            this.sageTabPage.Size = new Size(487, 268);
            this.sageTabPage.TabIndex = 0;
            this.sageTabPage.Text = "Sage";
            this.sageTabPage.UseVisualStyleBackColor = true;
            // 
            // ResetConnectCheckBox
            // 
            this.ResetConnectCheckBox.AutoSize = true;
            this.ResetConnectCheckBox.Location = new Point(9, 154);
            this.ResetConnectCheckBox.Name = "ResetConnectCheckBox";
            this.ResetConnectCheckBox.Size = new Size(107, 18);
            this.ResetConnectCheckBox.TabIndex = 18;
            this.ResetConnectCheckBox.Text = "Reset Connect";
            this.ResetConnectCheckBox.UseVisualStyleBackColor = true;
            this.ResetConnectCheckBox.CheckedChanged += new EventHandler(this.ResetConnectCheckBox_CheckedChanged);
            // 
            // ResetConnectDateTimePicker
            // 
            this.ResetConnectDateTimePicker.CustomFormat = "h:mm tt";
            this.ResetConnectDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.ResetConnectDateTimePicker.Location = new Point(131, 152);
            this.ResetConnectDateTimePicker.Name = "ResetConnectDateTimePicker";
            this.ResetConnectDateTimePicker.ShowUpDown = true;
            this.ResetConnectDateTimePicker.Size = new Size(84, 22);
            this.ResetConnectDateTimePicker.TabIndex = 19;
            // 
            // sageInfo
            // 
            this.sageInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sageInfo.Image = Properties.Resources.help;
            this.sageInfo.Location = new Point(-130, -149);
            this.sageInfo.Name = "sageInfo";
            this.sageInfo.Size = new Size(24, 24);
            this.sageInfo.TabIndex = 17;
            this.sageInfo.TabStop = false;
            this.sageInfo.Visible = false;
            // 
            // versionTextBox
            // 
            this.versionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.versionTextBox.Location = new Point(131, 123);
            this.versionTextBox.Name = "versionTextBox";
            this.versionTextBox.Size = new Size(311, 22);
            this.versionTextBox.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(6, 126);
            this.label5.Name = "label5";
            this.label5.Size = new Size(51, 14);
            this.label5.TabIndex = 8;
            this.label5.Text = "Version:";
            // 
            // companyNameTextBox
            // 
            this.companyNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.companyNameTextBox.Location = new Point(131, 95);
            this.companyNameTextBox.Name = "companyNameTextBox";
            this.companyNameTextBox.Size = new Size(311, 22);
            this.companyNameTextBox.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(6, 98);
            this.label4.Name = "label4";
            this.label4.Size = new Size(96, 14);
            this.label4.TabIndex = 6;
            this.label4.Text = "Company Name:";
            // 
            // companyIDTextBox
            // 
            this.companyIDTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.companyIDTextBox.Location = new Point(131, 67);
            this.companyIDTextBox.Name = "companyIDTextBox";
            this.companyIDTextBox.Size = new Size(311, 22);
            this.companyIDTextBox.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(6, 70);
            this.label3.Name = "label3";
            this.label3.Size = new Size(77, 14);
            this.label3.TabIndex = 4;
            this.label3.Text = "Company ID:";
            // 
            // sagePasswordTextBox
            // 
            this.sagePasswordTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sagePasswordTextBox.Location = new Point(131, 39);
            this.sagePasswordTextBox.Name = "sagePasswordTextBox";
            this.sagePasswordTextBox.Size = new Size(311, 22);
            this.sagePasswordTextBox.TabIndex = 3;
            this.sagePasswordTextBox.UseSystemPasswordChar = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 42);
            this.label2.Name = "label2";
            this.label2.Size = new Size(62, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "Password:";
            // 
            // sageUserIDTextBox
            // 
            this.sageUserIDTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sageUserIDTextBox.Location = new Point(131, 11);
            this.sageUserIDTextBox.Name = "sageUserIDTextBox";
            this.sageUserIDTextBox.Size = new Size(311, 22);
            this.sageUserIDTextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(51, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "User ID:";
            // 
            // databaseTabPage
            // 
            this.databaseTabPage.Controls.Add(this.sageDatabaseInfo);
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
            this.databaseTabPage.Size = new Size(487, 268);
            this.databaseTabPage.TabIndex = 2;
            this.databaseTabPage.Text = "Database";
            this.databaseTabPage.UseVisualStyleBackColor = true;
            // 
            // sageDatabaseInfo
            // 
            this.sageDatabaseInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sageDatabaseInfo.Image = Properties.Resources.help;
            this.sageDatabaseInfo.Location = new Point(-130, -149);
            this.sageDatabaseInfo.Name = "sageDatabaseInfo";
            this.sageDatabaseInfo.Size = new Size(24, 24);
            this.sageDatabaseInfo.TabIndex = 19;
            this.sageDatabaseInfo.TabStop = false;
            this.sageDatabaseInfo.Visible = false;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.passwordTextBox.Location = new Point(131, 95);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new Size(312, 22);
            this.passwordTextBox.TabIndex = 15;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(6, 98);
            this.label6.Name = "label6";
            this.label6.Size = new Size(62, 14);
            this.label6.TabIndex = 14;
            this.label6.Text = "Password:";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.usernameTextBox.Location = new Point(131, 67);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new Size(312, 22);
            this.usernameTextBox.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(6, 70);
            this.label7.Name = "label7";
            this.label7.Size = new Size(65, 14);
            this.label7.TabIndex = 12;
            this.label7.Text = "Username:";
            // 
            // databaseNameTextBox
            // 
            this.databaseNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.databaseNameTextBox.Location = new Point(131, 39);
            this.databaseNameTextBox.Name = "databaseNameTextBox";
            this.databaseNameTextBox.Size = new Size(312, 22);
            this.databaseNameTextBox.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(6, 42);
            this.label8.Name = "label8";
            this.label8.Size = new Size(61, 14);
            this.label8.TabIndex = 10;
            this.label8.Text = "Database:";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.serverTextBox.Location = new Point(131, 11);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new Size(312, 22);
            this.serverTextBox.TabIndex = 9;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(6, 14);
            this.label9.Name = "label9";
            this.label9.Size = new Size(46, 14);
            this.label9.TabIndex = 8;
            this.label9.Text = "Server:";
            // 
            // customizationTabPage
            // 
            this.customizationTabPage.Controls.Add(this.insertViewsControl);
            this.customizationTabPage.Controls.Add(this.sageCustomizationInfo);
            this.customizationTabPage.Controls.Add(this.allowEditingGroupBox);
            this.customizationTabPage.Location = new Point(4, 23);
            this.customizationTabPage.Name = "customizationTabPage";
            this.customizationTabPage.Padding = new Padding(3);
            this.customizationTabPage.Size = new Size(487, 268);
            this.customizationTabPage.TabIndex = 3;
            this.customizationTabPage.Text = "Customization";
            this.customizationTabPage.UseVisualStyleBackColor = true;
            // 
            // insertViewsControl
            // 
            this.insertViewsControl.Location = new Point(231, 15);
            this.insertViewsControl.Name = "insertViewsControl";
            this.insertViewsControl.Size = new Size(253, 243);
            this.insertViewsControl.TabIndex = 19;
            // 
            // sageCustomizationInfo
            // 
            this.sageCustomizationInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sageCustomizationInfo.Image = Properties.Resources.help;
            this.sageCustomizationInfo.Location = new Point(460, 241);
            this.sageCustomizationInfo.Name = "sageCustomizationInfo";
            this.sageCustomizationInfo.Size = new Size(24, 24);
            this.sageCustomizationInfo.TabIndex = 18;
            this.sageCustomizationInfo.TabStop = false;
            this.sageCustomizationInfo.Visible = false;
            // 
            // allowEditingGroupBox
            // 
            this.allowEditingGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.allowEditingGroupBox.Controls.Add(this.deleteEditViewButton);
            this.allowEditingGroupBox.Controls.Add(this.newEditViewButton);
            this.allowEditingGroupBox.Controls.Add(this.editViewComboBox);
            this.allowEditingGroupBox.Controls.Add(this.editViewTextBox);
            this.allowEditingGroupBox.Controls.Add(this.label14);
            this.allowEditingGroupBox.Controls.Add(this.editingFieldsGridView);
            this.allowEditingGroupBox.Controls.Add(this.allowFieldEditingCheckBox);
            this.allowEditingGroupBox.Location = new Point(0, 15);
            this.allowEditingGroupBox.Name = "allowEditingGroupBox";
            this.allowEditingGroupBox.Size = new Size(222, 243);
            this.allowEditingGroupBox.TabIndex = 9;
            this.allowEditingGroupBox.TabStop = false;
            // 
            // deleteEditViewButton
            // 
            this.deleteEditViewButton.BackColor = Color.RoyalBlue;
            this.deleteEditViewButton.FlatStyle = FlatStyle.Flat;
            this.deleteEditViewButton.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.deleteEditViewButton.ForeColor = SystemColors.Control;
            this.deleteEditViewButton.Location = new Point(193, 27);
            this.deleteEditViewButton.Name = "deleteEditViewButton";
            this.deleteEditViewButton.Size = new Size(23, 23);
            this.deleteEditViewButton.TabIndex = 11;
            this.deleteEditViewButton.Text = "-";
            this.deleteEditViewButton.UseVisualStyleBackColor = false;
            this.deleteEditViewButton.Click += new EventHandler(this.deleteEditViewButton_Click);
            // 
            // newEditViewButton
            // 
            this.newEditViewButton.BackColor = Color.RoyalBlue;
            this.newEditViewButton.FlatStyle = FlatStyle.Flat;
            this.newEditViewButton.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.newEditViewButton.ForeColor = SystemColors.Control;
            this.newEditViewButton.Location = new Point(167, 27);
            this.newEditViewButton.Name = "newEditViewButton";
            this.newEditViewButton.Size = new Size(23, 23);
            this.newEditViewButton.TabIndex = 10;
            this.newEditViewButton.Text = "+";
            this.newEditViewButton.UseVisualStyleBackColor = false;
            this.newEditViewButton.Click += new EventHandler(this.newEditViewButton_Click);
            // 
            // editViewComboBox
            // 
            this.editViewComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.editViewComboBox.FormattingEnabled = true;
            this.editViewComboBox.Location = new Point(46, 28);
            this.editViewComboBox.Name = "editViewComboBox";
            this.editViewComboBox.Size = new Size(115, 22);
            this.editViewComboBox.TabIndex = 6;
            this.editViewComboBox.SelectedIndexChanged += new EventHandler(this.editViewComboBox_SelectedIndexChanged);
            // 
            // editViewTextBox
            // 
            this.editViewTextBox.Location = new Point(46, 28);
            this.editViewTextBox.Name = "editViewTextBox";
            this.editViewTextBox.Size = new Size(115, 22);
            this.editViewTextBox.TabIndex = 9;
            this.editViewTextBox.Visible = false;
            this.editViewTextBox.Leave += new EventHandler(this.editViewTextBox_Leave);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(6, 31);
            this.label14.Name = "label14";
            this.label14.Size = new Size(34, 14);
            this.label14.TabIndex = 5;
            this.label14.Text = "View";
            // 
            // editingFieldsGridView
            // 
            this.editingFieldsGridView.AllowUserToResizeRows = false;
            this.editingFieldsGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.editingFieldsGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.editingFieldsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.editingFieldsGridView.Location = new Point(3, 59);
            this.editingFieldsGridView.Name = "editingFieldsGridView";
            this.editingFieldsGridView.Size = new Size(216, 181);
            this.editingFieldsGridView.TabIndex = 4;
            // 
            // allowFieldEditingCheckBox
            // 
            this.allowFieldEditingCheckBox.AutoSize = true;
            this.allowFieldEditingCheckBox.Location = new Point(6, -1);
            this.allowFieldEditingCheckBox.Name = "allowFieldEditingCheckBox";
            this.allowFieldEditingCheckBox.Size = new Size(124, 18);
            this.allowFieldEditingCheckBox.TabIndex = 3;
            this.allowFieldEditingCheckBox.Text = "Allow Field Editing";
            this.allowFieldEditingCheckBox.UseVisualStyleBackColor = true;
            this.allowFieldEditingCheckBox.CheckedChanged += new EventHandler(this.allowFieldEditingCheckBox_CheckedChanged);
            // 
            // paymentsTabPage
            // 
            this.paymentsTabPage.Controls.Add(this.groupBox1);
            this.paymentsTabPage.Location = new Point(4, 23);
            this.paymentsTabPage.Name = "paymentsTabPage";
            this.paymentsTabPage.Padding = new Padding(3);
            this.paymentsTabPage.Size = new Size(487, 268);
            this.paymentsTabPage.TabIndex = 5;
            this.paymentsTabPage.Text = "Payments";
            this.paymentsTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.spsProcessingCodeTextBox);
            this.groupBox1.Controls.Add(this.banksDataGridView);
            this.groupBox1.Controls.Add(this.cardPaymentCodeTextBox);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.achPaymentCodeTextBox);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.enablePaymentCheckBox);
            this.groupBox1.Location = new Point(9, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(472, 256);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(6, 90);
            this.label15.Name = "label15";
            this.label15.Size = new Size(125, 14);
            this.label15.TabIndex = 20;
            this.label15.Text = "SPS Processing Code:";
            // 
            // spsProcessingCodeTextBox
            // 
            this.spsProcessingCodeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.spsProcessingCodeTextBox.Location = new Point(137, 87);
            this.spsProcessingCodeTextBox.Name = "spsProcessingCodeTextBox";
            this.spsProcessingCodeTextBox.Size = new Size(311, 22);
            this.spsProcessingCodeTextBox.TabIndex = 14;
            // 
            // banksDataGridView
            // 
            this.banksDataGridView.AllowUserToResizeRows = false;
            this.banksDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.banksDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.banksDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.banksDataGridView.Location = new Point(6, 121);
            this.banksDataGridView.Name = "banksDataGridView";
            this.banksDataGridView.Size = new Size(442, 129);
            this.banksDataGridView.TabIndex = 15;
            // 
            // cardPaymentCodeTextBox
            // 
            this.cardPaymentCodeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cardPaymentCodeTextBox.Location = new Point(137, 59);
            this.cardPaymentCodeTextBox.Name = "cardPaymentCodeTextBox";
            this.cardPaymentCodeTextBox.Size = new Size(311, 22);
            this.cardPaymentCodeTextBox.TabIndex = 13;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(6, 62);
            this.label11.Name = "label11";
            this.label11.Size = new Size(119, 14);
            this.label11.TabIndex = 12;
            this.label11.Text = "Card Payment Code:";
            // 
            // achPaymentCodeTextBox
            // 
            this.achPaymentCodeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.achPaymentCodeTextBox.Location = new Point(137, 31);
            this.achPaymentCodeTextBox.Name = "achPaymentCodeTextBox";
            this.achPaymentCodeTextBox.Size = new Size(311, 22);
            this.achPaymentCodeTextBox.TabIndex = 11;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(6, 34);
            this.label10.Name = "label10";
            this.label10.Size = new Size(118, 14);
            this.label10.TabIndex = 10;
            this.label10.Text = "ACH Payment Code:";
            // 
            // enablePaymentCheckBox
            // 
            this.enablePaymentCheckBox.AutoSize = true;
            this.enablePaymentCheckBox.Location = new Point(6, 2);
            this.enablePaymentCheckBox.Name = "enablePaymentCheckBox";
            this.enablePaymentCheckBox.Size = new Size(119, 18);
            this.enablePaymentCheckBox.TabIndex = 9;
            this.enablePaymentCheckBox.Text = "Enable Payments";
            this.enablePaymentCheckBox.UseVisualStyleBackColor = true;
            // 
            // customerPortalTabPage
            // 
            this.customerPortalTabPage.Controls.Add(this.sageCustomerPortalInfo);
            this.customerPortalTabPage.Location = new Point(4, 23);
            this.customerPortalTabPage.Name = "customerPortalTabPage";
            this.customerPortalTabPage.Padding = new Padding(3);
            this.customerPortalTabPage.Size = new Size(487, 268);
            this.customerPortalTabPage.TabIndex = 4;
            this.customerPortalTabPage.Text = "Customer Portal";
            this.customerPortalTabPage.UseVisualStyleBackColor = true;
            // 
            // sageCustomerPortalInfo
            // 
            this.sageCustomerPortalInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sageCustomerPortalInfo.Image = Properties.Resources.help;
            this.sageCustomerPortalInfo.Location = new Point(-130, -149);
            this.sageCustomerPortalInfo.Name = "sageCustomerPortalInfo";
            this.sageCustomerPortalInfo.Size = new Size(24, 24);
            this.sageCustomerPortalInfo.TabIndex = 19;
            this.sageCustomerPortalInfo.TabStop = false;
            this.sageCustomerPortalInfo.Visible = false;
            // 
            // OrdersTabPage
            // 
            this.OrdersTabPage.Controls.Add(this.OverwriteLineItemDescCheckBox);
            this.OrdersTabPage.Controls.Add(this.InsertWebOrderRefCheckBox);
            this.OrdersTabPage.Controls.Add(this.InsertWebOrderDescCheckBox);
            this.OrdersTabPage.Controls.Add(this.InsertZeroValueMiscChargesCheckBox);
            this.OrdersTabPage.Controls.Add(this.label16);
            this.OrdersTabPage.Controls.Add(this.OrderOnHoldCheckBox);
            this.OrdersTabPage.Controls.Add(this.CalculateTaxCheckBox);
            this.OrdersTabPage.Controls.Add(this.OrderSourceComboBox);
            this.OrdersTabPage.Location = new Point(4, 23);
            this.OrdersTabPage.Name = "OrdersTabPage";
            this.OrdersTabPage.Padding = new Padding(3);
            this.OrdersTabPage.Size = new Size(487, 268);
            this.OrdersTabPage.TabIndex = 6;
            this.OrdersTabPage.Text = "Orders";
            this.OrdersTabPage.UseVisualStyleBackColor = true;
            // 
            // OverwriteLineItemDescCheckBox
            // 
            this.OverwriteLineItemDescCheckBox.AutoSize = true;
            this.OverwriteLineItemDescCheckBox.Location = new Point(6, 105);
            this.OverwriteLineItemDescCheckBox.Name = "OverwriteLineItemDescCheckBox";
            this.OverwriteLineItemDescCheckBox.Size = new Size(200, 18);
            this.OverwriteLineItemDescCheckBox.TabIndex = 7;
            this.OverwriteLineItemDescCheckBox.Text = "Overwrite Line Item Description";
            this.OverwriteLineItemDescCheckBox.UseVisualStyleBackColor = true;
            // 
            // InsertWebOrderRefCheckBox
            // 
            this.InsertWebOrderRefCheckBox.AutoSize = true;
            this.InsertWebOrderRefCheckBox.Location = new Point(6, 81);
            this.InsertWebOrderRefCheckBox.Name = "InsertWebOrderRefCheckBox";
            this.InsertWebOrderRefCheckBox.Size = new Size(215, 18);
            this.InsertWebOrderRefCheckBox.TabIndex = 6;
            this.InsertWebOrderRefCheckBox.Text = "Insert \"Web Order\" into reference";
            this.InsertWebOrderRefCheckBox.UseVisualStyleBackColor = true;
            // 
            // InsertWebOrderDescCheckBox
            // 
            this.InsertWebOrderDescCheckBox.AutoSize = true;
            this.InsertWebOrderDescCheckBox.Location = new Point(6, 57);
            this.InsertWebOrderDescCheckBox.Name = "InsertWebOrderDescCheckBox";
            this.InsertWebOrderDescCheckBox.Size = new Size(209, 18);
            this.InsertWebOrderDescCheckBox.TabIndex = 5;
            this.InsertWebOrderDescCheckBox.Text = "Insert \"Web Order\" in description";
            this.InsertWebOrderDescCheckBox.UseVisualStyleBackColor = true;
            // 
            // InsertZeroValueMiscChargesCheckBox
            // 
            this.InsertZeroValueMiscChargesCheckBox.AutoSize = true;
            this.InsertZeroValueMiscChargesCheckBox.Location = new Point(6, 33);
            this.InsertZeroValueMiscChargesCheckBox.Name = "InsertZeroValueMiscChargesCheckBox";
            this.InsertZeroValueMiscChargesCheckBox.Size = new Size(240, 18);
            this.InsertZeroValueMiscChargesCheckBox.TabIndex = 4;
            this.InsertZeroValueMiscChargesCheckBox.Text = "Insert zero value miscellaneous charges";
            this.InsertZeroValueMiscChargesCheckBox.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(259, 9);
            this.label16.Name = "label16";
            this.label16.Size = new Size(80, 14);
            this.label16.TabIndex = 3;
            this.label16.Text = "Order Source";
            // 
            // OrderOnHoldCheckBox
            // 
            this.OrderOnHoldCheckBox.AutoSize = true;
            this.OrderOnHoldCheckBox.Location = new Point(6, 9);
            this.OrderOnHoldCheckBox.Name = "OrderOnHoldCheckBox";
            this.OrderOnHoldCheckBox.Size = new Size(185, 18);
            this.OrderOnHoldCheckBox.TabIndex = 2;
            this.OrderOnHoldCheckBox.Text = "\"On Hold\" for inserted orders";
            this.OrderOnHoldCheckBox.UseVisualStyleBackColor = true;
            // 
            // CalculateTaxCheckBox
            // 
            this.CalculateTaxCheckBox.AutoSize = true;
            this.CalculateTaxCheckBox.Location = new Point(262, 81);
            this.CalculateTaxCheckBox.Name = "CalculateTaxCheckBox";
            this.CalculateTaxCheckBox.Size = new Size(98, 18);
            this.CalculateTaxCheckBox.TabIndex = 1;
            this.CalculateTaxCheckBox.Text = "Calculate Tax";
            this.CalculateTaxCheckBox.UseVisualStyleBackColor = true;
            // 
            // OrderSourceComboBox
            // 
            this.OrderSourceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.OrderSourceComboBox.FormattingEnabled = true;
            this.OrderSourceComboBox.Location = new Point(345, 6);
            this.OrderSourceComboBox.Name = "OrderSourceComboBox";
            this.OrderSourceComboBox.Size = new Size(136, 22);
            this.OrderSourceComboBox.TabIndex = 0;
            // 
            // SageConnectionControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "SageConnectionControl";
            this.Size = new Size(495, 295);
            this.tabControl1.ResumeLayout(false);
            this.webstoreTabPage.ResumeLayout(false);
            this.webstoreTabPage.PerformLayout();
            ((ISupportInitialize)this.sageProfileInfo).EndInit();
            this.sageTabPage.ResumeLayout(false);
            this.sageTabPage.PerformLayout();
            ((ISupportInitialize)this.sageInfo).EndInit();
            this.databaseTabPage.ResumeLayout(false);
            this.databaseTabPage.PerformLayout();
            ((ISupportInitialize)this.sageDatabaseInfo).EndInit();
            this.customizationTabPage.ResumeLayout(false);
            ((ISupportInitialize)this.sageCustomizationInfo).EndInit();
            this.allowEditingGroupBox.ResumeLayout(false);
            this.allowEditingGroupBox.PerformLayout();
            ((ISupportInitialize)this.editingFieldsGridView).EndInit();
            this.paymentsTabPage.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)this.banksDataGridView).EndInit();
            this.customerPortalTabPage.ResumeLayout(false);
            ((ISupportInitialize)this.sageCustomerPortalInfo).EndInit();
            this.OrdersTabPage.ResumeLayout(false);
            this.OrdersTabPage.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
