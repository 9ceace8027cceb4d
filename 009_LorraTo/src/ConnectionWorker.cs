/*
 * Builds an XML reply for one incoming connection on a separate thread and limits the job to 30
 * seconds with a timer. ProcessInputAsync stores the stream, socket, settings and input, hands
 * them to a private task object, wires up its events, then starts the timer and the thread. On
 * that thread, DoWork may check the login through N49Login, gets a bridge from PortalBridgeFactory
 * and produces the document, then raises work done or error. The worker passes these on as
 * OnOutputProcessed, OnError and OnMessage, and raises OnTimeOut itself if the timer fires first.
 * Each ending path stops the timer and closes the bridge. Events fire on the worker or timer
 * thread, not on the caller's thread.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Xml;
using LorraTo.Settings;
using LorraTo.Authentication;
using System.Diagnostics;
using LorraTo.Bridges;

namespace LorraTo
{
    public class ConnectionWorker
    {
        /// <summary>
        /// The interval is in milliseconds, as System.Timers.Timer expects, so 30000 is 30 seconds.
        /// It is a double because the Timer constructor takes one.
        /// </summary>
        private const double TIMEOUT = 30000;
        /// <summary>
        /// These fields hold the state of one call to ProcessInputAsync. A second call on the same
        /// worker overwrites them.
        /// </summary>
        Thread workerThread;
        System.Timers.Timer timeOutTimer;

        System.Net.Sockets.Socket mSocket;
        OutputBuilderThreadTask task;
        WebConnectSettings mOptions;
        AltezoInput mInput;
        NetworkStream stream;


        /// <summary>
        /// Subscribers are called on the worker thread or on a thread pool timer thread, so
        /// handlers must not assume the caller's thread.
        /// </summary>
        public event EventHandler<OnMessageEventArgs> OnMessage;
        public event EventHandler<OnConnectionWorkerErrorEventArgs> OnError;
        public event EventHandler<OnOutputProcessedEventArgs> OnOutputProcessed;
        public event EventHandler<OnConnectionWorkerTimeoutEventArgs> OnTimeOut;

        /// <summary>
        /// Nothing is set up here. The handlers below depend on fields that only ProcessInputAsync
        /// assigns, so it must run before any event can fire.
        /// </summary>
        public ConnectionWorker()
        {
        }

        /// <summary>
        /// Open a separate thread to build the XML based on Altezo input
        /// </summary>
        /// <param name="stream">Stream of the TCP connection</param>
        /// <param name="socket">The socket connection used to close connection</param>
        /// <param name="opts">Settings that drive how everything is done</param>
        /// <param name="input">The information sent by Altezo</param>
        public void ProcessInputAsync(NetworkStream stream, System.Net.Sockets.Socket socket, WebConnectSettings opts, AltezoInput input)
        {

            // These are kept on the worker because the timer's Elapsed arguments carry none of
            // them, and the timeout handler must still report them.
            mSocket = socket;
            mOptions = opts;
            mInput = input;
            this.stream = stream;
            task = new OutputBuilderThreadTask(stream, socket, opts, input);

            // The timer is created stopped. Every handler that ends the job stops it, so it never
            // gets to fire a second time.
            timeOutTimer = new System.Timers.Timer(ConnectionWorker.TIMEOUT);
            timeOutTimer.Elapsed += timeOutTimer_Elapsed;

            task.OnMessage += task_OnMessage;
            task.OnWorkDone += task_OnWorkDone;
            task.OnError += task_OnError;
            workerThread = new Thread(task.DoWork);

            // The timer starts before the thread, so the 30 seconds cover the whole job, including
            // creating the bridge.
            timeOutTimer.Start();
            workerThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread when DoWork catches an exception. It stops the clock, releases
        /// the bridge and then passes the failure on.
        /// </summary>
        private void task_OnError(object sender, OnConnectionWorkerErrorEventArgs e)
        {
            timeOutTimer.Stop();
            task.Close();
            CallOnError(e.Exception, e.Input, e.Stream, e.Socket);
        }

        /// <summary>
        /// Runs on a thread pool thread once 30 seconds pass without a result. Aborting the worker
        /// thread raises ThreadAbortException inside DoWork, which only logs it. The timeout
        /// reported here is therefore the only event for that job, built from the fields stored by
        /// ProcessInputAsync.
        /// </summary>
        private void timeOutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timeOutTimer.Stop();
            task.Close();
            workerThread.Abort();
            CallOnTimeOut(mOptions, mInput, mSocket, stream);
        }

        /// <summary>
        /// This is the success path. The finished XmlDocument goes out together with the stream and
        /// socket, so the subscriber can write the reply on the same connection.
        /// </summary>
        private void task_OnWorkDone(object sender, OnOutputProcessedEventArgs e)
        {
            timeOutTimer.Stop();
            task.Close();
            CallOnOnOutputProcessed(e.Stream, e.Output, e.Socket, e.Options);
        }

        private void task_OnMessage(object sender, OnMessageEventArgs e)
        {
            CallOnMessage(e.Message);
        }

        /// <summary>
        /// The options come from this worker's field, which is the same object that was given to
        /// the task.
        /// </summary>
        private void CallOnError(Exception ex, AltezoInput input, System.Net.Sockets.NetworkStream netStream, System.Net.Sockets.Socket socket)
        {
            // With no subscriber the error is dropped without any trace.
            if (OnError != null)
                OnError(this, new OnConnectionWorkerErrorEventArgs(ex, input, socket, netStream, mOptions));
        }

        private void CallOnMessage(string message)
        {
            if (OnMessage != null)
                OnMessage(this, new OnMessageEventArgs(message));
        }

        /// <summary>
        /// The event args constructor takes the socket before the output, which is not the order of
        /// this method's parameters.
        /// </summary>
        private void CallOnOnOutputProcessed(NetworkStream stream, XmlDocument output, System.Net.Sockets.Socket socket, WebConnectSettings options)
        {
            if (OnOutputProcessed != null)
                OnOutputProcessed(this, new OnOutputProcessedEventArgs(stream, socket, output, options));
        }

        private void CallOnTimeOut(WebConnectSettings options, AltezoInput input, System.Net.Sockets.Socket socket, NetworkStream netStream)
        {
            if (OnTimeOut != null)
                OnTimeOut(this, new OnConnectionWorkerTimeoutEventArgs(options, input, netStream, socket));
        }

        /// <summary>
        /// Read-only, so a handler cannot swap the stream, socket, output or options.
        /// </summary>
        public class OnOutputProcessedEventArgs : EventArgs
        {
            private NetworkStream stream;
            private System.Net.Sockets.Socket mSocket;
            private System.Xml.XmlDocument mOutput;
            private WebConnectSettings mOptions;

            public NetworkStream Stream
            {
                get { return stream; }
            }

            public System.Net.Sockets.Socket Socket
            {
                get { return mSocket; }
            }
            public System.Xml.XmlDocument Output
            {
                get { return mOutput; }
            }

            public WebConnectSettings Options
            {
                get { return mOptions; }
            }

            public OnOutputProcessedEventArgs(NetworkStream stream, System.Net.Sockets.Socket socket, System.Xml.XmlDocument output, WebConnectSettings options)
            {
                this.stream = stream;
                mSocket = socket;
                mOutput = output;
                mOptions = options;
            }
        }

        /// <summary>
        /// Public fields, unlike OnOutputProcessedEventArgs, so a handler can change them.
        /// </summary>
        public class OnConnectionWorkerErrorEventArgs : EventArgs
        {
            public NetworkStream Stream;
            public Exception Exception;
            public AltezoInput Input;
            public System.Net.Sockets.Socket Socket;
            public WebConnectSettings Options;

            public OnConnectionWorkerErrorEventArgs(Exception ex, AltezoInput input, System.Net.Sockets.Socket socket, NetworkStream netStream, WebConnectSettings options)
            {
                Exception = ex;
                Input = input;
                Socket = socket;
                Options = options;
                Stream = netStream;
            }
        }

        /// <summary>
        /// Carries no exception, because a timeout is detected by the timer and not thrown by the
        /// job.
        /// </summary>
        public class OnConnectionWorkerTimeoutEventArgs : EventArgs
        {
            public NetworkStream Stream;
            public WebConnectSettings Options;
            public AltezoInput Input;
            public System.Net.Sockets.Socket Socket;

            public OnConnectionWorkerTimeoutEventArgs(WebConnectSettings options, AltezoInput input, NetworkStream netStream, System.Net.Sockets.Socket socket)
            {
                Options = options;
                Input = input;
                Socket = socket;
                Stream = netStream;
            }
        }

        /// <summary>
        /// The job that runs on workerThread. It keeps the bridge in a field so that Close, called
        /// from another thread, can reach it.
        /// </summary>
        private class OutputBuilderThreadTask
        {
            public event EventHandler<OnOutputProcessedEventArgs> OnWorkDone;
            public event EventHandler<OnConnectionWorkerErrorEventArgs> OnError;
            public event EventHandler<OnMessageEventArgs> OnMessage;
            WebConnectSettings mOptions;
            AltezoInput mInput;
            /// <summary>
            /// Stays null until DoWork reaches GetBridge, which is why Close checks it.
            /// </summary>
            APortalBridge bridge;

            System.Net.Sockets.Socket mSocket;
            NetworkStream stream;

            public OutputBuilderThreadTask(NetworkStream stream, System.Net.Sockets.Socket socket, WebConnectSettings options, AltezoInput input)
            {
                this.stream = stream;
                mOptions = options;
                mInput = input;
                mSocket = socket;
            }
            private void CallOnError(Exception ex, AltezoInput input, System.Net.Sockets.Socket socket, NetworkStream netStream)
            {
                if (OnError != null)
                    OnError(this, new OnConnectionWorkerErrorEventArgs(ex, input, socket, netStream, mOptions));
            }
            private void CallWorkDone(NetworkStream stream, XmlDocument output, System.Net.Sockets.Socket socket, WebConnectSettings options)
            {
                if (OnWorkDone != null)
                    OnWorkDone(this, new OnOutputProcessedEventArgs(stream, socket, output, options));
            }

            private void CallOnMessage(string message)
            {
                if(OnMessage != null)
                    OnMessage(this, new OnMessageEventArgs(message));
            }
            /// <summary>
            /// Entry point of workerThread. It ends by raising exactly one of work done or error,
            /// unless the thread is aborted.
            /// </summary>
            public void DoWork()
            {
                try
                {
                    // This stays null when DatabaseSettings is null, and then the login check
                    // below is skipped for every request.
                    LorraTo.Authentication.N49Login authn = null;
                    if (mOptions.DatabaseSettings != null)
                    {
                        authn = new LorraTo.Authentication.N49Login(mOptions.DatabaseSettings);
                    }

                    bridge = PortalBridgeFactory.GetBridge(mOptions, mInput);
                    CallOnMessage(string.Format("Retrieved Connection Bridge.  Type: {0}", bridge.GetType().ToString()));
                    bridge.OnMessage += bridge_OnMessage;
                    XmlDocument xmlDoc;
                    // Authenticate is called only when database settings exist and the type is
                    // none of the four authentication types. Those types go straight to the
                    // bridge. For example, with database settings and any other type where
                    // Authenticate returns -1, the reply is the status XML built with false and
                    // "LOGIN", and GetOutput is never called. The bridge has still been created
                    // and announced before this test.
                    if ((authn != null) && (mInput.Type != ConnectionType.AuthenticationLogin && mInput.Type != ConnectionType.AuthenticationChangePassword && mInput.Type != ConnectionType.AuthenticationRequestResetPassword && mInput.Type != ConnectionType.AuthenticationResetPasswordChange) && (authn.Authenticate(mInput) == -1))
                    {
                        xmlDoc = authn.GetN49LoginStatusXML(false, "LOGIN");
                    }
                    else
                    {
                        xmlDoc = bridge.GetOutput();
                    }

                    // Both branches end here, so a rejected login is sent as a normal output and
                    // not as an error.
                    CallWorkDone(stream, xmlDoc, mSocket, mOptions);

                }
                catch (ThreadAbortException)
                {
                    Debug.WriteLine("Timed out and aborted.");

                }
                catch (Exception ex)
                {
                    CallOnError(ex, mInput, mSocket, stream);
                }
                finally
                {
                }
            }

            /// <summary>
            /// Passes the bridge's progress text up to the worker, which passes it on to its own
            /// subscribers.
            /// </summary>
            void bridge_OnMessage(object sender, OnMessageEventArgs e)
            {
                CallOnMessage(e.Message);
            }

            /// <summary>
            /// May run on the timer thread while DoWork is still going. The null check covers a
            /// timeout that comes before the bridge exists.
            /// </summary>
            public void Close()
            {
                if (bridge != null)
                    bridge.Close();
            }
        }
    }
}
