/*
 * Shows a fixed dialog with a caption and a short message; the detail appears only while the
 * pointer rests on the message. OK, or the Enter key, closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace Veltato.UI.Forms
{
    /// <summary>
    /// A message box that shows the short message and carries the detail (such as the full error
    /// text) as the message's tool tip.
    /// </summary>
    public class ToolTipMessageBox : Form
    {
        private Label labelMessage;
        private Button ButtonOK;
        private ToolTip toolTipDetail;

        private System.ComponentModel.IContainer components = null;

        public ToolTipMessageBox(string message, string caption, string detail)
        {
            InitializeComponent();
            this.Text = caption;
            this.labelMessage.Text = message;
            this.toolTipDetail.SetToolTip(this.labelMessage, detail);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tool tip is created in components, so Dispose releases it together with the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelMessage = new System.Windows.Forms.Label();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.toolTipDetail = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(300, 60);
            this.labelMessage.TabIndex = 1;
            // 
            // ButtonOK
            // 
            this.ButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOK.Location = new System.Drawing.Point(237, 81);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(75, 23);
            this.ButtonOK.TabIndex = 0;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            // 
            // ToolTipMessageBox
            // 
            this.AcceptButton = this.ButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 116);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToolTipMessageBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
