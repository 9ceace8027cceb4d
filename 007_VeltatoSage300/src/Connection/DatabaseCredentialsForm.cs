/*
 * Asks for a database user name and password after a connection failure, with error details shown
 * in a collapsible box. The form opens at a shorter height that hides the details box, and the
 * link toggles between the two heights worked out in the constructor. Save stores the typed
 * credentials and retries the connection. On success the dialog ends with OK. On failure the
 * details box shows the exception and the connection string, and the dialog stays open. Every
 * connection string shown has the stored password replaced by asterisks.
 */
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Connection;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Veltato.Sage300.Connection
{
    public partial class DatabaseCredentialsForm : Form
    {
        int hideDetailsHeight;
        int showDetailsHeight;

        public DatabaseCredentialsForm(string connectionString, string error = "No Error Info")
        {
            InitializeComponent();
            Rectangle clientRectangle = this.RectangleToScreen(this.ClientRectangle);
            // The gap between the client area's screen top and the form's top is the title bar
            // plus border. It is added because Height covers the whole window, not just the client
            // area.
            int titleHeight = clientRectangle.Top - this.Top;
            // Set the form height to fit into just the information.
            this.Height = hideDetailsHeight = btnSave.Top + btnSave.Height + btnSave.Margin.Bottom + titleHeight + 10;
            // With a 30 pixel title height and the default margin of 3, the hidden height is
            // 143+23+3+30+10=209 and the shown height is 184+155+3+30=372.
            showDetailsHeight = gbComments.Top + gbComments.Height + gbComments.Margin.Bottom + titleHeight;

            edtComments.Text = "Error:" + error + "\r\n\r\nConnection String: " + MaskConnectionStringPassword(connectionString);
        }

        private void lblMoreInformation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only an exact match with the details height collapses the form; any other height
            // expands it.
            if (this.Height == showDetailsHeight)
            {
                this.Height = hideDetailsHeight;
            }
            else
            {
                this.Height = showDetailsHeight;
            }
        }

        /// <summary>
        /// Every occurrence of the stored password becomes the same number of asterisks, so "abc"
        /// becomes "***". Without stored credentials the string is returned unchanged.
        /// </summary>
        private string MaskConnectionStringPassword(string connectionString)
        {
            string workingString = connectionString;
            if (ConnectionBuilder.HasStoredCredentials())
            {
                string password = ConnectionBuilder.GetPassword();
                string maskPassword = new string('*', password.Length);
                workingString = workingString.Replace(password, maskPassword);
            }
            return workingString;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The credentials are stored before the attempt, and this method does not undo them if
            // the attempt fails.
            ConnectionBuilder.SetStoredCredentials(edtUser.Text, edtPassword.Text);
            IDbConnection conn = null;
            ConnectionBuilder builder = null;
            try
            {
                builder = ConnectionBuilder.GetConnectionBuilder(new Sage300ConnectionInfo());
                conn = Sage300Session.GetIDbConnection(true);
                // This is reached only when both calls above return without throwing.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                edtComments.Text = "Error:" + ex.ToString();
                // The builder is still null if GetConnectionBuilder threw, so only the exception
                // text is shown then.
                if (builder != null)
                    edtComments.Text += "\r\n\r\nConnection String: " + MaskConnectionStringPassword(builder.GetConnectionString());

                MessageBox.Show("Connection failed.");
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
