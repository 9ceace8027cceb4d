/*
 * Superview on AR0025 that maps Header to AR0025 and HeaderOpt to AR0410. Any other data source
 * type falls through to the base mapping.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.AR.CustomerGroups
{
    public class ARCustomerGroups : ASuperView
    {
        public ARCustomerGroups() : base("AR0025")
        {
        }
        public ARCustomerGroups(AccpacSession ses) : base("AR0025", ses)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            switch (dsType)
            {
                case DataSourceType.Header:
                    return "AR0025";
                case DataSourceType.HeaderOpt:
                    return "AR0410";
            }
            return base.GetViewID(dsType);
        }
    }
}
