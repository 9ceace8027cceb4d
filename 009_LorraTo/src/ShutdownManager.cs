/*
 * Closes the port communicator and then signs out of every Accpac-type settings entry, raising
 * OnShutdownComplete once all sign-outs have reported back. ShutdownAsync first counts the Accpac
 * entries into totalCount, then starts one asynchronous sign-out per entry with handlers attached.
 * Each success, failure or timeout callback increments its own counter and calls CheckIfComplete,
 * which fires the event when the three counters add up to the total.
 */
using OblaLor.PortCommunication;
using System;
using System.Collections;
using LorraTo.Portal;
using LorraTo.Settings;

namespace LorraTo
{
    public class ShutdownManager
    {
        #region Fields

        /// <summary>
        /// Every value in this table must be a WebConnectSettings, because both passes over it cast
        /// without checking; the keys are not used.
        /// </summary>
        private Hashtable mOptions = null;
        private IPortCommunicator mComm = null;

        /// <summary>
        /// Outcome counters; their sum reaching totalCount is the completion condition.
        /// </summary>
        private int successCount = 0;
        private int failCount = 0;
        private int timeoutCount = 0;

        private int totalCount = 0;

        #endregion

        #region Events

        public event EventHandler<OnShutdownCompleteEventArgs> OnShutdownComplete;
    
        #endregion
    
        #region Constructor

        public ShutdownManager(Hashtable options, IPortCommunicator comm)
        {
            mOptions = options;
            mComm = comm;

            this.successCount = 0;
            this.failCount = 0;
            this.timeoutCount = 0;
            this.totalCount = 0;
        }

        #endregion

        #region Methods

        public void ShutdownAsync()
        {

            // The communicator is closed before any sign-out starts; a null communicator is
            // skipped.
            if (mComm != null)
            {
                mComm.Close();
            }

            if (mOptions != null)
            {
                #region Sage300 Log out
                IDictionaryEnumerator enumerator = mOptions.GetEnumerator();
                WebConnectSettings settings;

                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    if (((WebConnectSettings)enumerator.Value).SettingsType == WebConnectSettingsType.Accpac)
                    {
                        this.totalCount++;
                    }
                }
                // With no Accpac entries the check is 0 == 0, so the event fires here and no
                // sign-out is started.
                CheckIfComplete();

                // The full count is taken in a separate pass before any sign-out starts, so an
                // early callback is compared against the final total and cannot end the shutdown
                // too soon.
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    settings = (WebConnectSettings)enumerator.Value;

                    if (settings.SettingsType == WebConnectSettingsType.Accpac)
                    {
                        IPortalManager portalManager = PortalManagerFactory.GetPortalManager(settings);

                        // Handlers are attached before SignOutAsync, so an outcome reported right
                        // away is still counted.
                        portalManager.OnSignOffFail += new EventHandler<PortalManagerFailEventHandler>(portalManager_OnSignOffFail);
                        portalManager.OnSignOffSuccessful += new EventHandler<PortalManagerEventHandler>(portalManager_OnSignOffSuccessful);
                        portalManager.OnSignOffTimeout += new EventHandler<PortalManagerEventHandler>(portalManager_OnSignOffTimeout);

                        portalManager.SignOutAsync();
                    }
                }
                #endregion
            }
        }

        private void portalManager_OnSignOffFail(object sender, PortalManagerFailEventHandler e)
        {
            this.failCount++;
            CheckIfComplete();
        }

        private void portalManager_OnSignOffTimeout(object sender, PortalManagerEventHandler e)
        {
            this.timeoutCount++;
            CheckIfComplete();
        }

        private void portalManager_OnSignOffSuccessful(object sender, PortalManagerEventHandler e)
        {
            this.successCount++;
            CheckIfComplete();
        }

        private void CheckIfComplete()
        {
            // Example: with three Accpac entries, two successes and one timeout give 2 + 0 + 1 ==
            // 3, and the event fires.
            if (this.failCount + this.timeoutCount + this.successCount == this.totalCount)
            {
                if (OnShutdownComplete != null)
                {
                    OnShutdownComplete(this, new OnShutdownCompleteEventArgs(this.successCount, this.failCount, this.timeoutCount));
                }
            }
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// Carries the final tallies of one shutdown to OnShutdownComplete subscribers.
        /// </summary>
        public class OnShutdownCompleteEventArgs : EventArgs
        {
            #region Properties

            public int SuccessCount;
            public int FailCount;
            public int TimeoutCount;

            #endregion
            #region Constructor

            public OnShutdownCompleteEventArgs(int succes, int fail, int timeout)
            {
                SuccessCount = succes;
                FailCount = fail;
                TimeoutCount = timeout;
            }

            #endregion
        }

        #endregion
    }
}
