/*
 * Gives every user control the signed-in user's context. It reloads company and branch into the
 * session from the user row and reads the user's role rights on a page into four flags. It also
 * offers small lookups that return the first cell of a parameterised query as text. A signed-out
 * user is sent to the sign-in page with the current address to return to.
 */
using System;
using System.Data.Odbc;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace mohaseb
{
    // Base of the user controls: the signed-in user's session values, page rights and data access.
    public class ControlBase : UserControl
    {
        /// <summary>
        /// Set only by VerifyPermission; until it runs all four are false, so a control that reads
        /// them first sees no rights.
        /// </summary>
        protected bool pageView, pageAdd, pageEdit, pageDelete;

        public DB.fun define_db()
        {
            return define_db2();
        }

        /// <summary>
        /// Static so code without a control, such as DataProvider, can get a fun bound to the
        /// configured connection string.
        /// </summary>
        public static DB.fun define_db2()
        {
            return new DB.fun(DB.fun.default_conn_string);
        }

        // Refreshes comp_id, br_id and session_id from the signed-in user; signed out, it goes to the sign-in page.
        public void reset_sessions_info()
        {
            if (Session["user_id"] == null)
            {
                Response.Redirect(login_url(Request));
                return;
            }
            // The user id goes through int.Parse before it is formatted into the SQL, so a
            // non-numeric session value throws here; when Get_Data fails (null) or finds no row,
            // the previous comp_id and br_id stay.
            System.Data.DataTable dt = define_db().Get_Data(string.Format("select comp_id,br_id from users where id={0}", int.Parse(Session["user_id"].ToString())));
            if (dt != null && dt.Rows.Count > 0)
            {
                Session["comp_id"] = dt.Rows[0]["comp_id"].ToString();
                Session["br_id"] = dt.Rows[0]["br_id"].ToString();
            }
            Session["session_id"] = Session.SessionID;
        }

        public static string login_url(HttpRequest request)
        {
            // The full current URL is encoded so its own query string survives as the single url
            // value Login reads back; the path is relative, so it reaches Account/Login.aspx only
            // from a page one folder below the root.
            return "../Account/Login.aspx?url=" + HttpUtility.UrlEncode(request.Url.AbsoluteUri);
        }

        public void VerifyPermission(int page_id)
        {
            using (OdbcConnection conn = new OdbcConnection(DB.fun.default_conn_string))
            {
                conn.Open();
                VerifyPermission(page_id, conn);
            }
        }

        public void VerifyPermission(int page_id, OdbcConnection conn)
        {
            bool[] rights = read_permission(page_id, Session["user_id"], conn);
            pageView = rights[1];
            pageAdd = rights[2];
            pageEdit = rights[3];
            pageDelete = rights[4];
        }

        // rights[1..4]: view, add, edit, delete of the user's role on the page.
        public static bool[] read_permission(int page_id, object user_id, OdbcConnection conn)
        {
            // Index 0 is never set, so priv ids 1 to 4 index the array directly; a null user gets
            // all false.
            bool[] rights = new bool[5];
            if (user_id == null) return rights;
            using (OdbcCommand cmd = new OdbcCommand(@"select pp.priv_id from users u join role_privilege rp on rp.role_id=u.role_id
                join page_privilege pp on pp.id=rp.page_priv_id where u.id=? and u.is_active=1 and pp.page_id=?", conn))
            {
                cmd.Parameters.AddWithValue("user_id", int.Parse(user_id.ToString()));
                cmd.Parameters.AddWithValue("page_id", page_id);
                using (OdbcDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        int priv = Convert.ToInt32(r[0]);
                        if (priv >= 1 && priv <= 4) rights[priv] = true;
                    }
            }
            return rights;
        }

        public void redirect_login()
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(login_url(Request));
        }

        public string get_sys_conf(string id)
        {
            return scalar("select value_ from sys_conf where id=?", int.Parse(id));
        }

        public string format_number(object value)
        {
            double d;
            // Null gives an empty string and non-numeric text comes back unchanged; numbers parse
            // in the current culture but print in the invariant one, e.g. 1234.567 becomes
            // "1,234.57".
            if (value == null || !double.TryParse(value.ToString(), out d)) return value == null ? "" : value.ToString();
            return d.ToString("#,##0.##", CultureInfo.InvariantCulture);
        }

        public bool is_number(string text)
        {
            double d;
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        public int check_item_exist(string name, string comp_id)
        {
            return int.Parse(scalar("select count(*) from items where name=? and comp_id=?", name, int.Parse(comp_id)));
        }

        public int check_cus_exist(string name, string comp_id)
        {
            return int.Parse(scalar("select count(*) from customers where name=? and comp_id=?", name, int.Parse(comp_id)));
        }

        public int check_curr_price_exist(string curr_id, string date)
        {
            // The date is passed twice: a price row matches when the date lies between f_date and
            // t_date, and a null t_date is replaced by the date itself, so an open row matches
            // from f_date on.
            return int.Parse(scalar("select count(*) from currency_price where curr_id=? and cast(? as date) between f_date and coalesce(t_date,cast(? as date))",
                int.Parse(curr_id), date, date));
        }

        public string get_cus_id(string name, string comp_id)
        {
            return scalar("select id from customers where name=? and comp_id=?", name, int.Parse(comp_id));
        }

        private string scalar(string sql, params object[] values)
        {
            System.Data.DataTable dt = define_db().get_table(sql, values);
            // Null when the query fails or returns no row; the count helpers int.Parse this, so a
            // failed query throws there.
            return dt == null || dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();
        }
    }
}
