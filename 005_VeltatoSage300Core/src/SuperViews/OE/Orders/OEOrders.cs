/*
 * Superview on OE0520 that maps Header, Detail, HeaderOpt, DetailOpt and DetailComment to OE view
 * IDs.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.OE.Orders
{
    public class OEOrders : ASuperView
    {
        public OEOrders() : base("OE0520")
        {
        }
        public OEOrders(AccpacSession session) : base("OE0520", session)
        {
        }

        /// <summary>
        /// DetailComment maps to OE0180, outside the OE05xx range of the others. Any type not
        /// listed falls through to the base mapping.
        /// </summary>
        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "OE0520";
                case DataSourceType.Detail:
                    return "OE0500";
                case DataSourceType.HeaderOpt:
                    return "OE0522";
                case DataSourceType.DetailOpt:
                    return "OE0501";
                case DataSourceType.DetailComment:
                    return "OE0180";
            }
            return base.GetViewID(dsType);
        }


    }
}
