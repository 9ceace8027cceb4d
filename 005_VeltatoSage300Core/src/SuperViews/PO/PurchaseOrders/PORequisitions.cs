/*
 * Superview on PO0760 with the same four cases as POPurchaseOrders: Header PO0760, Detail PO0770,
 * HeaderOpt PO0763 and DetailOpt PO0773. Any other data source type falls through to the base
 * mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.PO.PurchaseOrders
{
    public class PORequisitions : ASuperView
    {
        public PORequisitions() : base("PO0760")
        {
        }
        public PORequisitions(AccpacSession session) : base("PO0760", session)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "PO0760";
                case DataSourceType.Detail:
                    return "PO0770";
                case DataSourceType.HeaderOpt:
                    return "PO0763";
                case DataSourceType.DetailOpt:
                    return "PO0773";
            }
            return base.GetViewID(dsType);
        }
    }
}
