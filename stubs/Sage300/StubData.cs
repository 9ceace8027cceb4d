// Stand-in for the Sage 300 COM API, written from this project's callers: where the stand-in keeps its
// databases. Each database is a SQLite file <NAME>.sqlite in Folder; a missing one is made from the seed
// script Sage300Data/<NAME>.sql next to this assembly. The SQL Server stand-in serves the same files.
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace Sage300Stub
{
    public static class StubData
    {
        private static readonly object gate = new object();

        public static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SAGE300_STUB_DATA") ?? Path.Combine(Path.GetTempPath(), "sage300-stub"); }
        }

        /// <summary>The folder of seed scripts, users.txt and views.txt shipped with the stand-in.</summary>
        public static string SeedFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(StubData).Assembly.CodeBase).LocalPath), "Sage300Data"); }
        }

        /// <summary>A file of the stand-in's own: taken from Folder when there is one there, else from SeedFolder.</summary>
        public static string SettingsFile(string name)
        {
            string own = Path.Combine(Folder, name);
            return File.Exists(own) ? own : Path.Combine(SeedFolder, name);
        }

        private static string DbFile(string database) { return Path.Combine(Folder, database.Trim().ToUpperInvariant() + ".sqlite"); }
        private static string SeedFile(string database) { return Path.Combine(SeedFolder, database.Trim().ToUpperInvariant() + ".sql"); }

        public static bool Exists(string database)
        {
            return !string.IsNullOrWhiteSpace(database) && (File.Exists(DbFile(database)) || File.Exists(SeedFile(database)));
        }

        public static SqliteConnection Open(string database)
        {
            if (!Exists(database))
                throw new ArgumentException("No database " + database + " in " + Folder);
            string file = DbFile(database);
            lock (gate)
            {
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Folder);
                    string temp = file + "." + Guid.NewGuid().ToString("N");
                    using (var seed = new SqliteConnection("Data Source=" + temp + ";Journal Mode=Wal"))
                    {
                        seed.Open();
                        using (var cmd = seed.CreateCommand())
                        {
                            cmd.CommandText = File.ReadAllText(SeedFile(database));
                            cmd.ExecuteNonQuery();
                        }
                    }
                    if (!File.Exists(file))
                        File.Move(temp, file);
                    else
                        File.Delete(temp);
                }
            }
            var conn = new SqliteConnection("Data Source=" + file + ";Journal Mode=Wal");
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = 10000";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }
    }
}
