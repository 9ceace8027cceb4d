using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace OblaLor.Tools
{
    /// <summary>
    /// This class is a message box to display messages in a consisteint manner across
    /// the entire application.  To create a message box call its static Show method.
    /// </summary>
    public class N49MessageBox
    {

        /// <summary>
        /// The message box to show
        /// </summary>
        /// <param name="strMessage">The message to display in the message box</param>
        /// <param name="strTitle">The title of the message box</param>
        public static DialogResult Show(string strMessage, string strTitle)
        {
            // The two-argument form shows one OK button and the Asterisk icon.
            return Show(strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// The message box to show
        /// </summary>
        /// <param name="strMessage">The message to display in the message box</param>
        /// <param name="strTitle">The title of the message box</param>
        /// <param name="buttons">The buttons to put on the message box</param>
        public static DialogResult Show(string strMessage, string strTitle, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // A new form is built on every call, so button and icon settings never carry over from
            // an earlier message.
            frmMessageBox box = new frmMessageBox();

            box.Title = strTitle;
            box.Message = strMessage;
            box.Buttons = buttons;
            box.IconType = icon;

            // The result is the DialogResult stored for the clicked button's slot in mbtnReturn.
            return box.ShowDialog();
        }
    }
    /// <summary>
    /// The actual message box form
    /// </summary>
    class frmMessageBox : Form
    {
        private const string cABORT = "Abort";
        private const string cRETRY = "Retry";
        private const string cIGNORE = "Ignore";
        private const string cOK = "OK";
        private const string cCANCEL = "Cancel";
        private const string cYES = "Yes";
        private const string cNO = "No";

        private Button btn2;
        private Button btn3;
        private Label lblMessage;
        private Button btn1;
        /// <summary>
        /// There is one result per button slot: index 0 for btn1, 1 for btn2 and 2 for btn3. A slot
        /// that Buttons does not set stays DialogResult.None.
        /// </summary>
        private DialogResult[] mbtnReturn = new DialogResult[3];

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The Title of the message box
        /// </summary>
        public string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }
        /// <summary>
        /// The Message of the message box
        /// </summary>
        public string Message
        {
            get
            {
                return this.lblMessage.Text;
            }
            set
            {
                this.lblMessage.Text = value;
            }
        }
        /// <summary>
        /// The buttons to have on the message box
        /// </summary>
        public MessageBoxButtons Buttons
        {
            set
            {
                // All three are hidden first so buttons from an earlier setting do not stay
                // visible. A value not listed in the switch leaves every button hidden.
                btn1.Visible = false;
                btn2.Visible = false;
                btn3.Visible = false;

                switch (value)
                {
                    case MessageBoxButtons.AbortRetryIgnore:
                        // Slots fill from the right. btn3 always gets the last choice, btn2 the
                        // one before it, and btn1 is used only when there are three buttons.
                        SetButton(btn1, cABORT, DialogResult.Abort);
                        SetButton(btn2, cRETRY, DialogResult.Retry);
                        SetButton(btn3, cIGNORE, DialogResult.Ignore);
                        break;
                    case MessageBoxButtons.OK:
                        // A lone button goes in btn3, the slot that Load centres when btn1 and
                        // btn2 are hidden.
                        SetButton(btn3, cOK, DialogResult.OK);
                        break;
                    case MessageBoxButtons.OKCancel:
                        SetButton(btn2, cOK, DialogResult.OK);
                        SetButton(btn3, cCANCEL, DialogResult.Cancel);
                        break;
                    case MessageBoxButtons.RetryCancel:
                        SetButton(btn2, cRETRY, DialogResult.Retry);
                        SetButton(btn3, cCANCEL, DialogResult.Cancel);
                        break;
                    case MessageBoxButtons.YesNo:
                        SetButton(btn2, cYES, DialogResult.Yes);
                        SetButton(btn3, cNO, DialogResult.No);
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        SetButton(btn1, cYES, DialogResult.Yes);
                        SetButton(btn2, cNO, DialogResult.No);
                        SetButton(btn3, cCANCEL, DialogResult.Cancel);
                        break;
                }
            }
        }
        /// <summary>
        /// The icon on the message box
        /// </summary>
        public MessageBoxIcon IconType
        {
            // This changes the form's title-bar icon. The message area itself shows no icon.
            set
            {
                //check messagebox icon and set to correct type
                if (value == MessageBoxIcon.Asterisk)
                {
                    this.Icon = SystemIcons.Asterisk;
                }
                else if (value == MessageBoxIcon.Error)
                {
                    this.Icon = SystemIcons.Error;
                }
                else if (value == MessageBoxIcon.Exclamation)
                {
                    this.Icon = SystemIcons.Exclamation;
                }
                else if (value == MessageBoxIcon.Hand)
                {
                    this.Icon = SystemIcons.Hand;
                }
                else if (value == MessageBoxIcon.Information)
                {
                    this.Icon = SystemIcons.Information;
                }
                else if (value == MessageBoxIcon.None)
                {
                    this.Icon = null;
                }
                else if (value == MessageBoxIcon.Question)
                {
                    this.Icon = SystemIcons.Question;
                }
                else if (value == MessageBoxIcon.Stop)
                {
                    this.Icon = SystemIcons.Hand;
                }
                else if (value == MessageBoxIcon.Warning)
                {
                    this.Icon = SystemIcons.Warning;
                }
            }
        }

        /// <summary>
        /// The constructor of the class
        /// </summary>
        public frmMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used to set the text of the buttons.
        /// </summary>
        private void SetButton(Button btn, string btnText, DialogResult drReturn)
        {
            btn.Text = btnText;
            btn.Visible = true;
            // The slot is chosen by the control's Name. Renaming a button in the designer means
            // its result is no longer stored, and clicking it returns DialogResult.None.
            if (btn.Name.Equals("btn1"))
            {
                mbtnReturn[0] = drReturn;
            }
            else if (btn.Name.Equals("btn2"))
            {
                mbtnReturn[1] = drReturn;
            }
            else if (btn.Name.Equals("btn3"))
            {
                mbtnReturn[2] = drReturn;
            }
            btn.Visible = true;
        }
        /// <summary>
        /// sets the dialog result to the proper return and closes
        /// </summary>
        private void btn1_Click(object sender, EventArgs e)
        {
            this.DialogResult = mbtnReturn[0];
            this.Close();
        }
        /// <summary>
        /// sets the dialog result to the proper return and closes
        /// </summary>
        private void btn2_Click(object sender, EventArgs e)
        {
            this.DialogResult = mbtnReturn[1];
            this.Close();
        }
        /// <summary>
        /// sets the dialog result to the proper return and closes
        /// </summary>
        private void btn3_Click(object sender, EventArgs e)
        {
            this.DialogResult = mbtnReturn[2];
            this.Close();
        }
        /// <summary>
        /// get the padding of the buttons and center them 
        /// </summary>
        private void frmMessageBox_Load(object sender, EventArgs e)
        {
            // With the designer positions (btn1 at 6, btn2 at 87, width 75), this is 6 - 162 =
            // -156: the 6-pixel gap minus two button widths. Being negative, it places btn1 left
            // of btn2 and btn3 right of it, at btn2.Left - 81 and btn2.Left + 81.
            int iPadding = btn1.Left - (btn2.Left + btn2.Width);

            // Load sees the visibility that Buttons set, because Show assigns Buttons before
            // ShowDialog.
            if (btn1.Visible)
            {
                // The centre is taken from the form's outer Width, including its borders, not from
                // ClientSize.
                btn2.Left = (this.Width / 2) - (btn2.Width / 2);

                btn1.Left = btn2.Left + btn2.Width + iPadding;
                btn3.Left = btn2.Left - btn3.Width - iPadding;
            }
            else if (btn2.Visible)
            {
                // For two buttons, btn3 first ends at the centre. Shifting it by -iPadding / 2 =
                // 78 puts btn3 at centre + 3 and btn2 at centre - 78, leaving a 6-pixel gap across
                // the centre.
                btn3.Left = (this.Width / 2) - (btn3.Width);

                btn3.Left = btn3.Left - (iPadding / 2);
                btn2.Left = btn3.Left + btn3.Width + iPadding;
            }
            else
            {
                btn3.Left = (this.Width / 2) - (btn3.Width / 2);
            }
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMessageBox));
            this.btn2 = new Button();
            this.btn3 = new Button();
            this.lblMessage = new Label();
            this.btn1 = new Button();
            this.SuspendLayout();
            // 
            // btn2
            // 
            this.btn2.Location = new Point(87, 56);
            this.btn2.Name = "btn2";
            this.btn2.Size = new Size(75, 23);
            this.btn2.TabIndex = 0;
            this.btn2.Text = "2";
            this.btn2.UseVisualStyleBackColor = true;
            this.btn2.Click += new EventHandler(this.btn2_Click);
            // 
            // btn3
            // 
            this.btn3.DialogResult = DialogResult.Cancel;
            this.btn3.Location = new Point(168, 56);
            this.btn3.Name = "btn3";
            this.btn3.Size = new Size(75, 23);
            this.btn3.TabIndex = 1;
            this.btn3.Text = "3";
            this.btn3.UseVisualStyleBackColor = true;
            this.btn3.Click += new EventHandler(this.btn3_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(3, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(255, 35);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "message";
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btn1
            // 
            this.btn1.Location = new Point(6, 56);
            this.btn1.Name = "btn1";
            this.btn1.Size = new Size(75, 23);
            this.btn1.TabIndex = 3;
            this.btn1.Text = "1";
            this.btn1.UseVisualStyleBackColor = true;
            this.btn1.Click += new EventHandler(this.btn1_Click);
            // 
            // frmMessageBox
            // 
            this.AcceptButton = this.btn2;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btn3;
            this.ClientSize = new Size(258, 91);
            this.Controls.Add(this.btn1);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btn3);
            this.Controls.Add(this.btn2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMessageBox";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Paytelligence";
            this.Load += new EventHandler(this.frmMessageBox_Load);
            this.ResumeLayout(false);
        }
    }
}
