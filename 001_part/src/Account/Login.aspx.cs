/*
 * Handles the sign-in button: one parameterised query looks up an active user by the trimmed name
 * and the password as typed. On a match it stores the user's id, company, branch and session id in
 * the session, then redirects to the url query value or the home page; with no match it shows an
 * error and stays on the page.
 */
using System;
using System.Data.Odbc;

// Sign-in: checks the user name and password against users, then fills the session the screens read.
public partial class Account_Login : System.Web.UI.Page
{
    protected void btn_login_Click(object sender, EventArgs e)
    {
        using (OdbcConnection conn = new OdbcConnection(DB.fun.default_conn_string))
        using (OdbcCommand cmd = new OdbcCommand("select id,comp_id,br_id from users where name=? and password=? and is_active=1", conn))
        {
            cmd.Parameters.AddWithValue("name", user_name.Text.Trim());
            cmd.Parameters.AddWithValue("password", password.Text);
            conn.Open();
            using (OdbcDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                {
                    // A wrong name, a wrong password and an inactive user all get the same
                    // message.
                    error_label.Text = "اسم المستخدم أو كلمة المرور غير صحيحة";
                    return;
                }
                Session["user_id"] = r["id"].ToString();
                Session["comp_id"] = r["comp_id"].ToString();
                Session["br_id"] = r["br_id"].ToString();
                Session["session_id"] = Session.SessionID;
            }
        }
        string url = Request.QueryString["url"];
        Response.Redirect(string.IsNullOrEmpty(url) ? "~/Default.aspx" : url);
    }
}
