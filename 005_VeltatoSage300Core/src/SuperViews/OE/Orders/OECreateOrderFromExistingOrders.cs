/*
 * Superview on OE0490 that keeps the base view-ID mapping but leaves some views out during
 * composition.
 */
using System;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.OE.Orders
{
    public class OECreateOrderFromExistingOrders : ASuperView
    {
        public OECreateOrderFromExistingOrders() : base("OE0490")
        {
        }
        public OECreateOrderFromExistingOrders(AccpacSession session) : base("OE0490", session)
        {
        }

        public override string GetViewID(DataSourceType dsType)
        {
            return base.GetViewID(dsType);
        }

        /// <summary>
        /// Returns null for an empty ID, for OE0999 and for OE0490, the superview's own view,
        /// whatever originalView is. All other IDs get the base result.
        /// </summary>
        protected override AccpacView GetComposeView(string originalView, string viewId)
        {
            if( string.IsNullOrEmpty(viewId) || viewId.Equals("OE0999") || viewId.Equals("OE0490") )
            {
                return null;
            }
            return base.GetComposeView(originalView, viewId);
        }
    }
}
