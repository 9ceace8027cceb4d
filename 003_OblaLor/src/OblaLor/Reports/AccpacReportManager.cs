/*
 * Prints reports through an AccpacSession taken from N49Session. The constructor copies the
 * session's default print setup into DeviceName, Format, Destination, PrintDirectory and
 * OutputName, so callers override only what they need. Print then selects the report by name and
 * copies each parameter onto it. Finally it pushes a fresh setup carrying those values and the
 * orientation, and prints.
 */
using System;
using AccpacCOMAPI;
namespace OblaLor.Reports
{
    public class AccpacReportManager : AbstractReportManager
    {
        private AccpacSession m_Session;
        private AccpacReport m_Report;
        private tagPrintDestinationEnum destination;
        private tagPrintFormatEnum format;
        private string printDirectory;
        private string outputName;
        private string deviceName;

        public override string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public tagPrintFormatEnum Format
        {
            get { return format; }
            set { format = value; }
        }

        public tagPrintDestinationEnum Destination
        {
            get { return destination; }
            set { destination = value; }
        }
        public string PrintDirectory
        {
            get { return printDirectory; }
            set { printDirectory = value; }
        }

        public string OutputName
        {
            get { return outputName; }
            set { outputName = value; }
        }
        

        
        #region Constructor

        /// <summary>
        /// These defaults are a snapshot taken at construction; later changes to the session's
        /// print setup do not reach this object.
        /// </summary>
        public AccpacReportManager()
        {
            m_Session = N49Session.GetInstance().Session;
            AccpacPrintSetup oSetup = m_Session.GetPrintSetup("", "");
            deviceName = oSetup.DeviceName;

            this.format = oSetup.Format;
            this.destination = oSetup.Destination;
            printDirectory = oSetup.PrintDir;
            outputName = oSetup.OutputName;
        }
        #endregion
        #region Methods
        public override void Print()
        {
            // A null or empty ReportName makes Print do nothing.
            if (!string.IsNullOrEmpty(ReportName))
            {
                // Everything from the first dot onward is dropped and written back to ReportName.
                // For example, "SALES.V2.RPT" becomes "SALES", and a later Print sees the trimmed
                // name.
                if (ReportName.Contains("."))
                {
                    ReportName = ReportName.Substring(0, ReportName.IndexOf('.'));
                }
                m_Report = m_Session.ReportSelect(ReportName, string.Empty, string.Empty);
                SetParams(m_Report, Parameters);
              
                Print(m_Report);
            }
        }

        #endregion
        #region Private Methods

        private void Print(AccpacReport Report)
        {
            try
            {
                AccpacPrintSetup oSetup;
                oSetup = m_Session.GetPrintSetup(string.Empty, string.Empty);
                // Default keeps the setup's own orientation. Otherwise the enum's ordinal is sent,
                // so Portrait gives 1 and Landscape gives 2.
                if (Orientation != PrintOrientation.Default)
                {
                    oSetup.Orientation = Convert.ToInt32(Orientation);
                }
                oSetup.DeviceName = DeviceName;
                oSetup.Format = Format;
                oSetup.Destination = Destination;
                oSetup.PrintDir = PrintDirectory;
                oSetup.OutputName = OutputName;
                Report.PrinterSetup(oSetup);
                Report.PrintReport();
                Report.ReInit();
            }
            catch (Exception e)
            {
                // Only setup and printing are guarded here. A failure in ReportSelect or SetParam
                // inside the public Print still reaches its caller.
                Entity.HandleErrors(e);
            }
        }

        private void SetParams(AccpacReport m_Report, ReportParamCollection Parameters)
        {   
            // Parameters are applied in collection order, and each value is passed as its string.
            for (int i = 0; i < Parameters.Count; i++)
            {
                m_Report.SetParam(Parameters[i].Name, Parameters[i].Value);
            }            
        }
        #endregion
    }
}
