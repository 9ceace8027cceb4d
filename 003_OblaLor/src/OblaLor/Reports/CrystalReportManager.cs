/*
 * Prints Crystal Reports files, treating ReportName as the path given to ReportDocument.Load.
 * Print runs four steps in order: load the file, point every table at one fixed connection, set
 * each parameter as a single discrete value, then preview or print. The choice between preview and
 * print follows the destination in the session's default print setup. Loading must come first
 * because the later steps work on the loaded document's tables and fields.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using AccpacCOMAPI;
using OblaLor.Reports.Crystal;

namespace OblaLor.Reports
{
    /// <summary>
    /// Serves as Adapter for ReportManager
    /// </summary>
    public class CrystalReportManager : AbstractReportManager
    {
        private ReportDocument mReport;

        /// <summary>
        /// Always reads empty, and assigned values are dropped.
        /// </summary>
        public override string DeviceName
        {

            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public CrystalReportManager()
        {
            mReport = new ReportDocument();
        }
        
        #region Public
        public override void Print()
        {
            mReport.Load(ReportName);
            ApplyConnectionInfo();

            SetParams();

            PrintReport();
        }
        #endregion
        #region Private

        private void SetParams()
        {
            if (Parameters != null)
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    this.SetParam(Parameters[i].Name, Parameters[i].Value);
                }
            }
        }

        private void SetParam(string strParamName, object oValue)
        {
                 
            ParameterValues values = new ParameterValues();
            ParameterDiscreteValue value = new ParameterDiscreteValue();
            value.Value = oValue;
            values.Add(value);
            // strParamName must name a parameter field of the loaded report, since the lookup is
            // by that name.
            mReport.DataDefinition.ParameterFields[strParamName].ApplyCurrentValues(values);
        }


        private void PrintReport()
        {
            N49Session oSession = N49Session.GetInstance();

            AccpacPrintSetup oSetup;
            oSetup = oSession.Session.GetPrintSetup("", "");
            // Only the preview and printer destinations act; any other destination produces no
            // output.
            switch (oSetup.Destination)
            {
                case tagPrintDestinationEnum.aoPrintDestinationPreview:
                    frmReportPreview frm = new frmReportPreview();
                    frm.Report = mReport;
                    frm.ShowDialog();
                    break;
                case tagPrintDestinationEnum.aoPrintDestinationPrinter:
                    // Prints one copy, not collated, with 0 and 0 as the start and end pages.
                    mReport.PrintToPrinter(1, false, 0, 0);
                    break;
            }
        }
        #endregion
        #region HACK
        private void ApplyConnectionInfo()
        {
            ConnectionInfo info = new ConnectionInfo();
            TableLogOnInfo logon = new TableLogOnInfo();
            Tables tables = mReport.Database.Tables;

            // ApplyConnectionInfo
            info.ServerName = @"dbserver.example";
            info.DatabaseName = "COMPANYDB";
            info.UserID = "sa";
            info.Password = "<password>";

            // Each table keeps its own log-on info; only the ConnectionInfo is replaced before the
            // info is applied back.
            foreach (Table table in tables)
            {
                logon = table.LogOnInfo;
                logon.ConnectionInfo = info;
                table.ApplyLogOnInfo(logon);
            }
        }
        #endregion
    }
}
