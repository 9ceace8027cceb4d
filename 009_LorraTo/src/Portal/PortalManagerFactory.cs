/*
 * Picks the portal manager for a settings object by its SettingsType.
 */
using System;

using LorraTo.Settings;
using LorraTo.Settings.Accpac;

using LorraTo.Portal.Accpac;
using LorraTo.Portal.Odbc;
namespace LorraTo.Portal
{
    class PortalManagerFactory
    {
        public static IPortalManager GetPortalManager(WebConnectSettings options)
        {
            switch (options.SettingsType)
            {
                case WebConnectSettingsType.Accpac:
                    // Accpac settings must actually be AccpacServerOptions, or this cast throws.
                    // ODBC settings are passed uncast and are only checked when sign-on runs. Any
                    // other type throws.
                    return new AccpacPortalManager((AccpacServerOptions)options);
                case WebConnectSettingsType.ODBC:
                    return new OdbcPortalManager(options);
                default:
                    throw new Exception("Unhandled Settings Type <" + options.SettingsType.ToString() + ">.");
            }
        }
    }
}
