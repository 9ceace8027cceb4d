/*
 * Implements the portal contract for ODBC settings synchronously. Sign-on starts the settings on
 * the calling thread and reports success or failure at once; sign-off and restart only raise their
 * success events. The three timeout events exist because the interface requires them and are never
 * raised here.
 */
using System;

using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.ODBC;

namespace LorraTo.Portal.Odbc
{
    class OdbcPortalManager : IPortalManager
    {
        public event EventHandler<PortalManagerEventHandler> OnSignOnSuccessful;
        public event EventHandler<PortalManagerFailEventHandler> OnSignOnFail;
        public event EventHandler<PortalManagerEventHandler> OnSignOnTimeout;

        public event EventHandler<PortalManagerEventHandler> OnSignOffSuccessful;
        public event EventHandler<PortalManagerFailEventHandler> OnSignOffFail;
        public event EventHandler<PortalManagerEventHandler> OnSignOffTimeout;

        public event EventHandler<PortalManagerEventHandler> OnRestartSuccessful;
        public event EventHandler<PortalManagerFailEventHandler> OnRestartFail;
        public event EventHandler<PortalManagerEventHandler> OnRestartTimeout;

        private WebConnectSettings settings;

        public OdbcPortalManager(WebConnectSettings settings)
        {
            this.settings = settings;

        }

        /// <summary>
        /// Despite its name, this runs entirely on the caller's thread, so handlers finish before
        /// it returns. If settings is not ODBCSettings, the cast throws InvalidCastException, which
        /// is caught and reported through OnSignOnFail like any failure from Start.
        /// </summary>
        public void SignOnAsync()
        {
            try
            {
                ODBCSettings option = (ODBCSettings)settings;
               option.Start();
               if (OnSignOnSuccessful != null)
               {
                   OnSignOnSuccessful(this, new PortalManagerEventHandler(option));
               }
           }
           catch (Exception ex)
           {
               if (OnSignOnFail != null)
               {
                   OnSignOnFail(this, new PortalManagerFailEventHandler(settings, ex));
               }
           }
        }

        /// <summary>
        /// Touches no settings; it only reports success.
        /// </summary>
        public void SignOutAsync()
        {
            if (OnSignOffSuccessful != null)
            {
                OnSignOffSuccessful(this, new PortalManagerEventHandler(settings));
            }
        }

        /// <summary>
        /// Raises only the restart success event; nothing is stopped or started.
        /// </summary>
        public void RestartAsync()
        {
            if (OnRestartSuccessful != null)
            {
                OnRestartSuccessful(this, new PortalManagerEventHandler(settings));
            }
        }
    }
}
