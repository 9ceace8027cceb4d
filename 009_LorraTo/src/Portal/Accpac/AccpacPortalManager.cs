/*
 * Runs session sign-on and sign-off on a worker thread while a timer races it, and reports the
 * outcome as success, fail or timeout events. Each public call builds a SessionThreadTask,
 * subscribes to its WorkDone and OnError, and hands it to CallSessionTask, which starts the timer
 * and then the thread. Every outcome handler stops the timer. The timer and thread fields are
 * replaced on each call, so handlers act on the most recent ones. Restart is a sign-off whose
 * success handler starts a new sign-on. The SigningIn and SigningOff flags on the options are
 * checked before work starts and cleared on error or timeout.
 */
using System;
using System.Threading;

using OblaLor.ErrorHandler;

using LorraTo.Settings;
using LorraTo.Settings.Accpac;

using AccpacCOMAPI;
using System.Timers;

namespace LorraTo.Portal.Accpac
{
    class AccpacPortalManager : IPortalManager
    {


        /// <summary>
        /// In milliseconds, as System.Timers.Timer expects, so timeouts fire after 30 seconds.
        /// </summary>
        const double TIMEOUT = 30000;
        AccpacServerOptions mOptions;

        public event EventHandler<PortalManagerEventHandler> OnSignOnSuccessful;
        public event EventHandler<PortalManagerEventHandler> OnSignOnTimeout;
        public event EventHandler<PortalManagerFailEventHandler> OnSignOnFail;
        public event EventHandler<PortalManagerEventHandler> OnSignOffSuccessful;
        public event EventHandler<PortalManagerEventHandler> OnSignOffTimeout;
        public event EventHandler<PortalManagerFailEventHandler> OnSignOffFail;
        public event EventHandler<PortalManagerEventHandler> OnRestartSuccessful;
        public event EventHandler<PortalManagerEventHandler> OnRestartTimeout;
        public event EventHandler<PortalManagerFailEventHandler> OnRestartFail;


        /// <summary>
        /// System.Timers.Timer repeats by default, so every outcome handler calls Stop; otherwise
        /// the timeout handler would fire again every 30 seconds.
        /// </summary>
        System.Timers.Timer timeOutTimer;
        System.Threading.Thread workerThread;

        public AccpacPortalManager(AccpacServerOptions options)
        {
            mOptions = options;
        }

        /// <summary>
        /// A sign-on already in progress fails at once through OnSignOnFail instead of being
        /// queued.
        /// </summary>
        public void SignOnAsync()
        {
            if (!mOptions.SigningIn)
            {
                SignOn signOn = new SignOn(mOptions);
                signOn.WorkDone += new EventHandler(signOn_WorkDone);
                signOn.OnError += new EventHandler<OnErrorEventArgs>(signOn_OnError);
                CallSessionTask(signOn, new ElapsedEventHandler(timeOutTimer_SignOn_Elapsed));
            }
            else
            {
                CallSignOnFail(new Exception("Session signin in progress."));
            }
        }

        /// <summary>
        /// Runs on the worker thread. The args carry the same options object the task was built
        /// with, so clearing the flag there clears it for this manager.
        /// </summary>
        void signOn_OnError(object sender, OnErrorEventArgs e)
        {
            timeOutTimer.Stop();
            e.Options.SigningIn = false;
            CallSignOnFail(e.Error);
        }

        void signOn_WorkDone(object sender, EventArgs e)
        {
            timeOutTimer.Stop();
            CallSignOnSuccess();
        }




        /// <summary>
        /// Runs on a timer thread. This path asks the options to cancel the sign-on rather than
        /// aborting the worker thread, unlike the sign-off timeouts.
        /// </summary>
        void timeOutTimer_SignOn_Elapsed(object sender, ElapsedEventArgs e)
        {
            mOptions.CancelSignOn();
            mOptions.SigningIn = false;
            timeOutTimer.Stop();
            CallSignOnTimeout();
        }

