using Veltato.Sage300.Properties;
using System.Windows.Forms;

namespace Veltato.Sage300.UI.DataGridViews
{
    public partial class FinderTextBox
    {
        /// Required designer variable.
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox DataTextBox;
        protected System.Windows.Forms.Button FinderButton;

        /// Clean up any resources being used.
        /// true if managed resources should be disposed; otherwise, false.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.DataTextBox = new System.Windows.Forms.TextBox();
            this.FinderButton = new Button();

            this.SuspendLayout();

            #region DataTextBox
            this.DataTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.DataTextBox.Location = new System.Drawing.Point(0, 0);
            this.DataTextBox.Margin = new Padding(0, 0, 3, 0);
            this.DataTextBox.Name = "DataTextBox";
            this.DataTextBox.Size = new System.Drawing.Size(144, 20);
            this.DataTextBox.TabIndex = 0;
            this.DataTextBox.KeyDown += DataTextBox_KeyDown;
            #endregion

            #region FinderButton
            this.FinderButton.Anchor = AnchorStyles.Right;
            this.FinderButton.BackgroundImage = Resources.Search_4;
            this.FinderButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.FinderButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FinderButton.Location = new System.Drawing.Point(147, 0);
            this.FinderButton.Margin = new System.Windows.Forms.Padding(0);
            this.FinderButton.Name = "FinderButton";
            this.FinderButton.Size = new System.Drawing.Size(22, 20);
            this.FinderButton.TabIndex = 1;
            this.FinderButton.UseVisualStyleBackColor = true;
            this.FinderButton.Click += FinderButton_Click;
            #endregion

            #region This
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FinderButton);
            this.Controls.Add(this.DataTextBox);
            this.MaximumSize = new System.Drawing.Size(1920, 20);
            this.Name = "FinderTextBox";
            this.Size = new System.Drawing.Size(169, 20);
            #endregion
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
