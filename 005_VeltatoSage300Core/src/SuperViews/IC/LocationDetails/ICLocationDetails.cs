/*
 * Superview on IC0290 that maps only Header, to IC0290. Every other data source type uses the base
 * mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.LocationDetails
{
    public class ICLocationDetails : ASuperView
    {
        public ICLocationDetails() : base("IC0290")
        {
        }
        public ICLocationDetails(AccpacSession ses) : base("IC0290", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0290";
            }
            return base.GetViewID(dsType);
        }
    }
}
