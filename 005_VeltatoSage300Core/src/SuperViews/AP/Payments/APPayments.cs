/*
 * Superview on batch view AP0030 that maps the Batch, Header, Detail and Detail1 data source types
 * to AP view IDs.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AP.Payments
{
    public class APPayments : ASuperView
    {
        public APPayments() : base("AP0030")
        {
        }
        public APPayments(AccpacSession session) : base("AP0030", session)
        {
        }

        /// <summary>
        /// Any type other than Batch, Header, Detail and Detail1 falls through to the base mapping.
        /// </summary>
        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Batch:
                    return "AP0030";
                case DataSourceType.Header:
                    return "AP0031";
                case DataSourceType.Detail:
                    return "AP0032";
                case DataSourceType.Detail1:
                    return "AP0033";

            }
            return base.GetViewID(dsType);
        }
    }
}
