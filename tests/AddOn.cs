/*
 * Runs the built add-on under mono as a child process on a SQLite company file, writes the test's
 * commands to its standard input and returns all it printed, and opens the same file directly to
 * seed or read it. NewCompany copies one base file, made at first use by starting the add-on with
 * only "quit", so each test gets its own company on which start-up has already run. Query, Scalar
 * and Exec each open a new connection per call and bind their arguments as @p0, @p1 and so on.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;

namespace Tests
{
    /// <summary>Starts the add-on the README's way on a company file and types commands into the
    /// client stand-in; reads and seeds the company database.</summary>
    public static class AddOn
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Lazy, so the add-on starts on the base file once per test process; NewCompany only
        /// copies this file and never opens it.
        /// </summary>
        static readonly Lazy<string> Fresh = new Lazy<string>(() =>
        {
            var db = Path.Combine(Path.GetTempPath(), "addon-base-" + Guid.NewGuid().ToString("N") + ".db");
            Run(db, "quit");
            return db;
        });

        /// <summary>A company on which the add-on has already started once.</summary>
        public static string NewCompany()
        {
            var db = Path.Combine(Path.GetTempPath(), "addon-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(Fresh.Value, db);
            return db;
        }

        public static string Run(string db, params string[] commands)
        {
            var info = new ProcessStartInfo("mono", "IntegracaoSync.exe \"Data Source=" + db + "\"")
            {
                WorkingDirectory = Bin, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(info))
            {
                // Standard error is drained asynchronously before stdin is written and stdout read
                // to its end, so the child cannot stall on a full error pipe while the test waits
                // on stdout.
                var err = p.StandardError.ReadToEndAsync();
                foreach (var c in commands) p.StandardInput.WriteLine(c);
                // Closing stdin marks the end of the script; without it, ReadToEnd below would
                // wait for as long as the child waits for more input.
                p.StandardInput.Close();
                var output = p.StandardOutput.ReadToEnd();
                // Stdout has already ended here; the 180-second wait only bounds a process that
                // closed its output without exiting, and a killed one still returns what it
                // printed.
                if (!p.WaitForExit(180000)) p.Kill();
                return output + err.Result;
            }
        }

        public static DataTable Query(string db, string sql, params object[] args)
        {
            using (var c = Open(db))
            using (var cmd = Command(c, sql, args))
            {
                var t = new DataTable();
                t.Load(cmd.ExecuteReader());
                return t;
            }
        }

        public static object Scalar(string db, string sql, params object[] args)
        {
            using (var c = Open(db))
            using (var cmd = Command(c, sql, args)) return cmd.ExecuteScalar();
        }

        public static void Exec(string db, string sql, params object[] args)
        {
            using (var c = Open(db))
            using (var cmd = Command(c, sql, args)) cmd.ExecuteNonQuery();
        }

        static SqliteConnection Open(string db)
        {
            var c = new SqliteConnection("Data Source=" + db);
            c.Open();
            return c;
        }

        static SqliteCommand Command(SqliteConnection c, string sql, object[] args)
        {
            var cmd = new SqliteCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd;
        }
    }
}
