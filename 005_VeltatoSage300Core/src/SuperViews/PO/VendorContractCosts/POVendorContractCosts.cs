/*
 * Opens view PO0181 as a superview and maps Header, Detail and Detail1 to PO0181, PO0191 and
 * PO0192; any other type reaches the base GetViewID, which throws.
 */
using Veltato.Sage300.Core.SuperViews;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.PO.VendorContractCosts
{
	public class POVendorContractCosts : ASuperView
	{
		public POVendorContractCosts() : base("PO0181")
		{
		}

		public POVendorContractCosts(AccpacSession session) : base("PO0181", session)
		{
		}

		public override string GetViewID(DataSourceType dsType)
		{
			switch (dsType)
            {
                // PO0181
                case DataSourceType.Header:
                    return "PO0181";
                // PO0191
                case DataSourceType.Detail:
                    // PO0191 and PO0192 are found only if opening PO0181 reached them as
                    // composites.
                    return "PO0191";
                // PO0192
                case DataSourceType.Detail1:
                    return "PO0192";
            }
			return base.GetViewID(dsType);
		}


	}
}
