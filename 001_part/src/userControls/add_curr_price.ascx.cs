/*
 * Adds one currency price from a popup. A callback reads the currency name, date and price editors
 * and inserts a price row, looking up the currency id by its name. The popup closes only when that
 * insert wrote a row. The company and user ids are reloaded from the session on every load and
 * callback.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using mohaseb;
public partial class userControls_add_curr_price : ControlBase
{

    public event EventHandler AccountAdded;
    string comp_id = "0";
    string user_id = "1";
    protected virtual void OnAccountAdded(EventArgs e)
    {
        if (AccountAdded != null)
            AccountAdded(this, e);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
         
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

       
        if (!IsPostBack)
        {

            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            

            ((TextEditClientSideEvents)curr_price_value.ClientSideEvents).KeyDown = "editor_KeyDown";
            // The KeyDown handler and focus are set only on the first load.
            curr_price_value.Focus();
        }
    }
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, CallbackEventArgsBase e)
    {

        // An empty callback parameter does nothing; any non-empty value triggers the insert.
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            DB.fun db = define_db(); 

            decimal price_value;
            // A price that does not parse under the invariant culture is written as the literal
            // null. For example, "12.5" stays 12.5, while "12,5" fails to parse because thousands
            // separators are not allowed. Together with abs in the insert, "-3" is stored as 3.
            string price_text = decimal.TryParse(curr_price_value.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out price_value)
                ? price_value.ToString(CultureInfo.InvariantCulture) : "null";
            
            string sql = string.Format(@"insert into currency_price(curr_id,f_date,price)
values((select id from currency where name='{0}'),'{1}',abs({2}))",
            curr_name_.Text.ToString().Replace("'", "''"),
             curr_price_date_.Text.ToString().Replace("'", "''"),
             price_text);

            int affect = db.excute_query_update_del(sql);

            // Runs after every non-empty callback, whether or not the insert affected a row.
            string sql_2 = @"update tr_p_temps set curr_id=curr_id,p_curr_id=p_curr_id where (curr_id!=0 or p_curr_id!=0) ;";
            db.excute_query(sql_2);

            // When the insert affected no rows, the popup stays open.
            if (affect > 0)
            {
                ASPxPopupControl_add_curr.ShowOnPageLoad = false;
            }
            
            
        }
    }
    
}
