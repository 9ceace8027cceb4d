using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using OblaLor.N49Logger;

namespace OblaLor.ErrorHandler
{
    /// <summary>
    /// Shows an ExceptionInformation report and offers to send it by e-mail. The form opens
    /// collapsed, with the report text box cut off below the buttons.
    /// </summary>
    public class SendExceptionForm : Form
    {
        #region Member Fields

        /// <summary> String resource for the string to up for asking for a query </summary>
        const string USE_EMAIL_RESOURCE_ID = "USE_EMAIL";
        /// <summary> String resource for the string on how to query </summary>
        const string SEND_QUERY_RESOURCE_ID = "SEND_QUERY";
        /// <summary> The String path to the resources </summary>
        const string RESOURCE_PATH = "OblaLor.N49Logger.LoggerResource";
        /// <summary> How to show the error text </summary>
        const string cSHOWERROR = "View Contents of Error Report";
        /// <summary> How to hide the error text </summary>
        const string cHIDEERROR = "Hide Contents of Error Report";

        /// <summary>
        /// How the toggle is currently set
        /// </summary>
        private bool m_bErrorShown;
        /// <summary>
        /// The ExceptionInformation to log
        /// </summary>
        private ExceptionInformation m_info;

        /// <summary>
        /// textErrorReport starts at y 82, below the buttons, which end at 53 + 23 = 76. A form
        /// height of 76 + 23 + 5 = 104 hides the report and 82 + 158 + 25 = 265 shows it. The Shown
        /// handler sets the first height and the link toggles between the two, so moving these
        /// controls changes both heights.
        /// </summary>
        private TextBox textErrorReport;
        private Button btnSend;
        private Button btnClose;
        private LinkLabel linkErrorReport;
        private Label lblQuery;
        private Label lblError;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #endregion

        /// <summary>
        /// SendExceptionForm
        /// The Constructor for the SendExcetionForm
        /// </summary>
        /// <param name="info">The info to set</param>
        public SendExceptionForm(ExceptionInformation info)
        {
            //init all fields
            m_bErrorShown = false;
            // m_info must be set before SetTextboxText runs. InitializeComponent must run before
            // both setters, because they write to the controls it creates.
            m_info = info;
            //Initialize the form
            InitializeComponent();
            //Set the text
            SetLabelText();
            //Set the textbox to the additional information
            SetTextboxText();
        }

        /// <summary>
        /// SetTextboxText
        /// Sets the text of the error report box
        /// </summary>
        private void SetTextboxText()
        {
            // The report is exactly what ExceptionInformation.ToString returns. The box is
            // read-only, so the user cannot edit what is sent.
            textErrorReport.Text = m_info.ToString();
        }

        /// <summary>
        /// SetLabelText
        /// Sets the text on the Labels on the form
        /// </summary>
        private void SetLabelText()
        {
            // The label texts come from the LoggerResource resources in this form's assembly and
            // replace the "//" texts from the designer.
            string sTemp;

            //Get the resource Manager
            ResourceManager rtResManager = new ResourceManager(RESOURCE_PATH, this.GetType().Assembly);

            // The USE_EMAIL text goes to lblQuery, the second row at y 37. The SEND_QUERY text
            // below goes to lblError, the top row at y 9.
            sTemp = rtResManager.GetString(USE_EMAIL_RESOURCE_ID);
            //Set the label text
            lblQuery.Text = sTemp;

            sTemp = rtResManager.GetString(SEND_QUERY_RESOURCE_ID);
            //Set the label text
            lblError.Text = sTemp;
        }

