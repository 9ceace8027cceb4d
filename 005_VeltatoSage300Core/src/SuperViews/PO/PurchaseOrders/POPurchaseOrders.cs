/*
 * Superview on PO0620 that maps Header, Detail, HeaderOpt and DetailOpt to PO0620, PO0630, PO0623
 * and PO0633. Any other data source type falls through to the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.PO.PurchaseOrders
{
    public class POPurchaseOrders : ASuperView
    {
        public POPurchaseOrders() : base("PO0620")
        {
        }
        public POPurchaseOrders(AccpacSession session) : base("PO0620", session)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header: return "PO0620";
                case DataSourceType.Detail: return "PO0630";
                case DataSourceType.HeaderOpt: return "PO0623";
                case DataSourceType.DetailOpt: return "PO0633";
            }
            return base.GetViewID(dsType);
        }
    }
}
