/*
 * Builds the AP invoice superview by opening six views by ID through the inherited DBLink and
 * linking them with Compose. Each Compose call receives other already-opened views in its array,
 * so every view is opened before any is composed.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AP.Invoices
{
    public class APInvoices : ASuperView
    {
        public APInvoices() : base("AP0020")
        {
        }
        public APInvoices(AccpacSession session) : base("AP0020", session)
        {
        }

        #region Custom Methods
        /// <summary>
        /// All six views must be in DataSources before the first Compose, because AP0021 alone is
        /// composed with four of the others.
        /// </summary>
        public override void LoadSuperView()
        {
            DataSources.Add("AP0020", CreateDataSource("AP0020"));
            DataSources.Add("AP0021", CreateDataSource("AP0021"));
            DataSources.Add("AP0022", CreateDataSource("AP0022"));
            DataSources.Add("AP0023", CreateDataSource("AP0023"));
            DataSources.Add("AP0401", CreateDataSource("AP0401"));
            DataSources.Add("AP0402", CreateDataSource("AP0402"));

            #region Compose Datasources
            // AP0020
            DataSources["AP0020"].Compose(new object[] { DataSources["AP0021"] });
            // AP0021
            DataSources["AP0021"].Compose(new object[] { DataSources["AP0020"], DataSources["AP0022"], DataSources["AP0023"], DataSources["AP0402"] });
            // AP0022
            DataSources["AP0022"].Compose(new object[] { DataSources["AP0021"], DataSources["AP0020"], DataSources["AP0401"] });
            // AP0023
            DataSources["AP0023"].Compose(new object[] { DataSources["AP0021"] });
            // AP0402
            DataSources["AP0402"].Compose(new object[] { DataSources["AP0021"] });
            // AP0401
            DataSources["AP0401"].Compose(new object[] { DataSources["AP0022"] });
            #endregion

        }

        /// <summary>
        /// Opens a view by ID through DBLink and returns the view that comes back through the out
        /// parameter.
        /// </summary>
        private AccpacView CreateDataSource(string viewid)
        {
            AccpacView view;
            DBLink.OpenView(viewid, out view);
            return view;
        }
        #endregion
    }
}
