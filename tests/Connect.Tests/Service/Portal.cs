using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LorraTo;
using LorraTo.Bridges;
using LorraTo.Input;
using LorraTo.Security;
using LorraTo.Settings;

namespace Connect.Tests.Service
{
    /// <summary>
    /// Requests run as ServerManager and ConnectionWorker join them (decrypt, InputFactory, PortalBridgeFactory,
    /// GetOutput), on a temp copy of the PortalSetup.xml that ships with the service and a fresh stand-in data folder.
    /// </summary>
    public sealed class Portal : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "connect-tests", Path.GetRandomFileName());
        readonly string options = WebConnectSettings.OptionsLocation;
        readonly Dictionary<string, WebConnectSettings> started = new Dictionary<string, WebConnectSettings>();

        public Portal()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Folder, "data"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortalSetup.xml"), Path.Combine(Folder, "PortalSetup.xml"));
            WebConnectSettings.OptionsLocation = Path.Combine(Folder, "PortalSetup.xml");
            System.Data.SqlClient.SqlConnection.ClearAllPools(); // a pooled connection would still be on the last test's data folder
        }

        /// <summary>The named source of the settings file, started as ServerManager.Start starts it.</summary>
        public WebConnectSettings Source(string name)
        {
            if (!started.ContainsKey(name))
            {
                WebConnectSettings settings = WebConnectSettings.GetServerSettings().Find(s => Encryptor.Decrypt(s.Source) == name);
                settings.Start();
                started[name] = settings;
            }
            return started[name];
        }

        /// <summary>The answer to one request (the XML a client would send) from the named source.</summary>
        public XmlDocument Run(string source, string xml)
        {
            AltezoInput input = InputFactory.GetInput(InputFactory.GetIncompleteInput(WebEncryptor.EncryptFromString(xml, WebConnectSettings.GetRealKey())));
            input.Process();
            return PortalBridgeFactory.GetBridge(Source(source), input).GetOutput();
        }

        public void Dispose()
        {
            foreach (WebConnectSettings settings in started.Values)
                settings.Stop();
            WebConnectSettings.OptionsLocation = options;
        }
    }
}
