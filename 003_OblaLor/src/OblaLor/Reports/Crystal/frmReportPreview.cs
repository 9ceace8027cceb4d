/*
 * A resizable window whose only control is a Crystal report viewer filling the client area. A
 * caller assigns a loaded ReportDocument to Report and then shows the form. The setter both keeps
 * the document and hands it to the viewer as its source.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace OblaLor.Reports.Crystal
{
	/// <summary>
	/// Summary description for frmReportPreview.
	/// </summary>
	public class frmReportPreview : System.Windows.Forms.Form
	{
        private CrystalDecisions.CrystalReports.Engine.ReportDocument doc;
        private CrystalDecisions.Windows.Forms.CrystalReportViewer crystalReportViewer1;

        public CrystalDecisions.CrystalReports.Engine.ReportDocument Report
        {
            set 
            {
                doc = value;
                // This setter is the only place the viewer gets a source, so until Report is
                // assigned the viewer has nothing to display.
                crystalReportViewer1.ReportSource = doc;
            }
            get{return doc;}
        }
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmReportPreview()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmReportPreview));
            this.crystalReportViewer1 = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            this.SuspendLayout();
            // 
            // crystalReportViewer1
            // 
            this.crystalReportViewer1.ActiveViewIndex = -1;
            this.crystalReportViewer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.crystalReportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.crystalReportViewer1.Location = new System.Drawing.Point(0, 0);
            this.crystalReportViewer1.Name = "crystalReportViewer1";
            this.crystalReportViewer1.Size = new System.Drawing.Size(527, 416);
            this.crystalReportViewer1.TabIndex = 0;
            // 
            // frmReportPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(527, 416);
            this.Controls.Add(this.crystalReportViewer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmReportPreview";
            this.Text = "Report Preview";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
