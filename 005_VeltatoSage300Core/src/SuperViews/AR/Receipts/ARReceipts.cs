/*
 * Superview on batch view AR0041 that maps its data source types to AR view IDs and leaves one
 * link out when views are composed. The third constructor also hands an existing DBLink to the
 * base.
 */
using System;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AR.Receipts
{
    public class ARReceipts: ASuperView
    {
        public ARReceipts() : base("AR0041")
        {
        }
        public ARReceipts(AccpacSession ses) : base("AR0041", ses)
        {
        }
        public ARReceipts(AccpacSession ses, AccpacDBLink dbLink) : base("AR0041", ses, dbLink)
        {
        }

        /// <summary>
        /// Returns null only for the pair AR0044 and AR0061; every other pair gets the base result.
        /// </summary>
        protected override AccpacView GetComposeView(string originalView, string viewId)
        {
            // Don't compose ARReceipt FX ledger view.
            if (originalView.Equals("AR0044") && viewId.Equals("AR0061"))
            {
                return null;
            }
            return base.GetComposeView(originalView, viewId);
        }

        /// <summary>
        /// Two pairs share a view: Detail1 and AppliedReceipts both give AR0044, and Detail and
        /// Detail3 both give AR0043.
        /// </summary>
        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Batch: return "AR0041";
                case DataSourceType.Header: return "AR0042";
                case DataSourceType.Detail: return "AR0043";
                case DataSourceType.AppliedReceipts: return "AR0044";
                case DataSourceType.Detail1: return "AR0044";
                case DataSourceType.Detail2: return "AR0045"; // Distribution
                case DataSourceType.Detail3: return "AR0043"; // COA
                case DataSourceType.Detail4: return "AR0061"; // FX Ledger
                case DataSourceType.Detail5: return "AR0406"; // Multi-Currency
                case DataSourceType.Detail6: return "AR0170"; // COA Dept
            }
            return base.GetViewID(dsType);
        }
    }
}
