using LorraTo.Settings;

namespace Altezo_Connect_V2.Controls
{
    public partial class EditingFieldsControl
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
            this.allowEditingGroupBox = new System.Windows.Forms.GroupBox();
            this.deleteEditViewButton = new System.Windows.Forms.Button();
            this.newEditViewButton = new System.Windows.Forms.Button();
            this.editViewComboBox = new System.Windows.Forms.ComboBox();
            this.editViewTextBox = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.editingFieldsGridView = new System.Windows.Forms.DataGridView();
            this.allowFieldEditingCheckBox = new System.Windows.Forms.CheckBox();
            this.allowEditingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editingFieldsGridView)).BeginInit();
            this.SuspendLayout();

            // 
            // allowEditingGroupBox
            // 
            this.allowEditingGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.allowEditingGroupBox.Controls.Add(this.deleteEditViewButton);
            this.allowEditingGroupBox.Controls.Add(this.newEditViewButton);
            this.allowEditingGroupBox.Controls.Add(this.editViewComboBox);
            this.allowEditingGroupBox.Controls.Add(this.editViewTextBox);
            this.allowEditingGroupBox.Controls.Add(this.label14);
            this.allowEditingGroupBox.Controls.Add(this.editingFieldsGridView);
            this.allowEditingGroupBox.Controls.Add(this.allowFieldEditingCheckBox);
            this.allowEditingGroupBox.Location = new System.Drawing.Point(0, 0);
            this.allowEditingGroupBox.Name = "allowEditingGroupBox";
            this.allowEditingGroupBox.Size = new System.Drawing.Size(222, 232);
            this.allowEditingGroupBox.TabIndex = 11;
            this.allowEditingGroupBox.TabStop = false;
            // 
            // deleteEditViewButton
            // 
            this.deleteEditViewButton.BackColor = System.Drawing.Color.RoyalBlue;
            this.deleteEditViewButton.Enabled = false;
            this.deleteEditViewButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.deleteEditViewButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deleteEditViewButton.ForeColor = System.Drawing.SystemColors.Control;
            this.deleteEditViewButton.Location = new System.Drawing.Point(193, 27);
            this.deleteEditViewButton.Name = "deleteEditViewButton";
            this.deleteEditViewButton.Size = new System.Drawing.Size(23, 23);
            this.deleteEditViewButton.TabIndex = 11;
            this.deleteEditViewButton.Text = "-";
            this.deleteEditViewButton.UseVisualStyleBackColor = false;
            this.deleteEditViewButton.Click += new System.EventHandler(this.deleteEditViewButton_Click);
            // 
            // newEditViewButton
            // 
            this.newEditViewButton.BackColor = System.Drawing.Color.RoyalBlue;
            this.newEditViewButton.Enabled = false;
            this.newEditViewButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.newEditViewButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.newEditViewButton.ForeColor = System.Drawing.SystemColors.Control;
            this.newEditViewButton.Location = new System.Drawing.Point(167, 27);
            this.newEditViewButton.Name = "newEditViewButton";
            this.newEditViewButton.Size = new System.Drawing.Size(23, 23);
            this.newEditViewButton.TabIndex = 10;
            this.newEditViewButton.Text = "+";
            this.newEditViewButton.UseVisualStyleBackColor = false;
            this.newEditViewButton.Click += new System.EventHandler(this.newEditViewButton_Click);
            // 
            // editViewComboBox
            // 
            this.editViewComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.editViewComboBox.Enabled = false;
            this.editViewComboBox.FormattingEnabled = true;
            this.editViewComboBox.Location = new System.Drawing.Point(46, 28);
            this.editViewComboBox.Name = "editViewComboBox";
            this.editViewComboBox.Size = new System.Drawing.Size(115, 21);
            this.editViewComboBox.TabIndex = 6;
            this.editViewComboBox.SelectedIndexChanged += new System.EventHandler(this.editViewComboBox_SelectedIndexChanged);
            // 
            // editViewTextBox
            // 
            this.editViewTextBox.Location = new System.Drawing.Point(46, 28);
            this.editViewTextBox.Name = "editViewTextBox";
            this.editViewTextBox.Size = new System.Drawing.Size(115, 20);
            this.editViewTextBox.TabIndex = 9;
            this.editViewTextBox.Visible = false;
            this.editViewTextBox.Leave += new System.EventHandler(this.editViewTextBox_Leave);

            //
            // label14
            //
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 31);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(34, 13);
            this.label14.TabIndex = 5;
            this.label14.Text = "Table";

            // 
            // editingFieldsGridView
            // 
            this.editingFieldsGridView.AllowUserToResizeRows = false;
            this.editingFieldsGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.editingFieldsGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.editingFieldsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.editingFieldsGridView.Enabled = false;
            this.editingFieldsGridView.Location = new System.Drawing.Point(3, 59);
            this.editingFieldsGridView.Name = "editingFieldsGridView";
            this.editingFieldsGridView.Size = new System.Drawing.Size(216, 167);
            this.editingFieldsGridView.TabIndex = 4;

            // 
            // allowFieldEditingCheckBox
            // 
            this.allowFieldEditingCheckBox.AutoSize = true;
            this.allowFieldEditingCheckBox.Location = new System.Drawing.Point(6, -1);
            this.allowFieldEditingCheckBox.Name = "allowFieldEditingCheckBox";
            this.allowFieldEditingCheckBox.Size = new System.Drawing.Size(111, 17);
            this.allowFieldEditingCheckBox.TabIndex = 3;
            this.allowFieldEditingCheckBox.Text = "Allow Field Editing";
            this.allowFieldEditingCheckBox.UseVisualStyleBackColor = true;
            this.allowFieldEditingCheckBox.CheckedChanged += new System.EventHandler(this.allowFieldEditingCheckBox_CheckedChanged);
            // 
            // EditingFieldsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.allowEditingGroupBox);
            this.Name = "EditingFieldsControl";
            this.Size = new System.Drawing.Size(222, 232);
            this.allowEditingGroupBox.ResumeLayout(false);
            this.allowEditingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editingFieldsGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox allowEditingGroupBox;
        private System.Windows.Forms.Button deleteEditViewButton;
        private System.Windows.Forms.Button newEditViewButton;
        private System.Windows.Forms.ComboBox editViewComboBox;
        private System.Windows.Forms.TextBox editViewTextBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.DataGridView editingFieldsGridView;
        private System.Windows.Forms.CheckBox allowFieldEditingCheckBox;
    }
}
