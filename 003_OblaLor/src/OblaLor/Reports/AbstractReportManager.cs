/*
 * Base for report managers. It holds the report name, a parameter collection and a page
 * orientation, which subclasses read when their Print runs, and leaves DeviceName and Print to
 * each subclass. Clear resets all three so one manager can be reused for another report.
 */
namespace OblaLor.Reports
{
    public enum PrintOrientation
    {
        Default,
        Portrait,
        Landscape
    }
    public abstract class AbstractReportManager : IReportManager
    {
        #region Members
        private ReportParamCollection repParams;
        private string strReportName;
        private PrintOrientation mOrientation;

        public abstract string DeviceName { get;set;}
        #endregion
        #region Properties
        public string ReportName
        {
            get { return strReportName; }
            set { strReportName = value; }
        }

        
        public ReportParamCollection Parameters
        {
            get { return repParams; }
        }
      
        public PrintOrientation Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; }
        }
       
        #endregion

        #region Constructor
        /// <summary>
        /// Parameters has no setter, so callers fill the collection created here.
        /// </summary>
        public AbstractReportManager()
        {
            repParams = new ReportParamCollection();
        }
        #endregion

        #region Methods
        public abstract void Print();

        public void Clear()
        {
            strReportName = null;
            // A new collection replaces the old one instead of emptying it, so a reference taken
            // before Clear no longer reaches this manager.
            repParams = new ReportParamCollection();            
            mOrientation = PrintOrientation.Default;

        }
        #endregion
      
    }
}
