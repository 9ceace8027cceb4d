/*
 * Hosts a ServerManager as a Windows service, listening on a port read from the settings. Main
 * either calls OnStart directly in an interactive session or hands the service to ServiceBase.Run.
 * OnStart creates the manager, wires its events and starts it. Message events are written to a
 * daily log file in a logs folder beside the options file, when logging is enabled. Errors go to
 * the Windows event log with their data decrypted. The installer class registers the service to
 * start automatically under the LocalSystem account.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using OblaLor.ErrorHandler;
using LorraTo;
using LorraTo.Security;
using LorraTo.Settings;

namespace AccpacServerApp
{
    class AccpacService : ServiceBase
    {
        public const string SERVICENAME = "Veltato Connect";
       /// <summary>
       /// Read once, when the class is first used, so a change to the port setting only takes
       /// effect after the process restarts.
       /// </summary>
       private static Int32 port = WebConnectSettings.GetConnectPort();
        private ServerManager manager = null;

        public AccpacService()
        {
            ServiceName = SERVICENAME;
            // A service normally starts with the system directory as its working directory, so
            // this makes relative paths resolve against the executable's folder.
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory); //must set this here for PSOD 

            // The folder holding the options file.
            String file = Path.GetDirectoryName(WebConnectSettings.OptionsLocation);
            ErrorManager errMan = new ErrorManager();

            //register hooks
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.CanStop = true;

        }

        static void Main(string[] args)
        {
            try
            {
                // Any exception here ends the process silently through the empty catch below.
                String file = Path.GetDirectoryName(WebConnectSettings.OptionsLocation);
                ErrorManager errMan = new ErrorManager();
                AccpacService service = new AccpacService();

                // When run from a console or debugger there is no service control manager to call
                // OnStart, so it is invoked here by hand.
                if (Environment.UserInteractive)
                {
                    service.OnStart(args);
                }
                else
                {
                    ServiceBase.Run(service);
                }
            }

            catch
            {
                //best not to do anything with this
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                String file = Path.GetDirectoryName(WebConnectSettings.OptionsLocation);
                ErrorManager errMan = new ErrorManager();

                // A new manager is created on each start, and its handlers are attached before
                // Start so events raised during startup are caught.
                manager = new ServerManager();
                manager.OnError += new EventHandler<OnErrorEventArgs>(manager_OnError);
                manager.OnReceivedData += new EventHandler<OnDataTrafficEventArgs>(manager_OnReceivedData);
                manager.OnSendData += new EventHandler<OnDataTrafficEventArgs>(manager_OnSendData);
                manager.OnMessage += new EventHandler<OnMessageEventArgs>(manager_OnMessage);
                manager.OnShutdown += new EventHandler(manager_OnShutdown);
                manager.Start(port);
                base.OnStart(args);

            }
            catch (Exception ex)
            {
                // The event log source is the service name, and Stop then asks the service control
                // manager to stop the service, which leads to OnStop.
                EventLog.WriteEntry(SERVICENAME, "Error: " + ex.Message);
                this.Stop();
            }
        }

        /// <summary>
        /// Raised by the manager once ServerManager.Stop, called from OnStop, has signed off the
        /// sources; only the base stop handler runs, so manager.Stop is not called again from here.
        /// </summary>
        void manager_OnShutdown(object sender, EventArgs e)
        {
            base.OnStop();
        }

        void manager_OnMessage(object sender, OnMessageEventArgs e)
        {
            // The logs folder is derived from the folder that holds the options file, not from the
            // working directory.
            String file = Path.GetDirectoryName(WebConnectSettings.OptionsLocation);
            if (WebConnectSettings.IsLogging())
            {
                ErrorManager errMan = new ErrorManager();
                String errors = errMan.AddError(e.Message);
                try
                {
                    // The pattern yyyy.MM.dd gives a four-digit year and a two-digit month and day
                    // joined by dots, so each day gets its own file. The en-US culture keeps the
                    // calendar and digits fixed whatever the machine's locale.
                    String logFile = DateTime.Now.ToString("yyyy.MM.dd", System.Globalization.CultureInfo.GetCultureInfo("en-US")) + ".log";
                    FileInfo logInfo = new FileInfo(file + "\\logs\\" + logFile);
                    // Creates the logs folder and any missing parents, and has no effect when it
                    // already exists.
                    logInfo.Directory.Create();
                    errMan.WriteErrorsToFile(logInfo.FullName);
                }
                catch (IOException)
                {
                    //Cannot do anything, log would be write locked anyway
                }
                catch (Exception ex)
                {
                    // Other failures go to the event log with both the exception and the original
                    // message, so the message text is kept somewhere.
                    String eventErr = "Error writing log :\r\n";
                    eventErr += ex.ToString();
                    eventErr += "\r\nMessage:\r\n";
                    eventErr += e.Message;
                    EventLog.WriteEntry(SERVICENAME, eventErr, EventLogEntryType.Error);
                }
            }
        }

        void manager_OnSendData(object sender, OnDataTrafficEventArgs e)
        {
        }

        void manager_OnReceivedData(object sender, OnDataTrafficEventArgs e)
        {
        }

        void manager_OnError(object sender, OnErrorEventArgs e)
        {
            String eventErr = "Exception occured.\r\n";
            eventErr += "Exception: " + e.Exception.ToString() + "\r\n";
            try
            {
                // The payload is decrypted with the key from the settings, and any failure is
                // caught. The entry is then written with a fixed note instead of the data, so it
                // is never skipped.
                eventErr += "Data: " + WebEncryptor.DecryptToString(e.Data, WebConnectSettings.GetRealKey());
            }
            catch
            {
                eventErr += "Data: Unable to decrypt error data.";
            }
            EventLog.WriteEntry(SERVICENAME, eventErr, EventLogEntryType.Error);
        }


        protected override void OnStop()
        {
            // The manager is null if OnStart never ran or failed before assigning it.
            if (manager !=null)
            manager.Stop();
        }

        /// <summary>
        /// This override and the ones below only pass through to the base implementations.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnContinue()
        {
            base.OnContinue();
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
        }

        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }

        /// <summary>
        /// Decrypts with the same key source as manager_OnError.
        /// </summary>
        private String GetUnencryptedData(byte[] data)
        {
            return WebEncryptor.DecryptToString(data, WebConnectSettings.GetRealKey());
        }

    }


    [RunInstaller(true)]
public class AccpacServiceInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
        private ServiceInstaller serviceInstaller = new ServiceInstaller();
        

        public AccpacServiceInstaller() :base()
        {
            // Instantiate installers for process and services.
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            ServiceInstaller serviceInstaller = new ServiceInstaller();

            // The services run under the system account.
            processInstaller.Account = ServiceAccount.LocalSystem;
            processInstaller.Username = null;
            processInstaller.Password = null;

            // The display name and service name match the SERVICENAME value used by AccpacService.
            serviceInstaller.DisplayName = "Veltato Connect";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            // Delayed automatic start launches the service shortly after the other automatic
            // services at boot.
            serviceInstaller.DelayedAutoStart = true;

            // ServiceName must equal those on ServiceBase derived classes.
            serviceInstaller.ServiceName = "Veltato Connect";

            // Add installers to collection.
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }

        private void InitializeComponent()
        {
            this.BeforeUninstall += new InstallEventHandler(AccpacServiceInstaller_BeforeUninstall);

        }

        void AccpacServiceInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            // Pauses in an attached debugger, or offers to attach one, before uninstalling
            // continues.
            System.Diagnostics.Debugger.Break();
        }
         
    }

}
