/*
 * Wraps one report from the Accpac session. The constructor selects the report by name and gets a
 * print setup, and the properties pass straight through to those two objects. SetParameter loads
 * the report's parameters, and Print applies the setup, prints and then reinitializes the report.
 * Set copies, destination and orientation before calling Print.
 */
using System;
using AccpacCOMAPI;

namespace OblaLor.Tools
{
    /// <summary>
    /// A better wrapper for working with Accpac CrystalReports.
    /// </summary>
    public class CrystalReportMgr : Entity
    {
        /// <summary>
        /// Values are cast to and from the print setup's integer Orientation, so only 1 and 2 have
        /// names here.
        /// </summary>
        public enum ReportOrientation { POTRAIT = 1, LANDSCAPE = 2 };

        #region Class Members
        private string m_ReportName;
        private AccpacSession m_Session;
        private AccpacReport m_Report;
        private AccpacPrintSetup m_rptPrintSetup;
        #endregion

        #region Properties
        public int NumOfCopies
        {
            get
            {
                return m_Report.NumOfCopies;
            }
            set
            {
                m_Report.NumOfCopies = value;
            }
        }

        public tagPrintDestinationEnum Destination
        {
            get
            {
                return m_Report.Destination;
            }
            set
            {
                m_Report.Destination = value;
            }
        }

        public ReportOrientation Orientation
        {
            get
            {
                return (ReportOrientation)m_rptPrintSetup.Orientation;
            }
            set
            {
                m_rptPrintSetup.Orientation = (int)value;
            }
        }
        #endregion
        #region Class Constructors

        public CrystalReportMgr(string strReportName)
        {
            m_ReportName = strReportName;
            m_Session = N49Session.GetInstance().Session;
            m_Report = m_Session.ReportSelect(m_ReportName, "  ", "  ");
            m_rptPrintSetup = m_Session.GetPrintSetup("  ", "  ");
            // Each report starts at one copy.
            m_Report.NumOfCopies = 1;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Set parameters.
        /// </summary>
        public bool SetParameter(string[] ParamNames, string[] ParamValues)
        {
            // An empty name array returns true without touching the report.
            bool l_result = true;

            // ParamValues must have at least as many entries as ParamNames; names and values are
            // matched by index.
            for (int i = 0; i < ParamNames.Length; i++)
            {
                l_result = m_Report.SetParam(ParamNames[i], ParamValues[i]);
                System.Diagnostics.Debug.Assert(l_result, "Failed to set parameter: " + ParamNames[i] + "\t value: " + ParamValues[i]);
                // Stops at the first failure and returns false; parameters set before it stay set.
                // The assert fires only in debug builds.
                if (!l_result)
                {
                    break;
                }
            }

            return l_result;
        }

        /// <summary>
        /// Print crystal report.
        /// </summary>
        public void Print()
        {
        
            try
            {
                // The print setup is applied just before printing, so orientation changes made
                // through the property are included. ReInit runs only when printing succeeded.
                m_Report.PrinterSetup(m_rptPrintSetup);
                m_Report.PrintReport();
                m_Report.ReInit();
            
        }
            catch (Exception ex)
            {
                // Any exception is passed to the session's error handler instead of reaching the
                // caller.
                N49Session.GetInstance().MyErrorHandler(ex);
            }
        }

        #endregion



    }//end class
}//end namespace
