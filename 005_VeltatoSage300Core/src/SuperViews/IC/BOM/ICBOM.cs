/*
 * Superview on IC0200 that maps Header to IC0200 and Detail to IC0190. Any other data source type
 * uses the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.BOM
{
    public class ICBOM : ASuperView
    {
        public ICBOM() : base("IC0200")
        {
        }
        public ICBOM(AccpacSession ses) : base("IC0200", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0200";
                case DataSourceType.Detail:
                    return "IC0190";
            }
            return base.GetViewID(dsType);
        }
    }
}