        /// <summary>
        /// Unlike sign-on, a sign-off already in progress is ignored and raises no event.
        /// </summary>
        public void SignOutAsync()
        {
            if (!mOptions.SigningOff)
            {
                SignOff signOff = new SignOff(mOptions);
                signOff.WorkDone += new EventHandler(signOff_WorkDone);
                signOff.OnError += new EventHandler<OnErrorEventArgs>(signOff_OnError);
                CallSessionTask(signOff, new ElapsedEventHandler(timeOutTimer_SignOff_Elapsed));
            }
        }

        void signOff_WorkDone(object sender, EventArgs e)
        {
            timeOutTimer.Stop();
            CallSignOffSuccess();
        }

        void signOff_OnError(object sender, OnErrorEventArgs e)
        {
            timeOutTimer.Stop();
            e.Options.SigningOff = false;
            CallSignOffFail(e.Error);
        }


        /// <summary>
        /// Aborting the worker makes the task catch ThreadAbortException, so it raises neither
        /// WorkDone nor OnError after this timeout.
        /// </summary>
        void timeOutTimer_SignOff_Elapsed(object sender, ElapsedEventArgs e)
        {
            mOptions.SigningOff = false;
            workerThread.Abort();
            timeOutTimer.Stop();
            CallSignOffTimeout();
        }


        /// <summary>
        /// Uses restart-specific handlers, so failure and timeout surface as restart events.
        /// </summary>
        public void RestartAsync()
        {
            if (!mOptions.SigningOff)
            {
                SignOff signOff = new SignOff(mOptions);
                signOff.WorkDone += new EventHandler(signOff_WorkDone_Restart);
                signOff.OnError += new EventHandler<OnErrorEventArgs>(signOff_OnError_Restart);
                CallSessionTask(signOff, new ElapsedEventHandler(timeOutTimer_Restart_Elapsed));
            }
        }

        /// <summary>
        /// Raises the sign-off success event, then SignOnAsync replaces the timer and thread
        /// fields; the restart's final outcome arrives as sign-on events.
        /// </summary>
        void signOff_WorkDone_Restart(object sender, EventArgs e)
        {
            timeOutTimer.Stop();
            CallSignOffSuccess();
            this.SignOnAsync();
        }

        void signOff_OnError_Restart(object sender, OnErrorEventArgs e)
        {
            timeOutTimer.Stop();
            e.Options.SigningOff = false;
            CallRestartFail(e.Error);
        }

        void timeOutTimer_Restart_Elapsed(object sender, ElapsedEventArgs e)
        {
            mOptions.SigningOff = false;
            workerThread.Abort();
            timeOutTimer.Stop();
            if (OnRestartTimeout != null)
            {
                OnRestartTimeout(this, new PortalManagerEventHandler(mOptions));
            }
        }

        /// <summary>
        /// Work run on the worker thread: DoWork performs one session call and reports through
        /// WorkDone or OnError, which the manager subscribes to before the thread starts.
        /// </summary>
        abstract class SessionThreadTask
        {
            protected AccpacServerOptions mOptions;
            public abstract void DoWork();

            public event EventHandler WorkDone;
            public event EventHandler<OnErrorEventArgs> OnError;

            public SessionThreadTask(AccpacServerOptions options)
            {
                mOptions = options;
            }

            protected void CallWorkDone()
            {
                if (WorkDone != null)
                {
                    WorkDone(this, new EventArgs());
                }
            }

            protected void CallOnError(Exception ex, AccpacServerOptions options)
            {
                if (OnError != null)
                {
                    OnError(this, new OnErrorEventArgs(ex, options));
                }
            }
        }

        class SignOn : SessionThreadTask
        {

            public SignOn(AccpacServerOptions options)
                : base(options)
            {
            }

            /// <summary>
            /// WorkDone is raised only after SignOn returns. Other exceptions pass through
            /// HandleError before OnError. An abort from a timeout is caught so nothing further is
            /// reported, and the runtime re-raises it at the end of the catch, ending the thread.
            /// </summary>
            public override void DoWork()
            {
                try
                {
                    mOptions.SignOn();
                    CallWorkDone();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    CallOnError(HandleError(ex, mOptions.Session), mOptions);
                }
                finally
                {
                }
            }
        }

