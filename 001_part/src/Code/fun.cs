/*
 * Wraps the database calls over ODBC. Each method opens its own connection from conn_string, or
 * from the configured "connectionString" when that is null, runs its query and disposes the
 * connection. Most methods catch failures, write them to the logs table through insert_log and
 * return null, 0 or false, so callers must check the result. The static imei, computed once from
 * the machine id, keys the activation row that check_lisence decrypts and dates.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DB
{
    // The data layer: every screen reaches PostgreSQL through these members, over ODBC.
    public partial class fun
    {
        /// <summary>
        /// Static, so once read_imei has run, one value is shared by every fun instance and every
        /// request.
        /// </summary>
        public static string imei;

        public string conn_string;

        public fun()
        {
        }

        public fun(string conn)
        {
            conn_string = conn;
        }

        public static string default_conn_string
        {
            get { return ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString; }
        }

        private OdbcConnection open()
        {
            // A null conn_string, as the parameterless constructor leaves it, falls back to the
            // configured connection.
            OdbcConnection conn = new OdbcConnection(conn_string ?? default_conn_string);
            conn.Open();
            return conn;
        }

        // First column of the first row as text; null when there is no row or the query fails.
        public string excute_query(string sql)
        {
            try
            {
                using (OdbcConnection conn = open())
                using (OdbcCommand cmd = new OdbcCommand(sql, conn))
                {
                    object o = cmd.ExecuteScalar();
                    // A DBNull result is not null, so it comes back as an empty string.
                    return o == null ? null : o.ToString();
                }
            }
            catch (Exception ex)
            {
                insert_log(ex.Message + " : " + sql);
                return null;
            }
        }

        // Rows affected; 0 when the statement fails.
        public int excute_query_update_del(string sql)
        {
            try
            {
                using (OdbcConnection conn = open())
                    return excute_query_update_del_b(sql, conn);
            }
            catch (Exception ex)
            {
                insert_log(ex.Message + " : " + sql);
                return 0;
            }
        }

        /// <summary>
        /// Throws on failure and does not close the connection; the caller owns both.
        /// </summary>
        public int excute_query_update_del_b(string sql, OdbcConnection conn)
        {
            using (OdbcCommand cmd = new OdbcCommand(sql, conn))
                return cmd.ExecuteNonQuery();
        }

        // A filled table; null when the query fails.
        public DataTable Get_Data(string sql)
        {
            try
            {
                using (OdbcConnection conn = open())
                using (OdbcDataAdapter da = new OdbcDataAdapter(sql, conn))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
            catch (Exception ex)
            {
                insert_log(ex.Message + " : " + sql);
                return null;
            }
        }

        // A filled table for SQL with ? parameters; null when the query fails.
        public DataTable get_table(string sql, params object[] values)
        {
            try
            {
                using (OdbcConnection conn = open())
                using (OdbcCommand cmd = new OdbcCommand(sql, conn))
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    // ODBC binds ? markers by position, so the names p0, p1… only keep the
                    // parameters distinct, and values must follow the order of the ? markers.
                    foreach (object v in values) cmd.Parameters.AddWithValue("p" + cmd.Parameters.Count, v);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
            catch (Exception ex)
            {
                insert_log(ex.Message + " : " + sql);
                return null;
            }
        }

        // Runs all statements in one transaction; how many ran, or 0 when it was rolled back.
        public int ExecuteTransaction(params string[] q)
        {
            try
            {
                using (OdbcConnection conn = open())
                    return ExecuteTransaction(q, conn);
            }
            catch (Exception ex)
            {
                insert_log(ex.Message);
                return 0;
            }
        }

        public int ExecuteTransaction(string[] q, OdbcConnection c)
        {
            // Empty or null statements are skipped and not counted, so for {"a", "", "b"} a commit
            // returns 2; any failure rolls back the whole batch and returns 0.
            OdbcTransaction tr = c.BeginTransaction();
            int ran = 0;
            try
            {
                foreach (string sql in q)
                {
                    if (string.IsNullOrEmpty(sql)) continue;
                    using (OdbcCommand cmd = new OdbcCommand(sql, c, tr))
                        cmd.ExecuteNonQuery();
                    ran++;
                }
                tr.Commit();
                return ran;
            }
            catch (Exception ex)
            {
                tr.Rollback();
                // The whole batch is logged, joined by ';', because the failing statement is not
                // tracked.
                insert_log(ex.Message + " : " + string.Join(";", q));
                return 0;
            }
        }

        /// <summary>
        /// Swallows its own failure, so a log that cannot be written never replaces the caller's
        /// null or 0 result.
        /// </summary>
        public void insert_log(string text)
        {
            try
            {
                using (OdbcConnection conn = open())
                using (OdbcCommand cmd = new OdbcCommand("insert into logs(log_text) values(?)", conn))
                {
                    cmd.Parameters.AddWithValue("log_text", text);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
        }

        // This machine's id, shown on the activation screen and sent with a request.
        public void read_imei()
        {
            // The id is hashed and only the first 8 bytes are kept, giving 16 hex characters
            // without dashes; without /etc/machine-id the machine name is hashed instead.
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            using (SHA256 sha = SHA256.Create())
                imei = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id)), 0, 8).Replace("-", "");
        }

        // Valid while hd_valid holds this machine's row, written by the activation, with an expiry date not passed.
        public bool check_lisence()
        {
            // Computes the id the first time it is needed.
            if (imei == null) read_imei();
            try
            {
                using (OdbcConnection conn = open())
                using (OdbcCommand cmd = new OdbcCommand("select f2,f3 from hd_valid where f1=?", conn))
                {
                    cmd.Parameters.AddWithValue("f1", imei);
                    using (OdbcDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            DateTime expiry;
                            // A row passes only if its second column decrypts to "SUCESS" followed
                            // by this machine's imei and its first column decrypts to a date on or
                            // after today; a value that fails to decrypt gives null, so that row
                            // is skipped and the next is tried.
                            if (Encrypt.DecryptString(r.GetString(1)) == "SUCESS" + imei
                                && DateTime.TryParse(Encrypt.DecryptString(r.GetString(0)), out expiry)
                                && expiry.Date >= DateTime.Today)
                                return true;
                        }
                }
            }
            catch (Exception ex)
            {
                // A database error counts as not valid.
                insert_log(ex.Message);
            }
            return false;
        }

        public bool check_internet()
        {
            return LicenceServer.Reachable();
        }

        public bool send_request(string imei, string name, string gsm)
        {
            return LicenceServer.Request(imei, name, gsm);
        }

        // "-1" no connection, "0" not renewed, otherwise the expiry date.
        public string check_activation(string imei)
        {
            // Without connectivity it returns "-1" without calling Activate.
            if (!check_internet()) return "-1";
            return LicenceServer.Activate(imei);
        }
    }
}
