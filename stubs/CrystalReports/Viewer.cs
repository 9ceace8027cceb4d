// Stand-in for the Crystal Reports WinForms viewer (CrystalDecisions.Windows.Forms): shows the report's file name.
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : Control
    {
        private object reportSource;

        public int ActiveViewIndex { get; set; }
        public BorderStyle BorderStyle { get; set; }

        public object ReportSource
        {
            get { return reportSource; }
            set
            {
                reportSource = value;
                // Shows the report's file name as text instead of rendering the report.
                Text = (value as ReportDocument)?.FileName ?? string.Empty;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor);
        }
    }
}