        class SignOff : SessionThreadTask
        {
            public SignOff(AccpacServerOptions options)
                : base(options)
            {
            }
            public override void DoWork()
            {
                try
                {
                    mOptions.SignOff();
                    CallWorkDone();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    CallOnError(HandleError(ex, mOptions.Session), mOptions);
                }
                finally
                {
                }

            }
        }

        /// <summary>
        /// The timer starts before the thread, so a task that blocks immediately is still timed.
        /// </summary>
        void CallSessionTask(SessionThreadTask task, ElapsedEventHandler timerElapsedEvent)
        {
            timeOutTimer = new System.Timers.Timer(TIMEOUT);
            timeOutTimer.Elapsed += timerElapsedEvent;
            workerThread = new Thread(new ThreadStart(task.DoWork));
            timeOutTimer.Start();
            workerThread.Start();
        }

        /// <summary>
        /// With no session, or an empty error collection, the original exception is returned.
        /// Otherwise each native error's text is joined with CRLF into a new exception and the
        /// collection is cleared, so those errors are not reported again. For example, errors "A"
        /// and "B" give the message "\r\nA\r\nB\r\n".
        /// </summary>
        public static Exception HandleError(Exception ex, AccpacSession session)
        {
            if (session == null) return ex;

            string errorMessage;
            AccpacErrors errors = session.Errors;
            errorMessage = "";

            if (errors.Count > 0)
            {
                N49Error[] nativeErrors = N49Error.GetErrors(errors);

                string nativeErrorMessage = string.Empty;

                foreach (N49Error error in nativeErrors)
                {
                    nativeErrorMessage += error.Error;
                    nativeErrorMessage += "\r\n";
                }
                errors.Clear();

                errorMessage += "\r\n" + nativeErrorMessage;
                return new Exception(errorMessage);
            }
            else
                return ex;
        }



        /// <summary>
        /// Carries the options alongside the error so that handlers can reset the in-progress flag.
        /// </summary>
        class OnErrorEventArgs : EventArgs
        {
            private Exception mEx;
            private AccpacServerOptions mOptions;
            public Exception Error { get { return mEx; } }
            public AccpacServerOptions Options { get { return mOptions; } }

            public OnErrorEventArgs(Exception ex, AccpacServerOptions options)
            {
                mEx = ex;
                mOptions = options;
            }

        }

        /// <summary>
        /// Each Call helper raises its event only when there is a subscriber, passing this
        /// manager's options.
        /// </summary>
        private void CallSignOnSuccess()
        {
            if (OnSignOnSuccessful != null)
            {
                OnSignOnSuccessful(this, new PortalManagerEventHandler(mOptions));
            }
        }

        private void CallSignOnTimeout()
        {
            if (OnSignOnTimeout != null)
            {
                OnSignOnTimeout(this, new PortalManagerEventHandler(mOptions));
            }
        }

        private void CallSignOnFail(Exception ex)
        {
            if (OnSignOnFail != null)
            {
                OnSignOnFail(this, new PortalManagerFailEventHandler(mOptions, ex));
            }
        }

        private void CallSignOffSuccess()
        {
            if (OnSignOffSuccessful != null)
            {
                OnSignOffSuccessful(this, new PortalManagerEventHandler(mOptions));
            }
        }

        private void CallSignOffTimeout()
        {
            if (OnSignOffTimeout != null)
            {
                OnSignOffTimeout(this, new PortalManagerEventHandler(mOptions));
            }
        }

        private void CallSignOffFail(Exception ex)
        {
            if (OnSignOffFail != null)
            {
                OnSignOffFail(this, new PortalManagerFailEventHandler(mOptions, ex));
            }
        }

        private void CallRestartSuccess()
        {
            if (OnRestartSuccessful != null)
            {
                OnRestartSuccessful(this, new PortalManagerEventHandler(mOptions));
            }
        }

        private void CallRestartFail(Exception ex)
        {
            if (OnRestartFail != null)
            {
                OnRestartFail(this, new PortalManagerFailEventHandler(mOptions, ex));
            }
        }

    }
}
