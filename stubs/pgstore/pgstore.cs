// Stand-in for pgstore, a PostgreSQL backup library that can't be had: only the members backup_db calls.
// It hands on to Debian's pg_dump and pg_restore (postgresql-client-15), reaching the database named by the site's
// ODBC connection string (connectionString: Server, Port, Database, Uid, Pwd, or the Dsn that holds them).
using System;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.IO;

namespace pgstore
{
    // Where the database is and which programs dump and restore it.
    public class Config
    {
        public string Host = "127.0.0.1", Port = "5432", Database, User, Password;
        public string PgDump = "pg_dump", PgRestore = "pg_restore";

        public Config()
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
            if (b.ContainsKey("Dsn")) read_dsn(b, b["Dsn"].ToString());
            Host = read(b, "Server", Host);
            Port = read(b, "Port", Port);
            Database = read(b, "Database", null);
            User = read(b, "Uid", null);
            Password = read(b, "Pwd", null);
        }

        // The settings of an ODBC data source, as unixODBC keeps them in /etc/odbc.ini.
        static void read_dsn(DbConnectionStringBuilder b, string dsn)
        {
            string[] names = { "Servername", "Server", "Port", "Port", "Database", "Database", "Username", "Uid", "Password", "Pwd" };
            bool inside = false;
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("ODBCINI") ?? "/etc/odbc.ini"))
            {
                string l = line.Trim();
                if (l.StartsWith("[")) { inside = string.Equals(l, "[" + dsn + "]", StringComparison.OrdinalIgnoreCase); continue; }
                int eq = l.IndexOf('=');
                if (!inside || eq < 0) continue;
                int i = Array.FindIndex(names, n => n.Equals(l.Substring(0, eq).Trim(), StringComparison.OrdinalIgnoreCase));
                if (i >= 0 && i % 2 == 0) b[names[i + 1]] = l.Substring(eq + 1).Trim();
            }
        }

        static string read(DbConnectionStringBuilder b, string key, string fallback)
        {
            object v;
            return b.TryGetValue(key, out v) && v != null && v.ToString().Length > 0 ? v.ToString() : fallback;
        }
    }

    public static class Control
    {
        public static Config CurrentConfig;

        // What the last backup or restore said: empty when it went well, else the program's error text.
        public static string Result = "";

        // Writes dir + name + ".backup" in pg_dump's custom format, compressed or not.
        public static void Backup(string dir, string name, bool compress)
        {
            Config c = CurrentConfig ?? new Config();
            run(c.PgDump, c, "--format=custom " + (compress ? "" : "--compress=0 ") + "--file=" + quote(dir + name + ".backup") + " " + quote(c.Database));
        }

        // Restores a backup file over the database, in one transaction; with createDb it makes the database anew first.
        public static void Restaure(string path, bool createDb)
        {
            Config c = CurrentConfig ?? new Config();
            run(c.PgRestore, c, (createDb ? "--create --dbname=postgres " : "--dbname=" + quote(c.Database) + " --single-transaction ")
                + "--clean --if-exists --no-owner " + quote(path));
        }

        static void run(string program, Config c, string arguments)
        {
            ProcessStartInfo si = new ProcessStartInfo(program, "--host=" + quote(c.Host) + " --port=" + quote(c.Port) + " --username=" + quote(c.User) + " --no-password " + arguments);
            si.UseShellExecute = false;
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            si.EnvironmentVariables["PGPASSWORD"] = c.Password ?? "";
            try
            {
                using (Process p = Process.Start(si))
                {
                    p.StandardOutput.ReadToEndAsync();
                    string err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    Result = p.ExitCode == 0 ? "" : err.Trim();
                }
            }
            catch (Exception ex)
            {
                Result = ex.Message;
            }
        }

        static string quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
