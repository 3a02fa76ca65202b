/*
 * Adds an account under a chosen parent from a popup. On first load it sets the amount editor's
 * client key handler and preselects the first parent item. A callback with a non-empty parameter
 * inserts a customers row and then rebinds the radio list and hides the popup. Any other callback
 * only rebinds the list.
 */
using DevExpress.Web;
using System;

public partial class userControls_add_cash_account : mohaseb.ControlBase
{

    public string comp_id;
    public int account_type;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            account_money.ClientSideEvents.KeyDown = "editor_KeyDown";

            acc_parent_add.DataBind();
            if (acc_parent_add.Items.Count > 0)
                acc_parent_add.Value = acc_parent_add.Items[0].Value;

        }


    }
    protected void ASPxCallbackPanel_add_cash_Callback(object sender, CallbackEventArgsBase e)
    {

        if (e.Parameter.Length > 0)
        {
            comp_id = Session["comp_id"].ToString();
            account_money.Validate();

            if (account_money.Text.Length <= 0)
            {
                return;
            }

            int comp_no;
            if (!int.TryParse(comp_id, out comp_no))
                return;

            DB.fun db = define_db();


            string acc_parent = acc_parent_add.Value.ToString().Replace("'", "''");

            // Quotes are doubled before the values go into the SQL text, and acc_no is computed in
            // the database by get_acc_no from the same parent and company.
            int is_inserted = db.excute_query_update_del("insert into customers(name,acc_p_id,comp_id,acc_no) \r\n                values('" + account_money.Text.Replace("'", "''") + "','" + acc_parent + "'," + comp_no + ",get_acc_no('" + acc_parent + "', " + comp_no + "))");

            // If no row was inserted, the popup stays open and the list is not rebound.
            if (is_inserted <= 0)
            {
                return;
            }


            ASPxRadioButtonList1.DataBind();
            ASPxPopupControl1.ShowOnPageLoad = false;
        }
        else
            ASPxRadioButtonList1.DataBind();
    }
}
