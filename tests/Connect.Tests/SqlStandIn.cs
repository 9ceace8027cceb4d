using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Connect.Tests
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) run inside the test process on 127.0.0.1,14330, so that it serves the
    /// data folder each test sets in SAGE300_STUB_DATA; ODBC finds the DSN SAMLTD through stubs/odbc.
    /// </summary>
    public static class SqlStandIn
    {
        /// <summary>The sample company's database on the stand-in, as the shipped settings reach it.</summary>
        public const string ConnectionString = "Server=127.0.0.1,14330;Database=SAMLTD;User Id=sa;Password=StubPass1";

        static SqlStandIn()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Environment.SetEnvironmentVariable("ODBCSYSINI", Path.Combine(folder, "odbc"));
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(folder, "odbc", "odbc.ini"));
            MethodInfo main = Assembly.LoadFrom(Path.Combine(folder, "SqlServer.Stub.exe")).EntryPoint;
            new Thread(() =>
            {
                try { main.Invoke(null, new object[] { new[] { "14330" } }); }
                catch (TargetInvocationException) { } // the port is taken: another stand-in answers there
            }) { IsBackground = true }.Start();
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 14330))
                        return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Starts the stand-in once for the test run.</summary>
        public static void Start() { }
    }
}
