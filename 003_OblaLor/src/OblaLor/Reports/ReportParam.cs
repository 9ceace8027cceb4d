/*
 * Plain holders for report parameters. ReportParam pairs a name with one string value and is what
 * the report managers apply. RangeReportParam carries a name with start and end values.
 */
namespace OblaLor.Reports
{
    public class ReportParam
    {
        #region Members
        public string Name;
        public string Value;
        #endregion
        #region Constructors
        public ReportParam()
        {
        }
        
        public ReportParam(string strName, string strValue)
        {
            Name = strName;
            Value= strValue;
        }
        #endregion
    }

    public class RangeReportParam
    {
        #region Members
        public string Name;
        public string StartValue;
        public string EndValue;
        #endregion
    }
}
