/*
 * Superview on IC0599 that maps Header, Detail and Detail1 to IC0599, IC0600 and IC0601. Any other
 * data source type falls through to the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.ReorderQuantities
{
    public class ICReorderQuantities : ASuperView
    {

        public ICReorderQuantities() : base("IC0599")
        {
        }
        public ICReorderQuantities(AccpacSession ses) : base("IC0599", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0599";
                case DataSourceType.Detail:
                    return "IC0600";
                case DataSourceType.Detail1:
                    return "IC0601";
            }
            return base.GetViewID(dsType);
        }
    }
}
