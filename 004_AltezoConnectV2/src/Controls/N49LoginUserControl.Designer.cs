namespace Altezo_Connect_V2.Controls
{
    partial class N49LoginUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.importUsersGroupBox = new System.Windows.Forms.GroupBox();
            this.clearAllAndAddCheckBox = new System.Windows.Forms.CheckBox();
            this.importButton = new System.Windows.Forms.Button();
            this.resetPasswordLinkLabel = new System.Windows.Forms.LinkLabel();
            this.filePathBrowseButton = new System.Windows.Forms.Button();
            this.filePathTextBox = new System.Windows.Forms.TextBox();
            this.filePathLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dataSourceComboBox = new System.Windows.Forms.ComboBox();
            this.n49LoginInstructionDataGridView = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.removeInstructionButton = new System.Windows.Forms.Button();
            this.saveInstructionButton = new System.Windows.Forms.Button();
            this.importUsersGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n49LoginInstructionDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // importUsersGroupBox
            // 
            this.importUsersGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.importUsersGroupBox.Controls.Add(this.clearAllAndAddCheckBox);
            this.importUsersGroupBox.Controls.Add(this.importButton);
            this.importUsersGroupBox.Controls.Add(this.resetPasswordLinkLabel);
            this.importUsersGroupBox.Controls.Add(this.filePathBrowseButton);
            this.importUsersGroupBox.Controls.Add(this.filePathTextBox);
            this.importUsersGroupBox.Controls.Add(this.filePathLabel);
            this.importUsersGroupBox.Controls.Add(this.label2);
            this.importUsersGroupBox.Controls.Add(this.dataSourceComboBox);
            this.importUsersGroupBox.Location = new System.Drawing.Point(10, 14);
            this.importUsersGroupBox.Name = "importUsersGroupBox";
            this.importUsersGroupBox.Size = new System.Drawing.Size(557, 127);
            this.importUsersGroupBox.TabIndex = 24;
            this.importUsersGroupBox.TabStop = false;
            this.importUsersGroupBox.Text = "Import Users";
            // 
            // clearAllAndAddCheckBox
            // 
            this.clearAllAndAddCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clearAllAndAddCheckBox.AutoSize = true;
            this.clearAllAndAddCheckBox.Location = new System.Drawing.Point(437, 33);
            this.clearAllAndAddCheckBox.Name = "clearAllAndAddCheckBox";
            this.clearAllAndAddCheckBox.Size = new System.Drawing.Size(114, 18);
            this.clearAllAndAddCheckBox.TabIndex = 37;
            this.clearAllAndAddCheckBox.Text = "Clear all and add";
            this.clearAllAndAddCheckBox.UseVisualStyleBackColor = true;
            // 
            // importButton
            // 
            this.importButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.importButton.Location = new System.Drawing.Point(9, 98);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(101, 23);
            this.importButton.TabIndex = 36;
            this.importButton.Text = "Import";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // resetPasswordLinkLabel
            // 
            this.resetPasswordLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.resetPasswordLinkLabel.AutoSize = true;
            this.resetPasswordLinkLabel.Location = new System.Drawing.Point(458, 102);
            this.resetPasswordLinkLabel.Name = "resetPasswordLinkLabel";
            this.resetPasswordLinkLabel.Size = new System.Drawing.Size(93, 14);
            this.resetPasswordLinkLabel.TabIndex = 39;
            this.resetPasswordLinkLabel.TabStop = true;
            this.resetPasswordLinkLabel.Text = "Reset Password";
            this.resetPasswordLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.resetPasswordLinkLabel_LinkClicked);
            // 
            // filePathBrowseButton
            // 
            this.filePathBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filePathBrowseButton.Location = new System.Drawing.Point(437, 63);
            this.filePathBrowseButton.Name = "filePathBrowseButton";
            this.filePathBrowseButton.Size = new System.Drawing.Size(114, 23);
            this.filePathBrowseButton.TabIndex = 35;
            this.filePathBrowseButton.Text = "Browse...";
            this.filePathBrowseButton.UseVisualStyleBackColor = true;
            this.filePathBrowseButton.Click += new System.EventHandler(this.filePathBrowseButton_Click);
            // 
            // filePathTextBox
            // 
            this.filePathTextBox.Location = new System.Drawing.Point(90, 64);
            this.filePathTextBox.Name = "filePathTextBox";
            this.filePathTextBox.Size = new System.Drawing.Size(341, 22);
            this.filePathTextBox.TabIndex = 32;
            // 
            // filePathLabel
            // 
            this.filePathLabel.AutoSize = true;
            this.filePathLabel.Location = new System.Drawing.Point(6, 67);
            this.filePathLabel.Name = "filePathLabel";
            this.filePathLabel.Size = new System.Drawing.Size(57, 14);
            this.filePathLabel.TabIndex = 31;
            this.filePathLabel.Text = "File Path:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 14);
            this.label2.TabIndex = 28;
            this.label2.Text = "Data Source:";
            // 
            // dataSourceComboBox
            // 
            this.dataSourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataSourceComboBox.FormattingEnabled = true;
            this.dataSourceComboBox.Location = new System.Drawing.Point(90, 31);
            this.dataSourceComboBox.Name = "dataSourceComboBox";
            this.dataSourceComboBox.Size = new System.Drawing.Size(341, 22);
            this.dataSourceComboBox.TabIndex = 27;
            this.dataSourceComboBox.SelectedIndexChanged += new System.EventHandler(this.dataSourceComboBox_SelectedIndexChanged);
            // 
            // n49LoginInstructionDataGridView
            // 
            this.n49LoginInstructionDataGridView.AllowUserToDeleteRows = false;
            this.n49LoginInstructionDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.n49LoginInstructionDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.n49LoginInstructionDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.n49LoginInstructionDataGridView.Location = new System.Drawing.Point(10, 174);
            this.n49LoginInstructionDataGridView.Name = "n49LoginInstructionDataGridView";
            this.n49LoginInstructionDataGridView.Size = new System.Drawing.Size(557, 81);
            this.n49LoginInstructionDataGridView.TabIndex = 40;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 154);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 14);
            this.label1.TabIndex = 41;
            this.label1.Text = "Login Instruction Setup";
            // 
            // removeInstructionButton
            // 
            this.removeInstructionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeInstructionButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeInstructionButton.ForeColor = System.Drawing.Color.Crimson;
            this.removeInstructionButton.Location = new System.Drawing.Point(544, 150);
            this.removeInstructionButton.Name = "removeInstructionButton";
            this.removeInstructionButton.Size = new System.Drawing.Size(23, 23);
            this.removeInstructionButton.TabIndex = 43;
            this.removeInstructionButton.Text = "✘";
            this.removeInstructionButton.UseVisualStyleBackColor = true;
            this.removeInstructionButton.Click += new System.EventHandler(this.removeInstructionButton_Click);
            // 
            // saveInstructionButton
            // 
            this.saveInstructionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveInstructionButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveInstructionButton.ForeColor = System.Drawing.Color.Blue;
            this.saveInstructionButton.Location = new System.Drawing.Point(515, 150);
            this.saveInstructionButton.Name = "saveInstructionButton";
            this.saveInstructionButton.Size = new System.Drawing.Size(23, 23);
            this.saveInstructionButton.TabIndex = 44;
            this.saveInstructionButton.Text = "✓";
            this.saveInstructionButton.UseVisualStyleBackColor = true;
            this.saveInstructionButton.Click += new System.EventHandler(this.saveInstructionButton_Click);
            // 
            // N49LoginUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.saveInstructionButton);
            this.Controls.Add(this.removeInstructionButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.n49LoginInstructionDataGridView);
            this.Controls.Add(this.importUsersGroupBox);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "N49LoginUserControl";
            this.Size = new System.Drawing.Size(577, 292);
            this.importUsersGroupBox.ResumeLayout(false);
            this.importUsersGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n49LoginInstructionDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.GroupBox importUsersGroupBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox dataSourceComboBox;
        private System.Windows.Forms.Label filePathLabel;
        private System.Windows.Forms.TextBox filePathTextBox;
        private System.Windows.Forms.Button filePathBrowseButton;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.LinkLabel resetPasswordLinkLabel;
        private System.Windows.Forms.CheckBox clearAllAndAddCheckBox;
        private System.Windows.Forms.DataGridView n49LoginInstructionDataGridView;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button removeInstructionButton;
        private System.Windows.Forms.Button saveInstructionButton;
    }
}
