/*
 * Superview on GL0001 that keeps the base view-ID mapping but withholds some views during
 * composition.
 */
using System;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews.GL.Accounts
{
    public class GLAccounts : ASuperView
    {
        public GLAccounts() : base("GL0001")
        {
        }
        public GLAccounts(AccpacSession ses) : base("GL0001", ses)
        {
        }

        /// <summary>
        /// Returns null for an empty view ID, and for GL0003 or GL0023 when composing GL0001. Every
        /// other pair gets the base result.
        /// </summary>
        protected override AccpacView GetComposeView(string originalView, string viewId)
        {
            if (string.IsNullOrEmpty(viewId))
            {
                return null;
            }

            if (originalView.Equals("GL0001") && (viewId.Equals("GL0003") || viewId.Equals("GL0023")))
            {
                return null;
            }

            return base.GetComposeView(originalView, viewId);
        }
    }
}
