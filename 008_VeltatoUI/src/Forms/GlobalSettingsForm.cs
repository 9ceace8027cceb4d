/*
 * Lets the user set where the shared settings file lives, recorded in a local XML file, and opens
 * a separate form to edit what that file holds. On load the text box shows the stored location.
 * Save creates the folder, turns the typed folder into the file path, writes that path into the
 * local file and shows it back. The edit form comes from the caller or is a new
 * ConnectionSettingsForm, and that one instance serves every Edit click.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Veltato.UI.GlobalSettings;
using Veltato.UI.GlobalSettings.Forms;

namespace Veltato.UI.Forms
{
    /// <summary>
    /// Sets where the shared settings file lives, by writing its location into the local file, and
    /// opens the edit form for the connections it holds. Without an edit form of the caller's, the
    /// ConnectionSettingsForm is used.
    /// </summary>
    public class GlobalSettingsForm : Form
    {
        private Label labelLocation;
        private TextBox TextBoxLocation;
        private Button ButtonEdit;
        private Button ButtonSave;
        private Button ButtonClose;

        private Form editSettingsForm;

        private System.ComponentModel.IContainer components = null;

        public GlobalSettingsForm(string companyID, Form editSettingsForm)
        {
            InitializeComponent();
            this.Text = string.Format("Global Settings - {0}", companyID);
            this.editSettingsForm = editSettingsForm ?? new ConnectionSettingsForm();
        }

        private void GlobalSettingsForm_Load(object sender, EventArgs e)
        {
            // With no local file, or no /settings/settingsFileLocation element in it, the box
            // stays empty.
            if (File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(GlobalSettingsManager.LocalFileLocation);
                XmlNode settingsFileNode = xmlDoc.SelectSingleNode(string.Format("/{0}/{1}", "settings", "settingsFileLocation"));
                if (settingsFileNode != null)
                    TextBoxLocation.Text = settingsFileNode.InnerText;
            }
        }

        /// <summary>
        /// A folder is created if missing and gets globalsettings.xml; both location elements of
        /// the local file point at the result, and anything else in the local file is kept.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            GlobalSettingsHelper.CreateDirectory(TextBoxLocation.Text);
            string location = GlobalSettingsHelper.CreateFilePath(TextBoxLocation.Text);

            XmlDocument xmlDoc = new XmlDocument();
            // A new local file gets only a settings root; an existing one is loaded whole, and its
            // root is used whatever its name.
            if (File.Exists(GlobalSettingsManager.LocalFileLocation))
                xmlDoc.Load(GlobalSettingsManager.LocalFileLocation);
            else
                xmlDoc.AppendChild(xmlDoc.CreateElement("settings"));

            foreach (string name in new string[] { "settingsFileLocation", "editSettingsFileLocation" })
            {
                // Only a direct child of the root is matched, and among duplicates only the first
                // is set; a missing element is appended.
                XmlNode node = xmlDoc.DocumentElement.SelectSingleNode(name) ?? xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement(name));
                node.InnerText = location;
            }

            GlobalSettingsHelper.SaveXmlFile(GlobalSettingsManager.LocalFileLocation, xmlDoc);
            // The box now shows the path that was stored, not the folder that was typed.
            TextBoxLocation.Text = location;
            MessageBox.Show("Saved!");
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            // A form closed after ShowDialog is hidden rather than disposed, so the same instance
            // can be shown again on the next click.
            editSettingsForm.ShowDialog(this);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelLocation = new System.Windows.Forms.Label();
            this.TextBoxLocation = new System.Windows.Forms.TextBox();
            this.ButtonEdit = new System.Windows.Forms.Button();
            this.ButtonSave = new System.Windows.Forms.Button();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelLocation
            // 
            this.labelLocation.AutoSize = true;
            this.labelLocation.Location = new System.Drawing.Point(12, 15);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(110, 13);
            this.labelLocation.TabIndex = 0;
            this.labelLocation.Text = "Settings File Location";
            // 
            // TextBoxLocation
            // 
            this.TextBoxLocation.Location = new System.Drawing.Point(12, 33);
            this.TextBoxLocation.Name = "TextBoxLocation";
            this.TextBoxLocation.Size = new System.Drawing.Size(376, 20);
            this.TextBoxLocation.TabIndex = 1;
            // 
            // ButtonEdit
            // 
            this.ButtonEdit.Location = new System.Drawing.Point(12, 65);
            this.ButtonEdit.Name = "ButtonEdit";
            this.ButtonEdit.Size = new System.Drawing.Size(100, 23);
            this.ButtonEdit.TabIndex = 2;
            this.ButtonEdit.Text = "Edit Settings";
            this.ButtonEdit.UseVisualStyleBackColor = true;
            this.ButtonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // ButtonSave
            // 
            this.ButtonSave.Location = new System.Drawing.Point(232, 65);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new System.Drawing.Size(75, 23);
            this.ButtonSave.TabIndex = 3;
            this.ButtonSave.Text = "Save";
            this.ButtonSave.UseVisualStyleBackColor = true;
            this.ButtonSave.Click += new System.EventHandler(this.ButtonSave_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.Location = new System.Drawing.Point(313, 65);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(75, 23);
            this.ButtonClose.TabIndex = 4;
            this.ButtonClose.Text = "Close";
            this.ButtonClose.UseVisualStyleBackColor = true;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // GlobalSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 100);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.ButtonSave);
            this.Controls.Add(this.ButtonEdit);
            this.Controls.Add(this.TextBoxLocation);
            this.Controls.Add(this.labelLocation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "GlobalSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.GlobalSettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
