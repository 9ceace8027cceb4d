namespace Altezo_Connect_V2
{
    partial class ODBCConnectionControl
    {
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.webstoreTabPage = new System.Windows.Forms.TabPage();
            this.flushButton = new System.Windows.Forms.Button();
            this.odbcProfileInfo = new System.Windows.Forms.PictureBox();
            this.websiteTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.connectionNameTextBox = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.dsnTabPage = new System.Windows.Forms.TabPage();
            this.odbcDSNInfo = new System.Windows.Forms.PictureBox();
            this.odbcDsnTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.parametersTabPage = new System.Windows.Forms.TabPage();
            this.odbcParametersInfo = new System.Windows.Forms.PictureBox();
            this.parametersDataGridView = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.customzationTabPage = new System.Windows.Forms.TabPage();
            this.insertViewsControl1 = new Altezo_Connect_V2.Controls.InsertViewsControl();
            this.editingFieldsControl1 = new Altezo_Connect_V2.Controls.EditingFieldsControl();
            this.customerPortalTabPage = new System.Windows.Forms.TabPage();
            this.tabControl1.SuspendLayout();
            this.webstoreTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.odbcProfileInfo)).BeginInit();
            this.dsnTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.odbcDSNInfo)).BeginInit();
            this.parametersTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.odbcParametersInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parametersDataGridView)).BeginInit();
            this.customzationTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.webstoreTabPage);
            this.tabControl1.Controls.Add(this.dsnTabPage);
            this.tabControl1.Controls.Add(this.parametersTabPage);
            this.tabControl1.Controls.Add(this.customzationTabPage);
            this.tabControl1.Controls.Add(this.customerPortalTabPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(495, 271);
            this.tabControl1.TabIndex = 0;
            // 
            // webstoreTabPage
            // 
            this.webstoreTabPage.Controls.Add(this.flushButton);
            this.webstoreTabPage.Controls.Add(this.odbcProfileInfo);
            this.webstoreTabPage.Controls.Add(this.websiteTextBox);
            this.webstoreTabPage.Controls.Add(this.label12);
            this.webstoreTabPage.Controls.Add(this.connectionNameTextBox);
            this.webstoreTabPage.Controls.Add(this.label13);
            this.webstoreTabPage.Location = new System.Drawing.Point(4, 23);
            this.webstoreTabPage.Name = "webstoreTabPage";
            this.webstoreTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.webstoreTabPage.Size = new System.Drawing.Size(487, 244);
            this.webstoreTabPage.TabIndex = 0;
            this.webstoreTabPage.Text = "Profile";
            this.webstoreTabPage.UseVisualStyleBackColor = true;
            // 
            // flushButton
            // 
            this.flushButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.flushButton.Location = new System.Drawing.Point(406, 38);
            this.flushButton.Name = "flushButton";
            this.flushButton.Size = new System.Drawing.Size(75, 23);
            this.flushButton.TabIndex = 18;
            this.flushButton.Text = "Flush";
            this.flushButton.UseVisualStyleBackColor = true;
            this.flushButton.Click += new System.EventHandler(this.flushButton_Click);
            // 
            // odbcProfileInfo
            // 
            this.odbcProfileInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.odbcProfileInfo.Image = global::Altezo_Connect_V2.Properties.Resources.help;
            this.odbcProfileInfo.Location = new System.Drawing.Point(460, 220);
            this.odbcProfileInfo.Name = "odbcProfileInfo";
            this.odbcProfileInfo.Size = new System.Drawing.Size(24, 24);
            this.odbcProfileInfo.TabIndex = 17;
            this.odbcProfileInfo.TabStop = false;
            this.odbcProfileInfo.Visible = false;
            // 
            // websiteTextBox
            // 
            this.websiteTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.websiteTextBox.Location = new System.Drawing.Point(131, 39);
            this.websiteTextBox.Name = "websiteTextBox";
            this.websiteTextBox.Size = new System.Drawing.Size(269, 22);
            this.websiteTextBox.TabIndex = 15;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 42);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(56, 14);
            this.label12.TabIndex = 14;
            this.label12.Text = "Website:";
            // 
            // connectionNameTextBox
            // 
            this.connectionNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.connectionNameTextBox.Location = new System.Drawing.Point(131, 11);
            this.connectionNameTextBox.Name = "connectionNameTextBox";
            this.connectionNameTextBox.Size = new System.Drawing.Size(350, 22);
            this.connectionNameTextBox.TabIndex = 13;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 14);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(108, 14);
            this.label13.TabIndex = 12;
            this.label13.Text = "Connection Name:";
            // 
            // dsnTabPage
            // 
            this.dsnTabPage.Controls.Add(this.odbcDSNInfo);
            this.dsnTabPage.Controls.Add(this.odbcDsnTextBox);
            this.dsnTabPage.Controls.Add(this.label1);
            this.dsnTabPage.Location = new System.Drawing.Point(4, 23);
            this.dsnTabPage.Name = "dsnTabPage";
            this.dsnTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.dsnTabPage.Size = new System.Drawing.Size(487, 244);
            this.dsnTabPage.TabIndex = 1;
            this.dsnTabPage.Text = "DSN";
            this.dsnTabPage.UseVisualStyleBackColor = true;
            // 
            // odbcDSNInfo
            // 
            this.odbcDSNInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.odbcDSNInfo.Image = global::Altezo_Connect_V2.Properties.Resources.help;
            this.odbcDSNInfo.Location = new System.Drawing.Point(-6620, -3884);
            this.odbcDSNInfo.Name = "odbcDSNInfo";
            this.odbcDSNInfo.Size = new System.Drawing.Size(24, 24);
            this.odbcDSNInfo.TabIndex = 16;
            this.odbcDSNInfo.TabStop = false;
            // 
            // odbcDsnTextBox
            // 
            this.odbcDsnTextBox.Location = new System.Drawing.Point(54, 11);
            this.odbcDsnTextBox.Name = "odbcDsnTextBox";
            this.odbcDsnTextBox.Size = new System.Drawing.Size(130, 22);
            this.odbcDsnTextBox.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 14);
            this.label1.TabIndex = 14;
            this.label1.Text = "Name:";
            // 
            // parametersTabPage
            // 
            this.parametersTabPage.Controls.Add(this.odbcParametersInfo);
            this.parametersTabPage.Controls.Add(this.parametersDataGridView);
            this.parametersTabPage.Location = new System.Drawing.Point(4, 23);
            this.parametersTabPage.Name = "parametersTabPage";
            this.parametersTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.parametersTabPage.Size = new System.Drawing.Size(487, 244);
            this.parametersTabPage.TabIndex = 2;
            this.parametersTabPage.Text = "Parameters";
            this.parametersTabPage.UseVisualStyleBackColor = true;
            // 
            // odbcParametersInfo
            // 
            this.odbcParametersInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.odbcParametersInfo.Image = global::Altezo_Connect_V2.Properties.Resources.help;
            this.odbcParametersInfo.Location = new System.Drawing.Point(-6620, -3884);
            this.odbcParametersInfo.Name = "odbcParametersInfo";
            this.odbcParametersInfo.Size = new System.Drawing.Size(24, 24);
            this.odbcParametersInfo.TabIndex = 19;
            this.odbcParametersInfo.TabStop = false;
            // 
            // parametersDataGridView
            // 
            this.parametersDataGridView.AllowUserToResizeRows = false;
            this.parametersDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.parametersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.parametersDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.parametersDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parametersDataGridView.Location = new System.Drawing.Point(3, 3);
            this.parametersDataGridView.Name = "parametersDataGridView";
            this.parametersDataGridView.RowHeadersVisible = false;
            this.parametersDataGridView.Size = new System.Drawing.Size(481, 238);
            this.parametersDataGridView.TabIndex = 0;
            this.parametersDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.parametersDataGridView_CellFormatting);
            this.parametersDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.parametersDataGridView_CellValidating);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Name";
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Value";
            this.Column2.Name = "Column2";
            // 
            // customzationTabPage
            // 
            this.customzationTabPage.Controls.Add(this.insertViewsControl1);
            this.customzationTabPage.Controls.Add(this.editingFieldsControl1);
            this.customzationTabPage.Location = new System.Drawing.Point(4, 23);
            this.customzationTabPage.Name = "customzationTabPage";
            this.customzationTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.customzationTabPage.Size = new System.Drawing.Size(487, 244);
            this.customzationTabPage.TabIndex = 4;
            this.customzationTabPage.Text = "Customizations";
            this.customzationTabPage.UseVisualStyleBackColor = true;
            // 
            // insertViewsControl1
            // 
            this.insertViewsControl1.Location = new System.Drawing.Point(267, 3);
            this.insertViewsControl1.Name = "insertViewsControl1";
            this.insertViewsControl1.Size = new System.Drawing.Size(214, 232);
            this.insertViewsControl1.TabIndex = 1;
            // 
            // editingFieldsControl1
            // 
            this.editingFieldsControl1.Location = new System.Drawing.Point(6, 3);
            this.editingFieldsControl1.Name = "editingFieldsControl1";
            this.editingFieldsControl1.Size = new System.Drawing.Size(255, 232);
            this.editingFieldsControl1.TabIndex = 0;
            // 
            // customerPortalTabPage
            // 
            this.customerPortalTabPage.Location = new System.Drawing.Point(4, 23);
            this.customerPortalTabPage.Name = "customerPortalTabPage";
            this.customerPortalTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.customerPortalTabPage.Size = new System.Drawing.Size(487, 244);
            this.customerPortalTabPage.TabIndex = 3;
            this.customerPortalTabPage.Text = "Customer Portal";
            this.customerPortalTabPage.UseVisualStyleBackColor = true;
            // 
            // ODBCConnectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "ODBCConnectionControl";
            this.Size = new System.Drawing.Size(495, 271);
            this.tabControl1.ResumeLayout(false);
            this.webstoreTabPage.ResumeLayout(false);
            this.webstoreTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.odbcProfileInfo)).EndInit();
            this.dsnTabPage.ResumeLayout(false);
            this.dsnTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.odbcDSNInfo)).EndInit();
            this.parametersTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.odbcParametersInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parametersDataGridView)).EndInit();
            this.customzationTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage webstoreTabPage;
        private System.Windows.Forms.TabPage dsnTabPage;
        private System.Windows.Forms.TabPage parametersTabPage;
        private System.Windows.Forms.TextBox websiteTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox connectionNameTextBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox odbcDsnTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView parametersDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.TabPage customerPortalTabPage;
        private System.Windows.Forms.PictureBox odbcProfileInfo;
        private System.Windows.Forms.PictureBox odbcDSNInfo;
        private System.Windows.Forms.PictureBox odbcParametersInfo;
        private System.Windows.Forms.TabPage customzationTabPage;
        private Controls.InsertViewsControl insertViewsControl1;
        private Controls.EditingFieldsControl editingFieldsControl1;
        private System.Windows.Forms.Button flushButton;
    }
}
