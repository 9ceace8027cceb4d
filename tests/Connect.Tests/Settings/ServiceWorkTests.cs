/*
 * Starts a ServerManager on a free port over a Portal's settings and data folder, then runs its
 * background work: Stop, a session reset, a log purge, and signing on again after a session was
 * closed. The mOptions table and the ResetSession and DeleteLogs methods are private, so they are
 * reached through reflection and run at once instead of on the timers. Messages from OnMessage go
 * into a list guarded by a lock, and WaitFor polls that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Connect.Tests.Service;
using LorraTo;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using Sage300;
using Xunit;

namespace Connect.Tests.Settings
{
    /// <summary>
    /// The service's background work on a started ServerManager: stopping, and what its timers and its worker-error
    /// handler call (invoked directly, not waiting for the clock).
    /// </summary>
    public class ServiceWorkTests : IDisposable
    {
        readonly Portal portal;
        readonly ServerManager manager = new ServerManager();
        readonly List<string> messages = new List<string>();
        readonly int port;

        public ServiceWorkTests()
        {
            SqlStandIn.Start();
            portal = new Portal();
            port = ServerManagerTests.FreePort();
            manager.OnMessage += (s, e) => { lock (messages) messages.Add(e.Message); };
            manager.OnError += (s, e) => { };
            manager.Start(port);
        }

        public void Dispose()
        {
            manager.Stop();
            portal.Dispose();
        }

        /// <summary>
        /// mOptions is a Hashtable keyed by source name, and the "Accpac" entry is cast to its
        /// settings type.
        /// </summary>
        AccpacServerOptions Accpac => (AccpacServerOptions)((Hashtable)typeof(ServerManager).GetField("mOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager))["Accpac"];

        /// <summary>
        /// GetMethod looks only at non-public instance methods, so an unknown name gives null and
        /// Invoke then throws.
        /// </summary>
        object Call(string method, params object[] args) => typeof(ServerManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, args);

        /// <summary>The messages so far, read under the lock that the service's threads add them under.</summary>
        string[] Messages { get { lock (messages) return messages.ToArray(); } }

        void WaitFor(string message)
        {
            // The list is checked up to 100 times, 100 ms apart (about ten seconds), before the
            // assertion reports the missing message.
            for (int i = 0; i < 100 && !Messages.Contains(message); i++)
                Thread.Sleep(100);
            Assert.Contains(message, Messages);
        }

        [Fact]
        public void StopSignsOffTheAccpacSourceAndCompletesTheShutdown()
        {
            var done = new ManualResetEvent(false);
            manager.OnShutdown += (s, e) => done.Set();
            // Stop is called here and again by Dispose.
            manager.Stop();

            Assert.True(done.WaitOne(10000));
            // The counts cover the one source signed off: one success, no failure and no timeout.
            Assert.Contains("Shutdown complete.  Success: 1 Fail: 0 Timeout: 0", Messages);
            Assert.False(Accpac.SignedIn);
        }

        [Fact]
        public void SessionResetSignsOffAndOnAgain()
        {
            // The old session is kept so the test can check it was closed while the source holds a
            // new, open one.
            var session = Accpac.Session;
            Call("ResetSession", "Accpac");

            Assert.Contains("Restarting Signin successful for Accpac.", Messages);
            Assert.False(session.IsOpened);
            Assert.True(Accpac.SignedIn && Accpac.Session.IsOpened);
        }

        [Fact]
        public void LogPurgeDeletesOnlyLogsOlderThanDaysToKeep()
        {
            string logs = Directory.CreateDirectory(Path.Combine(portal.Folder, "logs")).FullName;
            File.WriteAllText(Path.Combine(logs, "old.log"), "");
            // Files 15 and 13 days old put the purge cut-off somewhere between the two.
            File.SetLastWriteTime(Path.Combine(logs, "old.log"), DateTime.Now.AddDays(-15));
            File.WriteAllText(Path.Combine(logs, "recent.log"), "");
            File.SetLastWriteTime(Path.Combine(logs, "recent.log"), DateTime.Now.AddDays(-13));

            Call("DeleteLogs");

            Assert.Equal(new[] { Path.Combine(logs, "recent.log") }, Directory.GetFiles(logs));
        }

        [Fact]
        public void ClosedSessionAnswersTheErrorThenSignsOnAgain()
        {
            Accpac.Session.Close();

            string answer = ServerManagerTests.Send(port, "<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>0</TYPE><VIEW>AR0024</VIEW><LIST><FIELD><NAME>IDCUST</NAME></FIELD></LIST><PAGE>1,1</PAGE></XML>").OuterXml;

            // The first request answers Globals.ServerInvalid. Signing on again happens afterwards
            // in the background, so WaitFor polls for its message.
            Assert.Contains(Globals.ServerInvalid, answer);
            WaitFor("Signin successful for Accpac.");
            Assert.True(Accpac.SignedIn && Accpac.Session.IsOpened);
        }
    }
}
