/*
 * Runs a TCP server that accepts clients only from configured IPs. Each client gets its own
 * thread, which reads a length-prefixed payload and turns it into an input object. The input is
 * routed to the connection settings whose decrypted source name matches and handed to a
 * ConnectionWorker; the worker's output is encrypted and written back before the socket is
 * disconnected. Start loads the settings, starts each one, registers the successful ones in
 * mOptions, and arms one-shot timers for a daily log cleanup and for optional daily session
 * resets. Progress and failures are reported through the public events rather than thrown, and an
 * error on a client that is still connected is also sent to that client as an XML ERROR document.
 * Stop ends client threads, closes the listener and shuts sessions down asynchronously, raising
 * OnShutdown when that finishes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using LorraTo.Portal;
using Sage300;
using OblaLor.PortCommunication;
using System.Xml;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Input;
using LorraTo.Settings.Accpac;
using System.IO;

namespace LorraTo
{
    /// <summary>
    /// Subscribe to the events before calling Start, because startup messages and errors are raised
    /// synchronously while Start runs.
    /// </summary>
    public class ServerManager
    {
        private IPortCommunicator mComm;
        /// <summary>
        /// Holds every settings entry loaded by the last Start, including ones whose Start threw.
        /// ResetSession searches this list, while request routing and IP checks use mOptions first.
        /// </summary>
        private List<WebConnectSettings> settingsList;
        Encoding encoding = Encoding.GetEncoding("iso-8859-1");
        /// <summary>
        /// Keyed by decrypted connection name for reset timers, plus one entry under
        /// DeleteLogTimerName. Add throws on a duplicate key, so two settings with the same
        /// decrypted source cannot both get a reset timer.
        /// </summary>
        Dictionary<string, System.Timers.Timer> timers = new Dictionary<string, System.Timers.Timer>();
        /// <summary>
        /// Shares the timers dictionary with connection names, so a connection with this exact name
        /// would collide with the log timer on Add.
        /// </summary>
        private const string DeleteLogTimerName = "DeleteLogsTimer"; 

        private Thread mThreadListen;
        /// <summary>
        /// A thread is added for each accepted connection and none is removed here, so Stop walks
        /// every thread started since construction.
        /// </summary>
        private List<Thread> mThreadPool;
        private TcpListener mListener;
        /// <summary>
        /// Maps each decrypted source name to the WebConnectSettings that started successfully. It
        /// is used for IP checks, request routing, RestartAllSettings and shutdown.
        /// </summary>
        private Hashtable mOptions;

        public event EventHandler<OnErrorEventArgs> OnError;
        public event EventHandler<OnDataTrafficEventArgs> OnReceivedData;
        public event EventHandler<OnDataTrafficEventArgs> OnSendData;
        public event EventHandler<OnMessageEventArgs> OnMessage;
        public event EventHandler OnShutdown;

        public ServerManager()
        {
            mOptions = new Hashtable();
            mThreadPool = new List<Thread>();
        }

        /// <summary>
        /// The steps run in order: load settings, clear old timers and options, arm the log timer,
        /// then start each settings entry. A failure in one entry is reported and the loop moves
        /// on. A failure while loading is reported too, and the listener still starts; ValidIP then
        /// falls back to rereading the settings file for each connection.
        /// </summary>
        public void Start(int iPort)
        {
            try
            {
                settingsList = WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation);
                // Clearing first matters when Start runs again: the old dictionary already holds
                // DeleteLogTimerName, and Add would throw inside SetDeleteLogsTimer.
                ClearTimers(); 
                mOptions.Clear();
                SetDeleteLogsTimer();
                foreach (WebConnectSettings settings in settingsList)
                {
                  try
                  {
                    CallOnMessage("Starting " + Security.Encryptor.Decrypt(settings.Source));
                    if (settings.SettingsType == WebConnectSettingsType.Accpac)
                    {
                        AccpacServerOptions accpac = (AccpacServerOptions)settings;
                        //Set this up to reset at a designated time
                        if (accpac.ResetConnect)
                        {
                            // The timer fires once (AutoReset is false). ResetSession sets a
                            // freshly computed interval and starts it again, so the reset recurs
                            // daily.
                            System.Timers.Timer t = new System.Timers.Timer();


                            var connectionName = Encryptor.Decrypt(settings.Source);
                            var resetTime = GetResetTime(accpac.ResetConnectTime);
                            CallOnMessage(string.Format("Session reset will occur in {0} for {1}.",
                                resetTime, Encryptor.Decrypt(settings.Source))); 
                            t.Interval = resetTime.TotalMilliseconds;
                            // The lambda captures connectionName so the shared handler knows which
                            // settings entry to reset.
                            t.Elapsed += (sender, e) => Timer_Elapsed(sender, e, connectionName);
                            t.AutoReset = false;
                            t.Start();

                            // If a second entry has the same decrypted source, this Add throws.
                            // The catch below reports it, and that entry is neither started nor
                            // registered.
                            this.timers.Add(connectionName, t);
                        }
                    }

                    // When Start throws, the entry is skipped for mOptions but stays in
                    // settingsList. ValidIP and mComm_OnReceiveData can still find it by rereading
                    // the settings file.
                    settings.Start();
                    CallOnMessage("Startup Signin successful for " + Security.Encryptor.Decrypt(settings.Source) + ".");
                    // The key is the decrypted source, which is the name compared against
                    // winput.Source when routing requests.
                    mOptions.Add(Security.Encryptor.Decrypt(settings.Source), settings);    
                  }
                  catch (Exception ex)
                  {
                    CallOnError(ex, null);
                  }
                }
            }
            catch (Exception ex)
            {
                CallOnError(ex, null);
            }

            try
            {
                // Listens on all interfaces. The socket is only started on the listener thread, so
                // a bind failure surfaces through CallOnError in ListenProc.
                mListener = new TcpListener(IPAddress.Any, iPort);
                mThreadListen = new Thread(ListenProc);
                mThreadListen.Start();

            }
            catch (Exception ex)
            {
                OnError(this, new OnErrorEventArgs(ex, new byte[0]));
            }
        }
        /// <summary>
        /// DateTime.Today has hour and minute 0, so GetResetTime returns the time left until the
        /// next midnight.
        /// </summary>
        private void SetDeleteLogsTimer()
        {
            System.Timers.Timer t = new System.Timers.Timer();
            var resetTime = GetResetTime(DateTime.Today);
            CallOnMessage(string.Format("Checking for old Logs in {0}.", resetTime));
            t.Interval = resetTime.TotalMilliseconds;
            t.Elapsed += (sender, e) => DeleteLogsTimer_Elapsed(sender, e);
            t.AutoReset = false;

            this.timers.Add(DeleteLogTimerName, t);

            t.Start();

        }

        /// <summary>
        /// Rearms the one-shot timer after each cleanup. The rearm sits after DeleteLogs in the
        /// same try, so if DeleteLogs throws, the exception is swallowed and no further cleanup is
        /// scheduled.
        /// </summary>
        private void DeleteLogsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                DeleteLogs();

                var resetTime = GetResetTime(DateTime.Today);
                CallOnMessage(string.Format("Checking for old Logs in {0}.", resetTime));
                var timer = this.timers[DeleteLogTimerName];
                timer.Interval = resetTime.TotalMilliseconds;
                timer.Start();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Deletes files in the "logs" folder beside the options file once their last write time is
        /// more than daysToKeepLog days old. For example, with 7, a file written 7 days and 1 hour
        /// ago is deleted and one written 6 days ago is kept. Only files directly in that folder
        /// are checked, and a missing folder makes Directory.GetFiles throw.
        /// </summary>
        private void DeleteLogs()
        {
            int daysToKeepLog = WebConnectSettings.GetDaysToKeepLog();
            string logPath = Path.Combine(Path.GetDirectoryName(WebConnectSettings.OptionsLocation), "logs");
            string[] files = Directory.GetFiles(logPath);
            foreach (string file in files)
            {
                DateTime fileDate = File.GetLastWriteTime(file);
                if (DateTime.Now > fileDate.AddDays(daysToKeepLog))
                {
                    CallOnMessage(string.Format("Deleting Log: {0}", Path.GetFileNameWithoutExtension(file)));
                    File.Delete(file);
                }
            }

        }

        /// <summary>
        /// Only the hour and minute of the argument are used. The method builds that time on
        /// tomorrow's date and subtracts now; if the gap is over 24 hours, the time is still ahead
        /// today, so one day is removed. At 22:00 with a target of 23:30 the gap is 25.5 hours,
        /// giving 1.5 hours. With a target of 02:00 the gap is 4 hours and is kept.
        /// </summary>
        private TimeSpan GetResetTime(DateTime sageResetTime)
        {
            var curTime = DateTime.Now.AddDays(1);
            var sageResetDate = new DateTime(curTime.Year, curTime.Month, curTime.Day, sageResetTime.Hour, sageResetTime.Minute, 0);


            var resetTime = sageResetDate - DateTime.Now;
            // A gap of exactly 24 hours is kept, for example when the target minute equals the
            // current minute with zero seconds elapsed.
            if (resetTime.TotalHours > 24)
            {
                TimeSpan t = new TimeSpan(1, 0, 0, 0);
                resetTime = resetTime.Subtract(t);
            }
            return resetTime;
        }

        /// <summary>
        /// Stops and disposes every existing timer before replacing the dictionary, so reset and
        /// cleanup handlers from an earlier Start no longer fire.
        /// </summary>
        private void ClearTimers()
        {
            if (this.timers != null)
            {
                foreach (var t in this.timers.Values)
                {
                    t.Stop();
                    t.Dispose();
                }
            }

            this.timers = new Dictionary<string, System.Timers.Timer>();
        }


        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so ResetSession runs in
        /// parallel with client threads.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e, string connectionName)
        {
            ResetSession(connectionName);
        }

        /// <summary>
        /// Finds the entry by decrypted source in settingsList. For an entry with ResetConnect, it
        /// stops the settings, rearms its timer, then starts it again. The timer is rearmed before
        /// settings.Start, so the next reset is already scheduled even if this start throws.
        /// </summary>
        private void ResetSession(string connectionName)
        {
            CallOnMessage(string.Format("Restarting {0}", connectionName));
            foreach (WebConnectSettings settings in settingsList)
            {
                if (Security.Encryptor.Decrypt(settings.Source) == connectionName)
                {
                    if (settings.SettingsType == WebConnectSettingsType.Accpac)
                    {
                        AccpacServerOptions ao = (AccpacServerOptions)settings;
                        //Set this up to reset at a designated time
                        if (ao.ResetConnect)
                        {


                            CallOnMessage("Web Connect instance found for " + Encryptor.Decrypt(settings.Source));
                            if (ao.Session != null)
                                CallOnMessage("Old Session Date " + ao.Session.SessionDate.ToShortDateString());
                            settings.Stop();

                            // The indexer throws KeyNotFoundException when no timer exists; only
                            // entries that had ResetConnect set during Start have one.
                            System.Timers.Timer t = this.timers[connectionName];
                            var resetTime = GetResetTime(ao.ResetConnectTime);
                            CallOnMessage(string.Format("Session reset will occur in {0} for {1}.", resetTime, Encryptor.Decrypt(settings.Source)));
                            t.Interval = resetTime.TotalMilliseconds;
                            t.Start();

                            settings.Start();                            
                            CallOnMessage("Restarting Signin successful for " + Encryptor.Decrypt(settings.Source) + ".");
                            if (ao.Session != null)
                                CallOnMessage("New Session Date " + ao.Session.SessionDate.ToShortDateString());
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Runs on mThreadListen. The loop accepts clients until AcceptTcpClient throws
        /// SocketException, which is how Stop ends it after closing the listener socket.
        /// </summary>
        private void ListenProc()
        {
            try
            {
                mListener.Start();
            }
            catch(Exception ex)
            {
                CallOnError(ex, new byte[0]); 
                return;
            }
            while (mListener != null)
            {
                TcpClient tcpclient = null;
                try
                {
                    tcpclient = mListener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    mListener.Stop();
                    return;
                }
                // ConnectionProc uses the receive buffer size as its read chunk size, so this also
                // sets how much is read per call.
                tcpclient.ReceiveBufferSize = 16384;
                tcpclient.SendBufferSize = 16384;
                tcpclient.ReceiveTimeout = 10000;
                tcpclient.SendTimeout = 10000;
                var remoteIP = ((IPEndPoint)tcpclient.Client.RemoteEndPoint).Address.ToString();
                var remotePort = ((IPEndPoint)tcpclient.Client.RemoteEndPoint).Port.ToString(); 
                CallOnMessage("New connection from " + remoteIP + ":" + remotePort + ".");

                try
                {
                    // ValidIP may reread the settings file on each connection when no running
                    // entry matches.
                    if (!ValidIP(remoteIP))
                    {
                        CallOnError(new Exception("Data sent from invalid IP: " + tcpclient.Client.RemoteEndPoint.ToString()), new byte[0]);
                    }
                    else
                    {
                        // Each accepted client gets a dedicated thread, tracked in mThreadPool so
                        // Stop can join or abort it.
                        Thread t = new Thread(ConnectionProc);
                        mThreadPool.Add(t);
                        t.Start(tcpclient);

                    }
                }
                catch (Exception ex)
                {

                    CallOnError(ex, new byte[0]);
                    tcpclient.GetStream().Close(); 
                    tcpclient.Close();  
                }
            }
        }

        /// <summary>
        /// Expects eight bytes of ASCII decimal length first, then the payload, which is read in
        /// chunks until the byte count reaches that length or the peer closes. For example, a
        /// prefix "00000512" gives a PackageSize of 512. A prefix that is not a number raises
        /// FormatException, which is reported, and whatever was collected (then nothing) is still
        /// passed to mComm_OnReceiveData.
        /// </summary>
        private void ConnectionProc(object arg)
        {
            TcpClient tcpclient = (TcpClient)arg;
            NetworkStream netstream = tcpclient.GetStream();
            int responseCount = 0;
            int bufferSize = tcpclient.ReceiveBufferSize;
            byte[] responseBuilder = new byte[bufferSize];
            List<byte> dataBuilder = new List<byte>();
            int len = 0;
            byte[] sizeBuffer = new byte[8]; 
            int sizeBytes = 0;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            int PackageSize = 0;
            CallOnMessage("ConnectionProc started"); 
            try
            {
                

                sw.Start(); 
                int i = 0;
                // Reads one byte per call. The stopwatch check breaks out after more than five
                // seconds, leaving a partly filled prefix, which then usually fails to parse.
                while (sizeBytes < sizeBuffer.Length)
                {
                    sizeBytes += netstream.Read(sizeBuffer, i++, 1);
                    if (sw.Elapsed.Seconds > 5)
                    {
                        sw.Stop(); 
                        CallOnMessage("Obtain package size operation timeout."); 
                        break;
                    }
                }

                PackageSize = Convert.ToInt32(Encoding.Default.GetString(sizeBuffer)); 

                CallOnMessage("package size calculated to: " + PackageSize); 
                do
                {
                    // Zeroing the buffer before each read means a short read leaves zeros, not the
                    // previous chunk, after the new bytes. The whole buffer, not just len bytes,
                    // is passed to WebEncryptor.TrimData.
                    Array.Clear(responseBuilder, 0, bufferSize);
                    len = netstream.Read(responseBuilder, 0, responseBuilder.Length);
                    if (len == 0)
                        break;
                    // Counts raw bytes read before trimming, so the loop stops by wire length, not
                    // by trimmed length.
                    responseCount += len;

                    dataBuilder.AddRange(WebEncryptor.TrimData(responseBuilder));
                }
                while (responseCount < PackageSize);
            }
            catch (FormatException)
            {
                CallOnError(new Exception("Please provide the length for your package."), null);
            }
            catch (Exception ex)
            {
                CallOnMessage("ConnectionProc " + ex.Message); 
                netstream.Close();
                if (tcpclient.Connected)
                    tcpclient.Close();

            }

            try
            {
                // A false return would close the connection here. Every path of
                // mComm_OnReceiveData returns true, so closing is left to the worker handlers or
                // the error path that disconnects.
                if (!mComm_OnReceiveData(netstream, new OnReceiveDataEventArgs(tcpclient.Client, dataBuilder.ToArray())))
                {
                    netstream.Close();
                    tcpclient.Close();
                }
            }
            catch (Exception)
            {
                //do nothing
            }

        }

        private void portalManager_startup_OnSignOnTimeout(object sender, PortalManagerEventHandler e)
        {
            CallOnMessage("Startup Signin failed on timeout for " + Security.Encryptor.Decrypt(e.Options.Source) + ".");
        }

        /// <summary>
        /// Subscribed when a request arrives for a settings entry that is not signed in; this
        /// handler and the next only log.
        /// </summary>
        private void portalManager_startup_SignOnSuccessful(object sender, PortalManagerEventHandler e)
        {
            CallOnMessage("Startup Signin successful for " + Security.Encryptor.Decrypt(e.Options.Source) + ".");
        }

        private void portalManager_startup_SignOnFail(object sender, PortalManagerFailEventHandler e)
        {
            CallOnMessage("Startup Signin failed for " + Security.Encryptor.Decrypt(e.Options.Source) + ".");

            if (e.Error != null)
            {
                CallOnMessage("Error: " + e.Error.ToString());
            }
        }

        /// <summary>
        /// Order matters. Client threads are ended first, each joined for up to a second and
        /// aborted if still running. Then the listener closes, which makes ListenProc's accept
        /// throw and exit. Last, ShutdownManager receives mOptions and signs sessions off
        /// asynchronously. Reset and log timers are not touched here.
        /// </summary>
        public void Stop()
        {
            //Call out to stop all active Client Sessions..
            foreach (var t in this.mThreadPool)
            {
                try
                {
                    // A session that is ending is let end: aborting a thread as it exits crashes Mono.
                    if (!t.Join(1000))
                        t.Abort();
                }
                catch
                {

                }
            }
            //Stop Server Session..
            try
            {
                // Closing the underlying socket wakes the thread blocked in AcceptTcpClient with a
                // SocketException.
                mListener.Server.Close();
                mListener.Stop();
                if (!mThreadListen.Join(1000))
                    mThreadListen.Abort();
            }
            catch
            {

            }

            // shutdown accpac sessions..
            ShutdownManager shutdown = new ShutdownManager(mOptions, mComm);
            // Subscribing before ShutdownAsync ensures a completion that happens quickly is still
            // observed.
            shutdown.OnShutdownComplete += shutdown_OnShutdownComplete; 
            shutdown.ShutdownAsync(); 

        }

        /// <summary>
        /// The sender passed on to OnShutdown subscribers is the ShutdownManager, not this server.
        /// </summary>
        void shutdown_OnShutdownComplete(object sender, ShutdownManager.OnShutdownCompleteEventArgs e)
        {
            CallOnMessage("Shutdown complete.  Success: " + e.SuccessCount + " Fail: " + e.FailCount + " Timeout: " + e.TimeoutCount); 
            if (OnShutdown != null)
            {
                OnShutdown(sender, new EventArgs()); 
            }
        }

        /// <summary>
        /// Handles one request in stages: parse the raw bytes, check completeness, build the full
        /// input, log a copy with any password masked, process it, resolve settings, check sign-in,
        /// then hand off to a ConnectionWorker. Each failing stage reports through the
        /// four-argument CallOnError, which also sends an ERROR reply and disconnects. Every path
        /// returns true.
        /// </summary>
        private bool mComm_OnReceiveData(object sender, OnReceiveDataEventArgs e)
        {
            NetworkStream netStream = (NetworkStream)sender;



            try
            {

                CallOnReceivedData(e.Data);
                CallOnMessage("Received Data from " + e.Socket.RemoteEndPoint + ".");
                bool isValid = true;

                AltezoInput input;

                try
                {
                    // Builds a preliminary input from the raw bytes. A result with no data is
                    // treated as an error and answered immediately.
                    input = InputFactory.GetIncompleteInput(e.Data);

                    if (input.Data.Length == 0)
                    {
                        CallOnError(new Exception("Empty data received from " + e.Socket.RemoteEndPoint + "."), input.Data, netStream, e.Socket);
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    CallOnError(ex, e.Data, netStream, e.Socket);
                    return true;
                }

                bool isComplete;
                try
                {
                    // A CryptographicException reports an empty payload instead of the received
                    // bytes and dumps those bytes to a file through saveBytes.
                    isComplete = input.IsComplete();
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    CallOnError(ex, new byte[0], netStream, e.Socket);
                    saveBytes(e.Data);
                    return true;
                }
                catch (Exception ex)
                {
                    CallOnError(ex, e.Data, netStream, e.Socket);
                    return true;
                }
                if (isComplete)
                {
                    try
                    {

                        AltezoInput winput = InputFactory.GetInput(input);
                        XmlDocument doc = winput.GetDocument();
                        // The password is masked only for the log message. A LOGIN/PASSWORD node
                        // is replaced with *****. Without that node, any text between the
                        // CUSTPASSW parameter markers is replaced with '*' characters.
                        XmlNode pass = doc.SelectSingleNode("//LOGIN/PASSWORD");
                        if (pass != null)
                        {
                            pass.InnerText = "*****";
                        }
                        else
                        {
                            doc.InnerXml = Helpers.StringHelpers.ReplaceBetween(doc.InnerXml, "OPTFIELD='CUSTPASSW' AND VALUE='", "'</PARAM>", '*');
                        }
                        CallOnMessage("XML received: " + doc.InnerXml.ToString());
                        winput.Process();
                        CallOnMessage("XML Processed.");

                        // The Hashtable indexer returns null for a missing key. That leads to the
                        // fallback below, which rereads the settings file.
                        WebConnectSettings options = (WebConnectSettings)mOptions[winput.Source];

                        if (options == null)
                        {
                            //Lets try one more time
                            var newListings = WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation);
                            // With exactly one configured entry, the running entry under its name
                            // is used whatever Source the request carried, provided that entry
                            // started.
                            if (newListings.Count == 1)
                            {
                                string connectionName = Security.Encryptor.Decrypt(newListings[0].Source);
                                options = (WebConnectSettings)mOptions[connectionName];
                                if (options == null)
                                    throw new Exception("No connect info has been set up on the server.");
                            }
                            else
                            {
                                // With several entries, a listing whose name matches the request
                                // but never started is accepted only for an UpdateSettings
                                // command, so broken settings can still be changed.
                                foreach (var newListing in newListings)
                                {
                                    string connectionName = "";
                                    connectionName = Security.Encryptor.Decrypt(newListing.Source);
                                    if (connectionName.Equals(winput.Source))
                                    {
                                        //This option didn't start yet as something was wrong with the connect info.. However, if we have update settings, we need to proceed as this settings are their to be changed..
                                        if (winput.InputType == InputType.Command && winput.Type == ConnectionType.UpdateSettings)
                                        {
                                            //Declare as Valid..
                                            options = newListing;
                                        }
                                        else
                                        {
                                            throw new Exception(string.Format("{0} was unable to start successfully.  Please restart Altezo Connect", connectionName));
                                        }
                                    }
                                }
                                if (options == null)
                                    throw new Exception(string.Format("Unable to find Connect option {0}", winput.Source));
                            }
                        }

                        CallOnMessage(string.Format("Using option {0}.", Encryptor.Decrypt(options.Source)));

                        if (options.SettingsType == WebConnectSettingsType.Accpac)
                        {
                            AccpacServerOptions aopts = (AccpacServerOptions)options;
                            // When the session is not signed in, a background sign-on starts and
                            // this request fails at once. The client receives "Session not
                            // initialized" as an ERROR reply and may retry.
                            if (!aopts.SignedIn && !(winput.InputType == InputType.Command && winput.Type == ConnectionType.UpdateSettings))
                            {
                                IPortalManager pm = PortalManagerFactory.GetPortalManager(options);
                                pm.OnSignOnSuccessful += portalManager_startup_SignOnSuccessful;
                                pm.OnSignOnFail += portalManager_startup_SignOnFail;
                                pm.OnSignOnTimeout += portalManager_OnSignOnTimeout;
                                pm.SignOnAsync();
                                throw new Exception("Session not initialized.  Attempting to reconnect.");
                            }
                        }

                        // A new worker is created for each request, and its events drive the
                        // reply. Processed output is sent and the socket disconnected; errors are
                        // reported and may trigger a sign-out and sign-on; a timeout is reported
                        // to the client.
                        ConnectionWorker worker = new ConnectionWorker();
                        worker.OnError += worker_OnError;
                        worker.OnMessage += worker_OnMessage;
                        worker.OnTimeOut += worker_OnTimeOut;
                        worker.OnOutputProcessed += new EventHandler<ConnectionWorker.OnOutputProcessedEventArgs>(worker_OnOutputProcessed);
                        worker.ProcessInputAsync(netStream, e.Socket, options, winput);
                    }
                    catch (Exception ex)
                    {
                        CallOnError(ex, input.Data, netStream, e.Socket);
                        return true;
                    }

                }
                else
                {
                    CallOnError(new Exception("Data from " + e.Socket.RemoteEndPoint.ToString() + " is incomplete."), e.Data, netStream, e.Socket);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CallOnError(ex, e.Data, netStream, e.Socket);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Sends the output, disconnects and disposes the stream. When sending fails, the error is
        /// reported with the encrypted output bytes, and CallOnError tries once more to send an
        /// ERROR reply if the socket is still connected.
        /// </summary>
        void worker_OnOutputProcessed(object sender, ConnectionWorker.OnOutputProcessedEventArgs e)
        {
            try
            {
                SendXmlDocument(e.Stream, e.Output, e.Options, e.Socket);
                CallOnMessage("Closing socket " + e.Socket.RemoteEndPoint + ".");
                e.Socket.Disconnect(false);
            }
            catch (Exception ex)
            {
                byte[] retval = WebEncryptor.EncryptFromString(e.Output.InnerXml, WebConnectSettings.GetRealKey());
                CallOnError(ex, retval, e.Stream, e.Socket);
            }

            try
            {
                e.Stream.Dispose();
            }
            catch
            {
            }
        }

        void worker_OnMessage(object sender, OnMessageEventArgs e)
        {
            CallOnMessage(e.Message);
        }

        /// <summary>
        /// When the error message contains Globals.ServerInvalid, the session is signed out and
        /// then signed on again. Each sign-out outcome (success, fail or timeout) starts a new
        /// sign-on.
        /// </summary>
        void worker_OnError(object sender, ConnectionWorker.OnConnectionWorkerErrorEventArgs e)
        {
            CallOnError(e.Exception, e.Input, e.Stream, e.Socket);
            if (e.Exception.Message.Contains(Globals.ServerInvalid))
            {
                try
                {
                    IPortalManager pm = PortalManagerFactory.GetPortalManager(e.Options);

                    pm.OnSignOffSuccessful += portalManager_restart_OnSignOffSuccessful;
                    pm.OnSignOffFail += portalManager_restart_OnSignOffFail;
                    pm.OnSignOffTimeout += portalManager_restart_OnSignOffTimeout;
                    pm.SignOutAsync();
                }
                catch (Exception ex)
                {
                    Helpers.Logger.Write(ex.Message);
                }
            }
        }

        void worker_OnTimeOut(object sender, ConnectionWorker.OnConnectionWorkerTimeoutEventArgs e)
        {
            CallOnError(new Exception("Timeout on request for data."), new byte[0], e.Stream, e.Socket);
        }

        /// <summary>
        /// A sign-out timeout is reported, then a fresh portal manager signs on anyway.
        /// </summary>
        void portalManager_restart_OnSignOffTimeout(object sender, PortalManagerEventHandler e)
        {
            CallOnError(new Exception("Unable to sign out of session via time out for " + Security.Encryptor.Decrypt(e.Options.Source) + "."), null);

            IPortalManager portalManager = PortalManagerFactory.GetPortalManager(e.Options);
            portalManager.OnSignOnSuccessful += portalManager_OnSignOnSuccessful;
            portalManager.OnSignOnFail += portalManager_OnSignOnFail;
            portalManager.OnSignOnTimeout += portalManager_OnSignOnTimeout;
            portalManager.SignOnAsync();
        }

        void portalManager_restart_OnSignOffFail(object sender, PortalManagerFailEventHandler e)
        {
            CallOnError(new Exception("Unable to sign out of session for " + Security.Encryptor.Decrypt(e.Options.Source) + "."), null);

            IPortalManager portalManager = PortalManagerFactory.GetPortalManager(e.Options);
            portalManager.OnSignOnSuccessful += portalManager_OnSignOnSuccessful;
            portalManager.OnSignOnFail += portalManager_OnSignOnFail;
            portalManager.OnSignOnTimeout += portalManager_OnSignOnTimeout;
            portalManager.SignOnAsync();
        }

        void portalManager_restart_OnSignOffSuccessful(object sender, PortalManagerEventHandler e)
        {
            CallOnMessage("Successfully signed out of " + Security.Encryptor.Decrypt(e.Options.Source) + ".");

            IPortalManager portalManager = PortalManagerFactory.GetPortalManager(e.Options);
            portalManager.OnSignOnSuccessful += portalManager_OnSignOnSuccessful;
            portalManager.OnSignOnFail += portalManager_OnSignOnFail;
            portalManager.OnSignOnTimeout += portalManager_OnSignOnTimeout;
            portalManager.SignOnAsync();
        }

        /// <summary>
        /// Restarts only entries in mOptions, meaning those that started successfully. No handlers
        /// are attached, so the outcome of RestartAsync is not reported here.
        /// </summary>
        public void RestartAllSettings()
        {
            CallOnMessage("Restarting options.");
            foreach (var s in mOptions.Values)
            {
                var options = (WebConnectSettings)s;
                IPortalManager pm = PortalManagerFactory.GetPortalManager(options);
                CallOnMessage(string.Format("Restarting {0}", Security.Encryptor.Decrypt(options.Source)));
                pm.RestartAsync();
            }
        }

        void portalManager_OnSignOnTimeout(object sender, PortalManagerEventHandler e)
        {
            CallOnError(new Exception("Startup Signin failed on timeout for " + Security.Encryptor.Decrypt(e.Options.Source) + "."), null);
        }

        void portalManager_OnSignOnFail(object sender, PortalManagerFailEventHandler e)
        {
            CallOnError(new Exception("Startup Signin failed on " + Security.Encryptor.Decrypt(e.Options.Source) + "."), null);
        }

        void portalManager_OnSignOnSuccessful(object sender, PortalManagerEventHandler e)
        {
            CallOnMessage("Signin successful for " + Security.Encryptor.Decrypt(e.Options.Source) + ".");
        }

        /// <summary>
        /// The file name joins unpadded date parts, so month 1 with day 12 and month 11 with day 2
        /// both produce the digits 112. Two dumps in the same second overwrite each other. The path
        /// is relative, so the file lands in the process working directory.
        /// </summary>
        private void saveBytes(byte[] data)
        {

            DateTime now = DateTime.Now;
            string fileName = "cryptoError";
            fileName += now.Year;
            fileName += now.Month;
            fileName += now.Day;
            fileName += now.Hour;
            fileName += now.Minute;
            fileName += now.Second;
            fileName += ".dat";

            System.IO.File.WriteAllBytes(fileName, data);



        }

        private void mComm_OnError(object sender, OblaLor.PortCommunication.OnErrorEventArgs e)
        {

            Exception ex = e.Error;
            CallOnError(ex, new byte[0]);

        }

        /// <summary>
        /// Checks the running entries first and logs each expected IP. It then rereads the settings
        /// file, so an entry that failed to start still admits its IP, with a warning message.
        /// </summary>
        private bool ValidIP(string strIP)
        {
            IDictionaryEnumerator iter = this.mOptions.GetEnumerator();
            iter.Reset();

            while (iter.MoveNext())
            {
                WebConnectSettings so = (WebConnectSettings)iter.Value;

                string AcceptIP = Security.Encryptor.Decrypt(so.AcceptedIP);
                CallOnMessage("Expecting IP " + AcceptIP);
                if (IsAcceptedIP(strIP, AcceptIP))
                    return true;

            }
            //Lets try one more time just in case
            CallOnMessage("Unable to find IP " + strIP);
            var newListings = WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation);
            foreach (WebConnectSettings so in newListings)
            {
                string AcceptIP = Security.Encryptor.Decrypt(so.AcceptedIP);
                if (IsAcceptedIP(strIP, AcceptIP))
                {
                    CallOnMessage("IP found in option that did not start successfully.  Connect may not run as expected.");
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// An empty or null accepted value admits any client. Both values are parsed as IP
        /// addresses when possible and compared as addresses; otherwise the trimmed text is
        /// compared ignoring case. An accepted value with surrounding spaces therefore still
        /// matches.
        /// </summary>
        private static bool IsAcceptedIP(string remoteIP, string acceptIP)
        {
            if (string.IsNullOrEmpty(acceptIP))
                return true;
            string expected = acceptIP.Trim();
            IPAddress remote, accepted;
            if (IPAddress.TryParse(remoteIP, out remote) && IPAddress.TryParse(expected, out accepted))
                return remote.Equals(accepted);
            return string.Equals(remoteIP, expected, StringComparison.OrdinalIgnoreCase);
        }

        private WebConnectSettings GetFirstServerOptions()
        {
            IDictionaryEnumerator iter = this.mOptions.GetEnumerator();
            WebConnectSettings so;
            iter.Reset();
            iter.MoveNext();
            so = (WebConnectSettings)iter.Value;
            return so;
        }

        /// <summary>
        /// Serializes the document as UTF-8 with an XML declaration, reads it back as a string, and
        /// encrypts it with WebConnectSettings.GetRealKey(). It writes only while the socket
        /// reports Connected. A write failure is reported with the encrypted bytes rather than
        /// thrown.
        /// </summary>
        private void SendXmlDocument(NetworkStream stream, XmlDocument doc, WebConnectSettings opts, Socket s)
        {
            CallOnMessage("Sending document: \r\n" + doc.InnerXml);
            StreamReader reader;
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings wrtSettings = new XmlWriterSettings();
            wrtSettings.Encoding = Encoding.UTF8;
            wrtSettings.OmitXmlDeclaration = false;
            XmlWriter w = XmlWriter.Create(ms, wrtSettings);

            doc.Save(w);
            ms.Position = 0;
            reader = new StreamReader(ms);


            string temp = reader.ReadToEnd();
            byte[] xmlBytes = WebEncryptor.EncryptFromString(temp, WebConnectSettings.GetRealKey());
            if (s.Connected)
            {
                CallOnSendData(xmlBytes);
                try
                {
                    stream.Write(xmlBytes, 0, xmlBytes.Length);
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    CallOnError(ex, xmlBytes);
                }
            }
            else
            {
                CallOnMessage("Error: Socket is closed.");
            }
        }

        private void CallOnError(Exception ex, AltezoInput input, NetworkStream stream, Socket socket)
        {
            CallOnError(ex, input.Data, stream, socket);

        }

        /// <summary>
        /// Raises OnError, then, if the socket is still connected, sends an
        /// &lt;XML&gt;&lt;ERROR&gt;message&lt;/ERROR&gt;&lt;/XML&gt; reply. The finally block
        /// disconnects the socket whether or not sending succeeded.
        /// </summary>
        private void CallOnError(Exception ex, byte[] data, NetworkStream stream, Socket socket)
        {
            CallOnError(ex, data);
            if (!socket.Connected)
            {
                CallOnError(new Exception("Socket not open."), new byte[0]);
            }
            else
            {
                XmlDeclaration dec;
                XmlDocument empty = new XmlDocument();
                dec = empty.CreateXmlDeclaration("1.0", null, null);
                XmlNode xml = empty.CreateElement("XML");
                XmlNode error = empty.CreateElement("ERROR");
                error.InnerText = ex.Message;
                xml.AppendChild(error);
                empty.AppendChild(xml);

                try
                {
                    SendXmlDocument(stream, empty, null, socket);
                }
                catch (Exception exp)
                {
                    CallOnError(exp, null);
                }
                finally
                {
                    CallOnMessage("Closing socket " + socket.RemoteEndPoint + ".");
                    socket.Disconnect(false);
                }
            }
        }

        /// <summary>
        /// A null payload is replaced with an empty array, so handlers never receive null data.
        /// Nothing is raised when no handler is subscribed.
        /// </summary>
        private void CallOnError(Exception ex, byte[] data)
        {
            if (OnError != null)
            {
                if (data == null)
                {
                    data = new byte[0];
                }
                OnError(this, new OnErrorEventArgs(ex, data));
            }
        }

        private void CallOnReceivedData(byte[] data)
        {
            if (OnReceivedData != null)
            {
                OnReceivedData(this, new OnDataTrafficEventArgs(data));
            }
        }


        private void CallOnSendData(byte[] data)
        {
            if (OnSendData != null)
            {
                OnSendData(this, new OnDataTrafficEventArgs(data));
            }
        }

        private void CallOnMessage(string message)
        {
            if (OnMessage != null)
            {
                OnMessage(this, new OnMessageEventArgs(message));
            }
        }
    }

    /// <summary>
    /// Carries the exception and the related bytes. Data is never null when raised through
    /// CallOnError, though Start's listener failure passes an empty array directly.
    /// </summary>
    public class OnErrorEventArgs : EventArgs
    {
        public Exception Exception;
        public byte[] Data;

        public OnErrorEventArgs(Exception ex, byte[] data)
        {
            this.Exception = ex;
            this.Data = data;
        }
    }

    public class OnDataTrafficEventArgs : EventArgs
    {
        public byte[] Data;

        public OnDataTrafficEventArgs(byte[] data)
        {
            this.Data = data;
        }
    }

    public class OnMessageEventArgs : EventArgs
    {
        public string Message;

        public OnMessageEventArgs(string message)
        {
            this.Message = message;
        }
    }
}
