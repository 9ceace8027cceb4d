/*
 * Shows a combined list of warnings and errors in a read-only grid, with the full text of the
 * selected item in a textbox below it. The constructor merges both lists into one list, binds it
 * through a BindingSource to a single Error column, and shows the first item's text. Clicking a
 * cell then shows the current item's text. Formatting turns line breaks into spaces only in the
 * grid, so the textbox keeps the original layout. InitializeComponent must run first, because
 * every later step uses the controls it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OblaLor.ErrorHandler
{
    public class frmErrorForm : Form
    {
        protected BindingSource mbsErrors;
        protected Button btnClose;
        protected TextBox txtErrorText;
        protected DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        protected DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        public DataGridView gridErrors;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        protected IContainer components = null;

        public frmErrorForm(List<N49Error> Warnings, List<N49Error> Errors)
        {
            InitializeComponent();

            // Warnings are added before errors, so they come first in the grid. List.AddRange
            // throws if either list is null.
            List<N49Error> Errs = new List<N49Error>();
            Errs.AddRange(Warnings);
            Errs.AddRange(Errors);

            mbsErrors = new BindingSource();
            mbsErrors.DataSource = Errs;

            // With auto-generation on, the grid would add a column for each public property, Title
            // included. Turning it off leaves only the column added below.
            gridErrors.AutoGenerateColumns = false;

            DataGridViewColumn newColumn = new DataGridViewTextBoxColumn();

            newColumn.HeaderText = "Error";
            newColumn.Name = "Error";
            // Binds the column to the Error property of each N49Error.
            newColumn.DataPropertyName = "Error";

            gridErrors.Columns.Add(newColumn);
            gridErrors.DataSource = mbsErrors;

            //if error is not empty set textbox to display that error text
            if (mbsErrors.Current != null)
            {
                // Current is null only when both lists are empty, and then the textbox stays
                // blank.
                txtErrorText.Text = ((N49Error)(mbsErrors.Current)).Error;
            }

            //add event to grid
            gridErrors.CellClick += new DataGridViewCellEventHandler(gridErrors_CellClick);
        }

        /// <summary>
        /// Sets the text of the close button for this form
        /// </summary>
        /// <param name="newText">The new close button text</param>
        public void SetCloseButtonText(string newText)
        {
            btnClose.Text = newText;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This will allow the user to click on any row in the grid of errors
        /// and the error text will be displayed on the text box at the bottom 
        /// of the form.
        /// </summary>
        /// <param name="sender">The grid that was clicked</param>
        /// <param name="e">The clicked cell's arguments</param>
        private void gridErrors_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A full-row click moves the BindingSource's current item to the clicked row, so this
            // reads that row's item.
            if (mbsErrors.Current != null)
            {
                txtErrorText.Text = ((N49Error)(mbsErrors.Current)).Error;
            }
        }

        private void gridErrors_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            string foreString;

            foreString = e.Value.ToString();

            // A message such as "Error: x\r\nSource: y" becomes "Error: x  Source: y" in its
            // one-line cell. The bound N49Error itself is not changed.
            foreString = foreString.Replace("\r\n", "  ");

            e.Value = foreString;
        }

        private void frmErrorForm_Load(object sender, EventArgs e)
        {
            this.BringToFront();
        }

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

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmErrorForm));
            this.gridErrors = new DataGridView();
            this.txtErrorText = new TextBox();
            this.btnClose = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.gridErrors)).BeginInit();
            this.SuspendLayout();
            // 
            // gridErrors
            // 
            this.gridErrors.AllowUserToAddRows = false;
            this.gridErrors.AllowUserToDeleteRows = false;
            this.gridErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridErrors.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gridErrors.BackgroundColor = SystemColors.ControlLightLight;
            this.gridErrors.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridErrors.Location = new Point(12, 11);
            this.gridErrors.MultiSelect = false;
            this.gridErrors.Name = "gridErrors";
            this.gridErrors.ReadOnly = true;
            this.gridErrors.RowHeadersVisible = false;
            this.gridErrors.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridErrors.Size = new Size(378, 120);
            this.gridErrors.TabIndex = 1;
            this.gridErrors.CellFormatting += new DataGridViewCellFormattingEventHandler(this.gridErrors_CellFormatting);
            // 
            // txtErrorText
            // 
            this.txtErrorText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtErrorText.Location = new Point(12, 137);
            this.txtErrorText.Multiline = true;
            this.txtErrorText.Name = "txtErrorText";
            this.txtErrorText.ReadOnly = true;
            this.txtErrorText.Size = new Size(380, 91);
            this.txtErrorText.TabIndex = 2;
            this.txtErrorText.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(317, 239);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.FillWeight = 20F;
            this.dataGridViewTextBoxColumn1.HeaderText = "#";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Width = 20;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.FillWeight = 200F;
            this.dataGridViewTextBoxColumn2.HeaderText = "Error";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // frmErrorForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(402, 269);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtErrorText);
            this.Controls.Add(this.gridErrors);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(410, 295);
            this.Name = "frmErrorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Errors";
            this.TopMost = true;
            this.Load += new EventHandler(this.frmErrorForm_Load);
            ((ISupportInitialize)(this.gridErrors)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
