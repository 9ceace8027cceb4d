namespace OblaLor.Reports
{
    /// <summary>
    /// Settings are set before Print. Clear resets the report state.
    /// </summary>
    public interface IReportManager
    {
        string ReportName { get; set; }

        /// <summary>
        /// Printer name to send the report.
        /// </summary>
        string DeviceName { get; set; }

        /// <summary>
        /// Page orientation.
        /// </summary>
        PrintOrientation Orientation { get; set; }

        ReportParamCollection Parameters { get; }

        void Print();
        void Clear();
    }
}
