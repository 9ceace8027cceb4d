/*
 * Superview on IC0480 that maps Header and four detail types to IC view IDs.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.Pricing
{
    public class ICPricing : ASuperView
    {
        public ICPricing() : base("IC0480")
        {
        }
        public ICPricing(AccpacSession ses) : base("IC0480", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0480";
                case DataSourceType.Detail:
                    return "IC0482";
                case DataSourceType.Detail1:
                    return "IC0390";
                case DataSourceType.Detail2:
                    return "IC0490";
                case DataSourceType.Detail3:
                    return "IC0481";
            }
            // Unlisted types return IC0480 directly instead of asking the base; for example,
            // Detail4 gives IC0480.
            return "IC0480";
        }
    }
}
