/*
 * Opens view YP0500 as a superview; Header, its only mapped type, returns that ID, and any other
 * type reaches the base GetViewID, which throws.
 */
using Veltato.Sage300.Core.SuperViews;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.YP
{
	public class YPProcessingCodes : ASuperView
	{
		public YPProcessingCodes() : base("YP0500")
		{
		}

		public YPProcessingCodes(AccpacSession session) : base("YP0500", session)
		{
		}

		public override string GetViewID(DataSourceType dsType)
		{
			if(dsType == DataSourceType.Header)
				return "YP0500";

			return base.GetViewID(dsType);
		}


	}
}
