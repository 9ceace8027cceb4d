/*
 * Superview on IC0310 that maps nine data source types to IC view IDs; unlisted types use the base
 * mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.Items
{
    public class ICItems : ASuperView
    {
        public ICItems() : base("IC0310")
        {
        }
        public ICItems(AccpacSession ses) : base("IC0310", ses)
        {
        }

        /// <summary>
        /// HeaderOpt and Detail1 both return IC0313. Detail2 and Detail3 return IC0200 and IC0190,
        /// the same views ICBOM uses for its Header and Detail.
        /// </summary>
        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0310";
                case DataSourceType.HeaderOpt:
                    return "IC0313";
                case DataSourceType.Detail:
                    return "IC0750";
                case DataSourceType.Detail1:
                    return "IC0313";
                case DataSourceType.Detail2:
                    return "IC0200";
                case DataSourceType.Detail3:
                    return "IC0190";
                case DataSourceType.Detail4:
                    return "IC0319";
                case DataSourceType.Detail5:
                    return "IC0340";
                case DataSourceType.Detail6:
                    return "IC0330";
            }
            return base.GetViewID(dsType);
        }
    }
}
