namespace Veltato.UI.Range
{
    partial class DateRange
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
            this.FromLabel = new System.Windows.Forms.Label();
            this.ToLabel = new System.Windows.Forms.Label();
            this.CopyButton = new System.Windows.Forms.Button();
            this.PickerFrom = new System.Windows.Forms.DateTimePicker();
            this.PickerTo = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // FromLabel
            // 
            this.FromLabel.AutoSize = true;
            this.FromLabel.Location = new System.Drawing.Point(-3, 4);
            this.FromLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.FromLabel.Name = "FromLabel";
            this.FromLabel.Size = new System.Drawing.Size(30, 13);
            this.FromLabel.TabIndex = 13;
            this.FromLabel.Text = "From";
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(250, 4);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(20, 13);
            this.ToLabel.TabIndex = 12;
            this.ToLabel.Text = "To";
            // 
            // CopyButton
            // 
            this.CopyButton.Location = new System.Drawing.Point(169, -1);
            this.CopyButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(75, 23);
            this.CopyButton.TabIndex = 15;
            this.CopyButton.Text = "Copy ->";
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            this.CopyButton.UseVisualStyleBackColor = true;
            // 
            // PickerFrom
            // 
            this.PickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.PickerFrom.Location = new System.Drawing.Point(33, 1);
            this.PickerFrom.Name = "PickerFrom";
            this.PickerFrom.Size = new System.Drawing.Size(130, 20);
            this.PickerFrom.TabIndex = 14;
            // 
            // PickerTo
            // 
            this.PickerTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.PickerTo.Location = new System.Drawing.Point(276, 1);
            this.PickerTo.Name = "PickerTo";
            this.PickerTo.Size = new System.Drawing.Size(130, 20);
            this.PickerTo.TabIndex = 16;
            // 
            // DateRange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PickerTo);
            this.Controls.Add(this.PickerFrom);
            this.Controls.Add(this.FromLabel);
            this.Controls.Add(this.ToLabel);
            this.Controls.Add(this.CopyButton);
            this.Name = "DateRange";
            this.Size = new System.Drawing.Size(406, 22);
            this.Resize += new System.EventHandler(this.DateRange_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label FromLabel;
        private System.Windows.Forms.Label ToLabel;
        private System.Windows.Forms.Button CopyButton;
        private System.Windows.Forms.DateTimePicker PickerFrom;
        private System.Windows.Forms.DateTimePicker PickerTo;
    }
}