        /// <summary>
        /// linkErrorReport_LinkClicked Event Handler
        /// When the link is clicked toggle the error report
        /// </summary>
        /// <param name="sender">N/A</param>
        /// <param name="e">N/A</param>
        private void linkErrorReport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //If the error is being shown
            if (m_bErrorShown)
            {
                //Set the link text
                linkErrorReport.Text = cSHOWERROR;
                //Set the new form size
                this.Height = btnClose.Bottom + btnClose.Height + 5;
            }
            else
            {
                //Set the link text
                linkErrorReport.Text = cHIDEERROR;
                //Set the new form size
                this.Height = textErrorReport.Top + textErrorReport.Height + 25;
            }
            //Toggle the member field
            m_bErrorShown = !m_bErrorShown;
        }

        /// <summary>
        /// btnClose_Click Event Handler
        /// When the close button is clicked close the form
        /// </summary>
        /// <param name="sender">N/A</param>
        /// <param name="e">N/A</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            //Close the form
            this.Close();
        }

        /// <summary>
        /// btnSend_Click Event Handler
        /// When the send button is clicked send the e-mail to the clients
        /// </summary>
        /// <param name="sender">N/A</param>
        /// <param name="e">N/A</param>
        private void btnSend_Click(object sender, EventArgs e)
        {
            //If outlook is installed
            if (Logger.GetInstance().IsOutlookInstalled())
            {
                //Create a new sender
                IBridgeSender bridgeSender = new SenderMAPI();
                //Send the log
                bridgeSender.SendLog(m_info);
                //Close the form
                this.Close();
            }
            else
            {
                //Tell the user the e-mail cannot be sent
                MessageBox.Show("Outlook not installed, unable to send error through e-mail");
            }
        }

        /// <summary>
        /// This function is to set the Height of the form when it is shown. Since the textbox has not 
        /// been initilized this code cannot be placed in the constructor.
        /// </summary>
        /// <param name="sender">N/A</param>
        /// <param name="e">N/A</param>
        private void SendExceptionForm_Shown(object sender, EventArgs e)
        {
            //Set the new form size
            this.Height = btnClose.Bottom + btnClose.Height + 5;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this form, so only base.Dispose releases the
            // controls.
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SendExceptionForm));
            this.textErrorReport = new TextBox();
            this.btnSend = new Button();
            this.btnClose = new Button();
            this.linkErrorReport = new LinkLabel();
            this.lblQuery = new Label();
            this.lblError = new Label();
            this.SuspendLayout();
            // 
            // textErrorReport
            // 
            this.textErrorReport.Location = new Point(15, 82);
            this.textErrorReport.Multiline = true;
            this.textErrorReport.Name = "textErrorReport";
            this.textErrorReport.ReadOnly = true;
            this.textErrorReport.ScrollBars = ScrollBars.Both;
            this.textErrorReport.Size = new Size(374, 158);
            this.textErrorReport.TabIndex = 0;
            // 
            // btnSend
            // 
            this.btnSend.Location = new Point(314, 53);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(75, 23);
            this.btnSend.TabIndex = 1;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new Point(233, 53);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // linkErrorReport
            // 
            this.linkErrorReport.AutoSize = true;
            this.linkErrorReport.Location = new Point(242, 37);
            this.linkErrorReport.Name = "linkErrorReport";
            this.linkErrorReport.Size = new Size(147, 13);
            this.linkErrorReport.TabIndex = 3;
            this.linkErrorReport.TabStop = true;
            this.linkErrorReport.Text = cSHOWERROR;
            this.linkErrorReport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkErrorReport_LinkClicked);
            // 
            // lblQuery
            // 
            this.lblQuery.AutoSize = true;
            this.lblQuery.Location = new Point(12, 37);
            this.lblQuery.Name = "lblQuery";
            this.lblQuery.Size = new Size(17, 13);
            this.lblQuery.TabIndex = 4;
            this.lblQuery.Text = "//";
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.Location = new Point(12, 9);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(17, 13);
            this.lblError.TabIndex = 5;
            this.lblError.Text = "//";
            // 
            // SendExceptionForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(398, 80);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.lblQuery);
            this.Controls.Add(this.linkErrorReport);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.textErrorReport);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendExceptionForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Shown += new EventHandler(this.SendExceptionForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
