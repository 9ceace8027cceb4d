namespace Veltato.UI.Searcher
{
    partial class SearcherTextBox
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
            this.SearcherButton = new System.Windows.Forms.Button();
            this.DataTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // SearcherButton
            // 
            this.SearcherButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.SearcherButton.BackgroundImage = global::Veltato.UI.Properties.Resources.Search_4;
            this.SearcherButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.SearcherButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SearcherButton.Location = new System.Drawing.Point(147, 0);
            this.SearcherButton.Margin = new System.Windows.Forms.Padding(0);
            this.SearcherButton.Name = "SearcherButton";
            this.SearcherButton.Size = new System.Drawing.Size(22, 20);
            this.SearcherButton.TabIndex = 3;
            this.SearcherButton.UseVisualStyleBackColor = true;
            this.SearcherButton.Click += new System.EventHandler(this.SearcherButton_Click);
            // 
            // DataTextBox
            // 
            this.DataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.DataTextBox.Location = new System.Drawing.Point(0, 0);
            this.DataTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.DataTextBox.Name = "DataTextBox";
            this.DataTextBox.Size = new System.Drawing.Size(144, 20);
            this.DataTextBox.TabIndex = 2;
            this.DataTextBox.TextChanged += new System.EventHandler(this.DataTextBox_TextChanged);
            this.DataTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataTextBox_KeyDown);
            // 
            // SearcherTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SearcherButton);
            this.Controls.Add(this.DataTextBox);
            this.MaximumSize = new System.Drawing.Size(1920, 20);
            this.Name = "SearcherTextBox";
            this.Size = new System.Drawing.Size(169, 20);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.Button SearcherButton;
        private System.Windows.Forms.TextBox DataTextBox;
    }
}
