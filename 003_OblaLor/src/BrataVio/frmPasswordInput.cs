/*
 * Asks for a database user and password when access fails. Save copies them into the connection
 * info and writes them, encrypted, to the connect file path. Close clears them instead.
 * ReturnValue tells the caller which button was used. The form opens compact with the comments box
 * hidden, and the "More Information" link enlarges it to show the comments.
 */
using OblaLor.Tools;
using System;
using System.Windows.Forms;

using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using System.IO;


namespace BrataVio
{
    public partial class frmPasswordInput : Form
    {
        private const string cCOMMENTS_NODATA = "No Data.";

        private enum eFORM_STATE
        { 
            eSparse = 1,
            eVerbose = 2
        }
        private eFORM_STATE m_stateForm;
        private Encryptor m_Encryptor;
        private AConnectionInfo m_con;
        private Boolean m_ReturnValue;
        private string m_strConnectPath;

        public bool ReturnValue
        {
            get
            {
                return m_ReturnValue;
            }

            set
            {
                m_ReturnValue = value;
            }
        }


        /// <summary>
        /// Returns the state in effect before the change. Compact height runs to the bottom of the
        /// Close button, plus the window frame and caption. Verbose height runs to the bottom of
        /// the comments box plus a tenth of its height, so 184 + 155 + 15 = 354 plus the frame.
        /// </summary>
        private eFORM_STATE setFormState(eFORM_STATE newState)
        {
            eFORM_STATE returnValue = m_stateForm;
            switch (newState)
            {
                case eFORM_STATE.eSparse:
                    gbComments.Visible = false;
                    this.Height = btnClose.Top + btnClose.Height
                        +(this.Height - this.ClientSize.Height) + SystemInformation.CaptionHeight;
                    break;
                case eFORM_STATE.eVerbose:
                    gbComments.Visible = true;
                    this.Height = this.Height - this.ClientSize.Height + gbComments.Top + gbComments.Height + gbComments.Height / 10;
                    break;
                default:
                    break;
            }
            m_stateForm = newState;
            return returnValue;
        }

        public frmPasswordInput(AConnectionInfo con, string strConnectPath)
        {
            Init(con, cCOMMENTS_NODATA, strConnectPath);
        }

        public frmPasswordInput(AConnectionInfo con, string strComments, string strConnectPath)
        {
            Init(con, strComments, strConnectPath);
        }

        /// <summary>
        /// InitializeComponent must run first, since every control used below is null until it
        /// does. The compact state is set before the comments text, so the text starts hidden.
        /// </summary>
        private void Init(AConnectionInfo con, string strComments, string strConnectPath)
        {
            InitializeComponent();
            m_con = con;
            m_Encryptor = new Encryptor();
            edtUser.Focus();
            setFormState(eFORM_STATE.eSparse);
            edtComments.Text = strComments;
            m_strConnectPath = strConnectPath;
        }

        /// <summary>
        /// Close does not call this.Close(), because the designer gives btnClose
        /// DialogResult.Cancel and that already dismisses the form.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            ReturnValue = false;
            m_con.UserID = string.Empty;
            m_con.Password = string.Empty;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            ReturnValue = true;
            // The fields are copied before SavePwdToFile, which encrypts them from m_con.
            m_con.UserID = edtUser.Text;
            m_con.Password = edtPassword.Text;
            SavePwdToFile();
            this.Close();
        }

        /// <summary>
        /// Creates the parent folder only when the path has a backslash past index 0.
        /// FileMode.Create replaces any existing file. BinaryWriter writes each string with a
        /// length prefix, the user first and then the password, and readers must use that same
        /// order.
        /// </summary>
        private void SavePwdToFile()
        {
            string strDirectory;
            int iSlashIndex = m_strConnectPath.LastIndexOf('\\');
            if (iSlashIndex > 0)
            {
                strDirectory = m_strConnectPath.Substring(0, iSlashIndex);
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }
            }
            

            using (FileStream fs = new FileStream(m_strConnectPath, FileMode.Create,
                FileAccess.ReadWrite))
            {
                BinaryWriter streamWriter = new BinaryWriter(fs);
                string strEncryptUserID = m_Encryptor.Encrypt(m_con.UserID);
                string strEncryptPWD = m_Encryptor.Encrypt(m_con.Password);

                streamWriter.Write(strEncryptUserID);
                streamWriter.Write(strEncryptPWD);
                streamWriter.Flush();
                streamWriter.Close();
            }
        }


        private void frmPasswordInput_Shown(object sender, EventArgs e)
        {
            edtUser.Focus();
        }

        private void lblMoreInformation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            setFormState(eFORM_STATE.eVerbose);
        }
    }
}
