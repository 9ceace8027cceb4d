/*
 * Superview constructed on IC0313 whose mapping never reaches the base. Header gives IC0310, and
 * any type not listed, such as Detail or HeaderOpt, gives IC0313.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.IC.OptionalFields
{
    public class ICOptionalFields : ASuperView
    {
        public ICOptionalFields() : base("IC0313")
        {
        }
        public ICOptionalFields(AccpacSession ses) : base("IC0313", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "IC0310";
                case DataSourceType.Detail1:
                    return "IC0750";
                case DataSourceType.Detail2:
                    return "IC0330";
                case DataSourceType.Detail4:
                    return "IC0340";
                case DataSourceType.Detail5:
                    return "IC0319";
                case DataSourceType.Detail6:
                    return "IC0314";
                // Detail3 shares the default case, so it also returns IC0313.
                case DataSourceType.Detail3:
                default:
                    return "IC0313";
            }
        }
    }
}
