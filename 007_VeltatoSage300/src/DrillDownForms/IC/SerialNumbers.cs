namespace Veltato.Sage300.DrillDownForms.IC
{
    using System;
    using System.Windows.Forms;
    using QuaveTia;
    using Veltato.Sage300.Core;
    using Veltato.Sage300.UI.OCX;

    /// <summary>
    /// This otherwise plain and basic form, contains an OCX control -
    /// the screens that we all use daily to do our work.
    /// </summary>
    public partial class SerialNumbers : System.Windows.Forms.Form
    {
        #region Passed in Serial Number
        private string serialNo;
        public string SerialNumber { get { return serialNo; } set { serialNo = value; } }
        #endregion
        #region Passed in Item Number
        private string itemNo;
        public string ItemNumber { get { return itemNo; } set { itemNo = value; } }
        #endregion
        #region Windows Designer generated fields
        private System.ComponentModel.IContainer components = null;
        private AccpacOCXHost IC1670;
        #endregion
        private RaltazaDataSource serialHeader;

        #region Form Constructors

        /// <summary>
        /// Pass in a starting serial number - with the related item - when opening the serial numbers form
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="itemNumber"></param>
        public SerialNumbers(string serialNumber, string itemNumber)
        {
            InitializeComponent();
            // Both values are read only when the screen opens, so SerialNumber and ItemNumber must
            // be set before then to take effect.
            this.serialNo = serialNumber;
            this.itemNo = itemNumber;
        }
        #endregion

        private void SerialNumbers_Load(object sender, EventArgs e)
        {
            string version = Sage300Session.GetVersionNumber();
            // The rest of the setup waits for OnUIAppOpened, which runs once the screen has
            // loaded.
            IC1670.LoadOCX("IC1670", version);
        }

        private void IC1670_OnUIAppOpened(object sender, EventArgs e)
        {
            this.Text = IC1670.CompanyID + " - I/C Serial Numbers";
            IC1670.Dock = DockStyle.Fill;
            // This hides the application while its processing (load & close)
            IC1670.HandleClosing(this);
            this.serialHeader = IC1670.UIDSControls("dsICXSER");

            // Both numbers are needed to navigate. If either is empty nothing happens, and if
            // either is null Equals throws, so neither may be null when the screen opens.
            if (!this.serialNo.Equals(string.Empty) && !this.itemNo.Equals(string.Empty))
            {
                GoToSerial(this.serialNo, this.itemNo);
            }
        }

        /// <summary>
        /// Provided with a Serial Number and its Item Number, navigate to the related Serial Number inside Sage.
        /// </summary>
        /// <param name="serialNumber">Serial Number of focus</param>
        /// <param name="itemNumber">Item Number the serial belongs to</param>
        public void GoToSerial(string serialNumber, string itemNumber)
        {
            // The data source is assigned only once the screen has opened, so calls made before
            // that do nothing.
            if (this.serialHeader != null)
            {
                // The item comes first: a serial number is looked up within its item.
                var txtItemNo = this.IC1670.UIAppControls("fecICXSERItemNo");
                txtItemNo.Value = itemNumber;
                txtItemNo.ValueWithoutSaveToField = itemNumber;

                var txtSerialNo = this.IC1670.UIAppControls("fecICXSERSerialNo");
                txtSerialNo.Value = serialNumber;
                txtSerialNo.ValueWithoutSaveToField = serialNumber;
            }
        }

        #region Windows Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialNumbers));
            this.IC1670 = new Veltato.Sage300.UI.OCX.AccpacOCXHost();
            this.SuspendLayout();
            // 
            // IC1670
            // 
            this.IC1670.Location = new System.Drawing.Point(0, 0);
            this.IC1670.Name = "IC1670";
            this.IC1670.Size = new System.Drawing.Size(772, 428);
            this.IC1670.TabIndex = 0;
            this.IC1670.OnUIAppOpened += new System.EventHandler(this.IC1670_OnUIAppOpened);
            // 
            // SerialNumbers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(773, 429);
            this.Controls.Add(this.IC1670);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(789, 468);
            this.Name = "SerialNumbers";
            this.Load += new System.EventHandler(this.SerialNumbers_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
