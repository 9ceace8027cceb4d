/*
 * A small Windows Forms control for choosing, adding and deleting connection-setting IDs. On load
 * it fills a bindable ID list from the settings XML and binds it to a drop-down. The Add button
 * swaps the drop-down for a text box at the same spot, and leaving that box commits the new ID.
 * Adds and deletes update the in-memory Settings dictionary and the ID list, then write Settings
 * back through the settings helper, while host forms follow along through the public events and
 * CurrentID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veltato.UI.GlobalSettings
{
    public class ConnectionSettingsID : UserControl
    {
        private Button ButtonDelete;
        private ComboBox ComboBoxID;
        private Label labelID;
        private Button ButtonAdd;
        private TextBox TextBoxAddID;

        private System.ComponentModel.IContainer components = null;

        // Dictionary<ID,Dictionary<variable,value>>
        public Dictionary<string, Dictionary<string, string>> Settings = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Bound as the drop-down's data source, so adding or removing an ID here updates the
        /// visible list directly.
        /// </summary>
        public BindingList<string> SettingsIDs = new BindingList<string>();
        /// <summary>
        /// The ID the host should act on; it mirrors the drop-down text and stays empty while no ID
        /// is listed.
        /// </summary>
        public string CurrentID = string.Empty;

        public ConnectionSettingsID()
        {
            InitializeComponent();
        }

        private void BindSettingsDataSource()
        {
            ComboBoxID.DataSource = SettingsIDs;
        }

        /// <summary>
        /// State is reset before reading so a repeated load does not stack IDs, and CurrentID is
        /// read only after binding so it picks up the item the drop-down selects.
        /// </summary>
        private void ConnectionSettingsEditID_Load(object sender, EventArgs e)
        {
            Settings.Clear();
            SettingsIDs.Clear();
            CurrentID = string.Empty;

            LoadIDsFromXml();
            BindSettingsDataSource();

            CurrentID = ComboBoxID.Text;
            TextBoxAddID.Visible = false;
        }

        /// <summary>
        /// This handler and the selection-change handler both refresh CurrentID and raise
        /// SettingsIDChangedEvent, so one choice can notify listeners twice.
        /// </summary>
        private void ComboBoxID_Validated(object sender, EventArgs e)
        {
            CurrentID = ComboBoxID.Text;
            OnSettingsIDChanged(e);
        }

        private void ComboBoxID_SelectedValueChanged(object sender, EventArgs e)
        {
            CurrentID = ComboBoxID.Text;
            OnSettingsIDChanged(e);
        }

        private void ComboBoxID_DropDown(object sender, EventArgs e)
        {
            OnSettingsIDDropDown(e);
        }

        public event EventHandler SettingsDeletedEvent;
        protected virtual void OnSettingsDeleted(EventArgs e)
        {
            EventHandler handler = SettingsDeletedEvent;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler SettingsIDChangedEvent;
        protected virtual void OnSettingsIDChanged(EventArgs e)
        {
            EventHandler handler = SettingsIDChangedEvent;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler SettingsIDDropDownEvent;
        protected virtual void OnSettingsIDDropDown(EventArgs e)
        {
            EventHandler handler = SettingsIDDropDownEvent;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler SettingsIDAddingEvent;
        protected virtual void OnSettingsIDAdding(EventArgs e)
        {
            EventHandler handler = SettingsIDAddingEvent;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler SettingsIDAddedEvent;
        protected virtual void OnSettingsIDAdded(EventArgs e)
        {
            EventHandler handler = SettingsIDAddedEvent;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Adds the name attribute of every ID element to SettingsIDs, skipping names already
        /// present, and returns quietly when no path is set or the file is absent.
        /// </summary>
        private void LoadIDsFromXml()
        {
            if (GlobalSettingsManager.LocalFileLocation == string.Empty)
            {
                return;
            }

            if (!System.IO.File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                return;
            }

            System.Xml.XmlDocument settingsXDoc = GlobalSettingsHelper.GetEditSettingsXmlDocument();

            System.Xml.XmlNodeList nodes = settingsXDoc.SelectNodes("//" + "ID");

            for (int i = 0; i < nodes.Count; i++)
            {
                string id = nodes[i].Attributes["name"].Value;
                if (!SettingsIDs.Contains(id)) SettingsIDs.Add(id);
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            ToggleAddIDControls(true);
            TextBoxAddID.Focus();
            OnSettingsIDAdding(e);
        }

        /// <summary>
        /// A name already in Settings shows a message and keeps add mode open; an empty name just
        /// leaves add mode; otherwise the ID gets an empty variable map, is listed, selected and
        /// saved, and SettingsIDAddedEvent follows.
        /// </summary>
        private void TextBoxAddID_Leave(object sender, EventArgs e)
        {
            if (Settings.ContainsKey(TextBoxAddID.Text))
            {
                MessageBox.Show("ID must be unique.");
            }
            else
            {
                if (TextBoxAddID.Text != string.Empty)
                {
                    Settings.Add(TextBoxAddID.Text, new Dictionary<string, string>());
                    SettingsIDs.Add(TextBoxAddID.Text);

                    // The ID must already be in the bound list for FindStringExact to find and
                    // select it.
                    ComboBoxID.SelectedIndex = ComboBoxID.FindStringExact(TextBoxAddID.Text);
                    CurrentID = ComboBoxID.Text;

                    GlobalSettingsHelper.SaveSettingsToXmlFile(Settings);
                }

                ToggleAddIDControls(false);
                TextBoxAddID.Text = string.Empty;
                OnSettingsIDAdded(e);
            }
        }

        private void ToggleAddIDControls(bool toggle)
        {
            TextBoxAddID.Visible = toggle;
            ComboBoxID.Visible = !toggle;
            ButtonDelete.Enabled = !toggle;
        }

        /// <summary>
        /// After an OK confirmation the ID is removed and saved, and CurrentID is taken from
        /// whatever the drop-down shows once the item is gone; Cancel changes nothing.
        /// </summary>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (Settings.ContainsKey(ComboBoxID.Text))
            {
                DialogResult dr = MessageBox.Show("Are you sure you want to delete these credentials?", "Confirmation", MessageBoxButtons.OKCancel);

                if (dr == DialogResult.OK)
                {
                    if (Settings.ContainsKey(ComboBoxID.Text)) Settings.Remove(ComboBoxID.Text);
                    SettingsIDs.Remove(ComboBoxID.Text);

                    GlobalSettingsHelper.SaveSettingsToXmlFile(Settings);

                    CurrentID = ComboBoxID.Text;
                    OnSettingsDeleted(e);
                }
            }
            else
            {
                MessageBox.Show("ID was not found.");
            }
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
        /// TextBoxAddID sits at the same point as ComboBoxID, and DropDownList style keeps the
        /// drop-down text to a listed ID or empty.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonDelete = new Button();
            ComboBoxID = new ComboBox();
            labelID = new Label();
            ButtonAdd = new Button();
            TextBoxAddID = new TextBox();
            SuspendLayout();
            // 
            // ButtonDelete
            // 
            ButtonDelete.Location = new System.Drawing.Point(247, 1);
            ButtonDelete.Name = "ButtonDelete";
            ButtonDelete.Size = new System.Drawing.Size(50, 23);
            ButtonDelete.TabIndex = 11;
            ButtonDelete.Text = "Delete";
            ButtonDelete.UseVisualStyleBackColor = true;
            ButtonDelete.Click += new EventHandler(ButtonDelete_Click);
            // 
            // ComboBoxID
            // 
            ComboBoxID.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxID.FormattingEnabled = true;
            ComboBoxID.Location = new System.Drawing.Point(64, 3);
            ComboBoxID.MaxLength = 50;
            ComboBoxID.Name = "ComboBoxID";
            ComboBoxID.Size = new System.Drawing.Size(121, 21);
            ComboBoxID.TabIndex = 8;
            ComboBoxID.DropDown += new EventHandler(ComboBoxID_DropDown);
            ComboBoxID.SelectedValueChanged += new EventHandler(ComboBoxID_SelectedValueChanged);
            ComboBoxID.Validated += new EventHandler(ComboBoxID_Validated);
            // 
            // labelID
            // 
            labelID.AutoSize = true;
            labelID.Location = new System.Drawing.Point(6, 6);
            labelID.Name = "labelID";
            labelID.Size = new System.Drawing.Size(18, 13);
            labelID.TabIndex = 7;
            labelID.Text = "ID";
            // 
            // ButtonAdd
            // 
            ButtonAdd.Location = new System.Drawing.Point(191, 1);
            ButtonAdd.Name = "ButtonAdd";
            ButtonAdd.Size = new System.Drawing.Size(50, 23);
            ButtonAdd.TabIndex = 10;
            ButtonAdd.Text = "Add";
            ButtonAdd.UseVisualStyleBackColor = true;
            ButtonAdd.Click += new EventHandler(ButtonAdd_Click);
            // 
            // TextBoxAddID
            // 
            TextBoxAddID.Location = new System.Drawing.Point(64, 3);
            TextBoxAddID.Name = "TextBoxAddID";
            TextBoxAddID.Size = new System.Drawing.Size(121, 20);
            TextBoxAddID.TabIndex = 9;
            TextBoxAddID.Leave += new EventHandler(TextBoxAddID_Leave);
            // 
            // ConnectionSettingsID
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(TextBoxAddID);
            Controls.Add(ButtonAdd);
            Controls.Add(ButtonDelete);
            Controls.Add(ComboBoxID);
            Controls.Add(labelID);
            Name = "ConnectionSettingsID";
            Size = new System.Drawing.Size(301, 27);
            Load += new EventHandler(ConnectionSettingsEditID_Load);
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
