namespace Veltato.UI.Range
{
    partial class SearcherTextRange2018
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
            this.FromTextBox = new System.Windows.Forms.TextBox();
            this.CopyButton = new System.Windows.Forms.Button();
            this.ToLabel = new System.Windows.Forms.Label();
            this.ToTextBox = new System.Windows.Forms.TextBox();
            this.ToSearcher = new System.Windows.Forms.Button();
            this.FromSearcher = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // FromLabel
            // 
            this.FromLabel.AutoSize = true;
            this.FromLabel.Location = new System.Drawing.Point(-3, 4);
            this.FromLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.FromLabel.Name = "FromLabel";
            this.FromLabel.Size = new System.Drawing.Size(30, 13);
            this.FromLabel.TabIndex = 7;
            this.FromLabel.Text = "From";
            // 
            // FromTextBox
            // 
            this.FromTextBox.Location = new System.Drawing.Point(33, 1);
            this.FromTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.FromTextBox.Name = "FromTextBox";
            this.FromTextBox.Size = new System.Drawing.Size(100, 20);
            this.FromTextBox.TabIndex = 8;
            // 
            // CopyButton
            // 
            this.CopyButton.Location = new System.Drawing.Point(169, -1);
            this.CopyButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(75, 23);
            this.CopyButton.TabIndex = 10;
            this.CopyButton.Text = "Copy ->";
            this.CopyButton.UseVisualStyleBackColor = true;
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(250, 4);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(20, 13);
            this.ToLabel.TabIndex = 11;
            this.ToLabel.Text = "To";
            // 
            // ToTextBox
            // 
            this.ToTextBox.Location = new System.Drawing.Point(276, 1);
            this.ToTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ToTextBox.Name = "ToTextBox";
            this.ToTextBox.Size = new System.Drawing.Size(100, 20);
            this.ToTextBox.TabIndex = 12;
            this.ToTextBox.Text = "ZZZZZZZZZ";
            // 
            // ToSearcher
            // 
            this.ToSearcher.BackgroundImage = global::Veltato.UI.Properties.Resources.finder2018;
            this.ToSearcher.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ToSearcher.Location = new System.Drawing.Point(382, -1);
            this.ToSearcher.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.ToSearcher.Name = "ToSearcher";
            this.ToSearcher.Size = new System.Drawing.Size(24, 23);
            this.ToSearcher.TabIndex = 13;
            this.ToSearcher.UseVisualStyleBackColor = true;
            this.ToSearcher.Click += new System.EventHandler(this.ToSearcher_Click);
            // 
            // FromSearcher
            // 
            this.FromSearcher.BackgroundImage = global::Veltato.UI.Properties.Resources.finder2018;
            this.FromSearcher.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.FromSearcher.Location = new System.Drawing.Point(139, -1);
            this.FromSearcher.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.FromSearcher.Name = "FromSearcher";
            this.FromSearcher.Size = new System.Drawing.Size(24, 23);
            this.FromSearcher.TabIndex = 9;
            this.FromSearcher.UseVisualStyleBackColor = true;
            this.FromSearcher.Click += new System.EventHandler(this.FromSearcher_Click);
            // 
            // SearcherTextRange2018
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ToSearcher);
            this.Controls.Add(this.ToTextBox);
            this.Controls.Add(this.ToLabel);
            this.Controls.Add(this.CopyButton);
            this.Controls.Add(this.FromSearcher);
            this.Controls.Add(this.FromTextBox);
            this.Controls.Add(this.FromLabel);
            this.Name = "SearcherTextRange2018";
            this.Size = new System.Drawing.Size(406, 22);
            this.Load += new System.EventHandler(this.SearcherTextRange2018_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label FromLabel;
        private System.Windows.Forms.TextBox FromTextBox;
        private System.Windows.Forms.Button FromSearcher;
        private System.Windows.Forms.Button CopyButton;
        private System.Windows.Forms.Label ToLabel;
        private System.Windows.Forms.TextBox ToTextBox;
        private System.Windows.Forms.Button ToSearcher;
    }
}
