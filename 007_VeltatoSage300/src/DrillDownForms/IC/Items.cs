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
    public class Items : System.Windows.Forms.Form
    {
        #region Passed in Item Number
        private string itemNo;
        public string ItemNumber { get { return itemNo; } set { itemNo = value; } }
        #endregion
        #region Windows Designer generated fields
        private System.ComponentModel.IContainer components = null;
        private AccpacOCXHost IC1110;
        #endregion
        private RaltazaDataSource itemsHeader;

        #region Form Constructors
        /// <summary>
        /// Pass in a starting item number when opening the items form
        /// </summary>
        /// <param name="itemNumber">Item Number of interest</param>
        public Items(string itemNumber)
        {
            InitializeComponent();
            // The item is read only when the screen opens, so ItemNumber must be set before then
            // to take effect.
            this.itemNo = itemNumber;
        }

        /// <summary>
        /// Default constructor - if no parameters are provided, the form will still open, but no item is navigated to
        /// </summary>
        public Items()
        {
            InitializeComponent();
            // Empty rather than null, so the check after the screen opens skips navigation instead
            // of throwing.
            this.itemNo = string.Empty;
        }
        #endregion

        private void SerialNumbers_Load(object sender, EventArgs e)
        {
            string version = Sage300Session.GetVersionNumber();
            // The rest of the setup waits for OnUIAppOpened, which runs once the screen has
            // loaded.
            IC1110.LoadOCX("IC1110", version);
        }

        private void IC1110_OnUIAppOpened(object sender, EventArgs e)
        {
            this.Text = IC1110.CompanyID + " - I/C Items";
            IC1110.Dock = DockStyle.Fill;
            // This hides the application while its processing (load & close)
            IC1110.HandleClosing(this);
            this.itemsHeader = IC1110.UIDSControls("dsICITEM");

            // ItemNumber must not be null when the screen opens, since Equals is called on it. An
            // empty string skips navigation.
            if (!this.itemNo.Equals(string.Empty))
            {
                GoToItem(this.itemNo);
            }
        }

        /// <summary>
        /// Provided with an Item Number, navigate to the related Item Number inside Sage.
        /// </summary>
        /// <param name="itemNumber">Item Number of focus</param>
        public void GoToItem(string itemNumber)
        {
            // The data source is assigned only once the screen has opened, so calls made before
            // that do nothing.
            if (this.itemsHeader != null)
            {

                var txtItemNo = this.IC1110.UIAppControls("fecICITEMItemNo");
                txtItemNo.Value = itemNumber;
                txtItemNo.ValueWithoutSaveToField = itemNumber;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Items));
            this.IC1110 = new Veltato.Sage300.UI.OCX.AccpacOCXHost();
            this.SuspendLayout();
            // 
            // IC1110
            // 
            this.IC1110.Location = new System.Drawing.Point(0, 0);
            this.IC1110.Name = "IC1110";
            this.IC1110.Size = new System.Drawing.Size(734, 510);
            this.IC1110.TabIndex = 0;
            this.IC1110.OnUIAppOpened += new System.EventHandler(this.IC1110_OnUIAppOpened);
            // 
            // Items
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(735, 510);
            this.Controls.Add(this.IC1110);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(751, 549);
            this.Name = "Items";
            this.Load += new System.EventHandler(this.SerialNumbers_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
