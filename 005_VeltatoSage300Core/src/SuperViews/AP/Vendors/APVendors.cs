/*
 * Superview on AP0015 that maps Header to AP0015 and HeaderOpt to AP0407. Every other data source
 * type uses the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AP.Vendors
{
    public class APVendors : ASuperView
    {
        public APVendors() : base("AP0015")
        {
        }
        public APVendors(AccpacSession session) : base("AP0015", session)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "AP0015";
                case DataSourceType.HeaderOpt:
                    return "AP0407";
            }
            return base.GetViewID(dsType);
        }
    }
}
