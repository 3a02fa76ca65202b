/*
 * Inserts a new account under a chosen parent account from inside a popup's callback panel.
 * Company and user ids are copied from session on every load and callback. The first load checks
 * permission 1 and wires the parent editor's client KeyDown handler. The callback closes the popup
 * once a row is written.
 */
using System;
using DevExpress.Web;

public partial class userControls_add_account : mohaseb.ControlBase
{
    private String comp_id = "0";
    private String user_id = "1";
    protected void Page_Load(object sender, EventArgs e)
    {


       
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        VerifyPermission(1);

        if (!IsPostBack)
        {

            reset_sessions_info();
            VerifyPermission(1);


            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            acc_parent_add.ClientSideEvents.KeyDown = "editor_KeyDown";

        }

    }




    protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();

            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            DB.fun conn = define_db();
            // The account number comes from the database function get_acc_no, given the parent
            // value and company id; quotes in the name and parent are doubled so they stay inside
            // their SQL literals.
            string sql = string.Format(@"insert into customers(name,acc_p_id,comp_id,acc_no) values('{0}','{1}','{2}',
get_acc_no('{1}', {2}))", acc_name_add.Text.Replace("'", "''"), acc_parent_add.Value.ToString().Replace("'", "''"), comp_id);

            int affectedRows = conn.excute_query_update_del(sql);


            if (affectedRows > 0)
            {
                // The popup is closed only when a row was written; with zero rows it stays open.
                ASPxPopupControl2.ShowOnPageLoad = false;
            }
        }
    }

    public event System.EventHandler AccountAdded;

    protected virtual void OnAccountAdded(System.EventArgs e)
    {
        if (AccountAdded != null)
            AccountAdded(this, e);
    }
}
