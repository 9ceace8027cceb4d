/*
 * Shows an "Allow Inserting" check box over a one-column grid of table names. SetSettings fills
 * both from saved settings and decrypts each ViewID; the check box then enables or disables the
 * grid, and the two properties read the state back. The grid starts disabled, so rows can be
 * edited only while inserting is allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LorraTo.Security;
using LorraTo.Settings;

namespace Altezo_Connect_V2.Controls
{
    /// <summary>
    /// The tables a connection allows inserting into, one a row, shown decrypted and handed back
    /// encrypted as PortalSetup.xml stores them.
    /// </summary>
    public class InsertViewsControl : UserControl
    {
        private GroupBox allowInsertingGroupBox;
        private CheckBox allowInsertingCheckBox;
        private DataGridView insertableViewsGridView;

        public bool AllowInserting
        {
            get { return this.allowInsertingCheckBox.Checked; }
        }

        /// <summary>
        /// Built from the grid on every read; blank rows are left out.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<InsertableView> InsertableViews
        {
            get
            {
                // Cells[0].Value is null on the grid's blank new-row line and on cleared cells,
                // and the null-conditional drops those before Trim can run. A cell holding "
                // Orders " comes back as the encryption of "Orders", in a new list on every read.
                return this.insertableViewsGridView.Rows.Cast<DataGridViewRow>()
                    .Where(row => !string.IsNullOrWhiteSpace(row.Cells[0].Value?.ToString()))
                    .Select(row => new InsertableView { ViewID = Encryptor.Encrypt(row.Cells[0].Value.ToString().Trim()) })
                    .ToList();
            }
        }

        public InsertViewsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null settings object (a new connection) leaves the grid empty and inserting off.
        /// </summary>
        public void SetSettings(WebConnectSettings settings)
        {
            if (settings != null)
            {
                // The grid is set here as well as in the handler because CheckedChanged does not
                // fire when the saved flag equals the current, unchecked state.
                this.insertableViewsGridView.Enabled = this.allowInsertingCheckBox.Checked = settings.AllowInserting;
                // Rows are appended to those already in the grid, so each call adds the saved
                // views again.
                foreach (var view in settings.InsertableViews)
                {
                    this.insertableViewsGridView.Rows.Add(view.ViewID.GetValue());
                }
            }
        }

        private void allowInsertingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.insertableViewsGridView.Enabled = this.allowInsertingCheckBox.Checked;
        }

        private void InitializeComponent()
        {
            this.allowInsertingGroupBox = new GroupBox();
            this.allowInsertingCheckBox = new CheckBox();
            this.insertableViewsGridView = new DataGridView();
            this.allowInsertingGroupBox.SuspendLayout();
            ((ISupportInitialize)this.insertableViewsGridView).BeginInit();
            this.SuspendLayout();
            // 
            // allowInsertingGroupBox
            // 
            this.allowInsertingGroupBox.Controls.Add(this.insertableViewsGridView);
            this.allowInsertingGroupBox.Controls.Add(this.allowInsertingCheckBox);
            this.allowInsertingGroupBox.Dock = DockStyle.Fill;
            this.allowInsertingGroupBox.Name = "allowInsertingGroupBox";
            this.allowInsertingGroupBox.TabStop = false;
            // 
            // allowInsertingCheckBox
            // 
            this.allowInsertingCheckBox.AutoSize = true;
            this.allowInsertingCheckBox.Location = new System.Drawing.Point(6, -1);
            this.allowInsertingCheckBox.Name = "allowInsertingCheckBox";
            this.allowInsertingCheckBox.TabIndex = 0;
            this.allowInsertingCheckBox.Text = "Allow Inserting";
            this.allowInsertingCheckBox.UseVisualStyleBackColor = true;
            this.allowInsertingCheckBox.CheckedChanged += new EventHandler(this.allowInsertingCheckBox_CheckedChanged);
            // 
            // insertableViewsGridView
            // 
            this.insertableViewsGridView.AllowUserToResizeRows = false;
            this.insertableViewsGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.insertableViewsGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.insertableViewsGridView.Columns.Add("Table", "Table");
            this.insertableViewsGridView.Enabled = false;
            this.insertableViewsGridView.Location = new System.Drawing.Point(3, 27);
            this.insertableViewsGridView.Name = "insertableViewsGridView";
            this.insertableViewsGridView.Size = new System.Drawing.Size(208, 199);
            this.insertableViewsGridView.TabIndex = 1;
            // 
            // InsertViewsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.allowInsertingGroupBox);
            this.Name = "InsertViewsControl";
            this.Size = new System.Drawing.Size(214, 232);
            this.allowInsertingGroupBox.ResumeLayout(false);
            this.allowInsertingGroupBox.PerformLayout();
            ((ISupportInitialize)this.insertableViewsGridView).EndInit();
            this.ResumeLayout(false);
        }
    }
}
