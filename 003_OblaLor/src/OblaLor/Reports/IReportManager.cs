namespace OblaLor.Reports
{
	/// <summary>
	/// Summary description for IReportManager.
	/// </summary>
	public interface IReportManager
	{
        /// <summary>
        /// The single entry point; implementations read their settings at call time.
        /// </summary>
        void Print();
	}
}
