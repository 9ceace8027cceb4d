using System;
using System.Xml;
using AccpacCOMAPI;

namespace LorraTo.Bridges.Accpac
{
    internal partial class AccpacViewPortalBridge
    {
        private void SetupFields(AccpacView aView, XmlDocument doc)
        {
            throw new NotImplementedException("AccpacViewPortalBridge.SetupFields is not written yet.");
        }

        private void ProcessView(AccpacView aView, XmlDocument doc)
        {
            throw new NotImplementedException("AccpacViewPortalBridge.ProcessView is not written yet.");
        }
    }
}
