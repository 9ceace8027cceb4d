/*
 * Contract for starting, stopping and restarting a data-source session without blocking, with a
 * success, fail and timeout event for each operation. Callers should subscribe before calling an
 * Async method, because an implementation may raise its events before the call returns.
 */
using LorraTo.Portal;

namespace LorraTo.Portal
{
	interface IPortalManager
	{
		event System.EventHandler<PortalManagerEventHandler> OnSignOnSuccessful;
		event System.EventHandler<PortalManagerFailEventHandler> OnSignOnFail;
		event System.EventHandler<PortalManagerEventHandler> OnSignOnTimeout;

		event System.EventHandler<PortalManagerEventHandler> OnSignOffSuccessful;
		event System.EventHandler<PortalManagerFailEventHandler> OnSignOffFail;
		event System.EventHandler<PortalManagerEventHandler> OnSignOffTimeout;

		event System.EventHandler<PortalManagerEventHandler> OnRestartSuccessful;
		event System.EventHandler<PortalManagerFailEventHandler> OnRestartFail;
		event System.EventHandler<PortalManagerEventHandler> OnRestartTimeout;

		void SignOnAsync();

		void SignOutAsync();

		void RestartAsync();
	}
}
