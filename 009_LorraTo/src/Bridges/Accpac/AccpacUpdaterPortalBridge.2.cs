using System;
using AccpacCOMAPI;

namespace LorraTo.Bridges.Accpac
{
    partial class AccpacUpdaterPortalBridge
    {
        private void UpdateViewField(AccpacView view, string field, string value)
        {
            throw new NotImplementedException("AccpacUpdaterPortalBridge.UpdateViewField is not written yet.");
        }
    }
}
