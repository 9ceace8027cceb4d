/*
 * Superview on AR0024 that maps Header to AR0024 and HeaderOpt to AR0400. Any other data source
 * type falls through to the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AR.Customers
{
    public class ARCustomers : ASuperView
    {
        public ARCustomers() : base("AR0024")
        {
        }
        public ARCustomers(AccpacSession ses) : base("AR0024", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "AR0024";
                case DataSourceType.HeaderOpt:
                    return "AR0400";
            }
            return base.GetViewID(dsType);
        }
    }
}
