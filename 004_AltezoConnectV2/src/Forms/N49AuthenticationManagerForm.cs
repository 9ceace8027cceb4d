/*
 * Loads the N49Login table's users into a read-only, single-select grid when the form opens,
 * through one N49Login built from the connection settings. Generate fills the password box with a
 * random string. Reset Password copies the selected row's ID and the box's text into a new
 * N49Login, passes it to ChangePassword on the loaded one and reports the boolean result.
 */
using System;
using System.Windows.Forms;
using LorraTo.Authentication;
using LorraTo.Settings;

namespace Altezo_Connect_V2.Forms
{
    /// <summary>
    /// Lists the portal users of a connection's database and resets the password of the one
    /// selected, to a typed or a generated password.
    /// </summary>
    public class N49AuthenticationManagerForm : Form
    {
        private readonly N49Login login;
        private DataGridView usersDataGridView;
        private TextBox passwordTextBox;
        private Button generateButton;
        private Button resetPasswordButton;

        public N49AuthenticationManagerForm(ConnectDatabaseSettings settings)
        {
            InitializeComponent();
            login = new N49Login(settings);
            usersDataGridView.DataSource = login.ExecuteReader("SELECT [ID], [Login1], [Login2], [Login3], [Login4], [Email], [Type] FROM [N49Login]");
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            passwordTextBox.Text = N49Login.GenerateRandomString();
        }

        private void resetPasswordButton_Click(object sender, EventArgs e)
        {
            // With no current row, for example when the table is empty, the click does nothing.
            // The "ID" cell name comes from the column alias in the constructor's SELECT.
            if (usersDataGridView.CurrentRow == null)
                return;

            // An empty password is refused by ChangePassword, which then returns false.
            var account = new N49Login
            {
                ID = Convert.ToInt32(usersDataGridView.CurrentRow.Cells["ID"].Value),
                Password = passwordTextBox.Text
            };
            MessageBox.Show(login.ChangePassword(account) ? "Password reset." : "Unable to reset the password.");
        }

        private void InitializeComponent()
        {
            this.usersDataGridView = new DataGridView();
            this.passwordTextBox = new TextBox();
            this.generateButton = new Button();
            this.resetPasswordButton = new Button();
            ((System.ComponentModel.ISupportInitialize)this.usersDataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // usersDataGridView
            // 
            this.usersDataGridView.AllowUserToAddRows = false;
            this.usersDataGridView.AllowUserToDeleteRows = false;
            this.usersDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.usersDataGridView.Location = new System.Drawing.Point(12, 12);
            this.usersDataGridView.MultiSelect = false;
            this.usersDataGridView.Name = "usersDataGridView";
            this.usersDataGridView.ReadOnly = true;
            this.usersDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.usersDataGridView.Size = new System.Drawing.Size(560, 260);
            this.usersDataGridView.TabIndex = 0;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.passwordTextBox.Location = new System.Drawing.Point(12, 284);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(200, 22);
            this.passwordTextBox.TabIndex = 1;
            // 
            // generateButton
            // 
            this.generateButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.generateButton.Location = new System.Drawing.Point(218, 283);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(90, 24);
            this.generateButton.TabIndex = 2;
            this.generateButton.Text = "&Generate";
            this.generateButton.Click += new EventHandler(this.generateButton_Click);
            // 
            // resetPasswordButton
            // 
            this.resetPasswordButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.resetPasswordButton.Location = new System.Drawing.Point(314, 283);
            this.resetPasswordButton.Name = "resetPasswordButton";
            this.resetPasswordButton.Size = new System.Drawing.Size(120, 24);
            this.resetPasswordButton.TabIndex = 3;
            this.resetPasswordButton.Text = "&Reset Password";
            this.resetPasswordButton.Click += new EventHandler(this.resetPasswordButton_Click);
            // 
            // N49AuthenticationManagerForm
            // 
            this.ClientSize = new System.Drawing.Size(584, 318);
            this.Controls.Add(this.resetPasswordButton);
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.usersDataGridView);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "N49AuthenticationManagerForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Reset Password";
            ((System.ComponentModel.ISupportInitialize)this.usersDataGridView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
