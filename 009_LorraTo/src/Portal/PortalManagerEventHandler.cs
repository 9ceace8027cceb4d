/*
 * Event argument types for portal managers. One carries the settings the operation ran with; the
 * other also carries the exception that made the operation fail. Both expose their values as
 * public fields.
 */
using System;

using LorraTo.Settings;

namespace LorraTo.Portal
{
    public class PortalManagerEventHandler : EventArgs
    {
        public WebConnectSettings Options;
        public PortalManagerEventHandler(WebConnectSettings options)
        {
            Options = options;
        }
    }
    public class PortalManagerFailEventHandler : EventArgs
    {
        public WebConnectSettings Options;
        public Exception Error;

        public PortalManagerFailEventHandler(WebConnectSettings options, Exception exception)
        {
            Options = options;
            Error = exception;
        }
    }
}
