namespace BrataVio
{
    partial class frmPasswordInput
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPasswordInput));
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbInput = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.edtPassword = new System.Windows.Forms.TextBox();
            this.edtUser = new System.Windows.Forms.TextBox();
            this.gbWarning = new System.Windows.Forms.GroupBox();
            this.lblWarning = new System.Windows.Forms.TextBox();
            this.lblMoreInformation = new System.Windows.Forms.LinkLabel();
            this.gbComments = new System.Windows.Forms.GroupBox();
            this.edtComments = new System.Windows.Forms.TextBox();
            this.gbInput.SuspendLayout();
            this.gbWarning.SuspendLayout();
            this.gbComments.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(269, 143);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "&Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(350, 143);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gbInput
            // 
            this.gbInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbInput.Controls.Add(this.label2);
            this.gbInput.Controls.Add(this.label1);
            this.gbInput.Controls.Add(this.edtPassword);
            this.gbInput.Controls.Add(this.edtUser);
            this.gbInput.Location = new System.Drawing.Point(10, 68);
            this.gbInput.Name = "gbInput";
            this.gbInput.Size = new System.Drawing.Size(415, 65);
            this.gbInput.TabIndex = 2;
            this.gbInput.TabStop = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(224, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Password:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "UserName:";
            // 
            // edtPassword
            // 
            this.edtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.edtPassword.Location = new System.Drawing.Point(227, 34);
            this.edtPassword.Name = "edtPassword";
            this.edtPassword.PasswordChar = '#';
            this.edtPassword.Size = new System.Drawing.Size(182, 20);
            this.edtPassword.TabIndex = 1;
            // 
            // edtUser
            // 
            this.edtUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.edtUser.Location = new System.Drawing.Point(6, 34);
            this.edtUser.Name = "edtUser";
            this.edtUser.Size = new System.Drawing.Size(182, 20);
            this.edtUser.TabIndex = 0;
            // 
            // gbWarning
            // 
            this.gbWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbWarning.Controls.Add(this.lblWarning);
            this.gbWarning.Location = new System.Drawing.Point(10, 12);
            this.gbWarning.Name = "gbWarning";
            this.gbWarning.Size = new System.Drawing.Size(416, 54);
            this.gbWarning.TabIndex = 3;
            this.gbWarning.TabStop = false;
            // 
            // lblWarning
            // 
            this.lblWarning.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.lblWarning.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblWarning.Location = new System.Drawing.Point(8, 16);
            this.lblWarning.Multiline = true;
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.ReadOnly = true;
            this.lblWarning.Size = new System.Drawing.Size(401, 30);
            this.lblWarning.TabIndex = 0;
            this.lblWarning.Text = "Warning. Your system cannot access the database. Please contact your system administrator and ask that they enter a user logon and password below.";
            // 
            // lblMoreInformation
            // 
            this.lblMoreInformation.AutoSize = true;
            this.lblMoreInformation.Location = new System.Drawing.Point(21, 148);
            this.lblMoreInformation.Name = "lblMoreInformation";
            this.lblMoreInformation.Size = new System.Drawing.Size(86, 13);
            this.lblMoreInformation.TabIndex = 4;
            this.lblMoreInformation.TabStop = true;
            this.lblMoreInformation.Text = "More Information";
            this.lblMoreInformation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblMoreInformation_LinkClicked);
            // 
            // gbComments
            // 
            this.gbComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbComments.Controls.Add(this.edtComments);
            this.gbComments.Location = new System.Drawing.Point(10, 184);
            this.gbComments.Name = "gbComments";
            this.gbComments.Size = new System.Drawing.Size(415, 155);
            this.gbComments.TabIndex = 5;
            this.gbComments.TabStop = false;
            // 
            // edtComments
            // 
            this.edtComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.edtComments.Location = new System.Drawing.Point(6, 19);
            this.edtComments.Multiline = true;
            this.edtComments.Name = "edtComments";
            this.edtComments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.edtComments.Size = new System.Drawing.Size(403, 125);
            this.edtComments.TabIndex = 0;
            // 
            // frmPasswordInput
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(437, 351);
            this.ControlBox = false;
            this.Controls.Add(this.gbComments);
            this.Controls.Add(this.lblMoreInformation);
            this.Controls.Add(this.gbWarning);
            this.Controls.Add(this.gbInput);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPasswordInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Warning";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.frmPasswordInput_Shown);
            this.gbInput.ResumeLayout(false);
            this.gbInput.PerformLayout();
            this.gbWarning.ResumeLayout(false);
            this.gbWarning.PerformLayout();
            this.gbComments.ResumeLayout(false);
            this.gbComments.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox gbInput;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox edtPassword;
        private System.Windows.Forms.TextBox edtUser;
        private System.Windows.Forms.GroupBox gbWarning;
        private System.Windows.Forms.TextBox lblWarning;
        private System.Windows.Forms.LinkLabel lblMoreInformation;
        private System.Windows.Forms.GroupBox gbComments;
        private System.Windows.Forms.TextBox edtComments;
    }
}
