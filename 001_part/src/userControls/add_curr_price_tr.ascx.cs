/*
 * Lets the user change currency prices for the current bill, working on rows of tr_p_temps that
 * belong to the signed-in user and session. The bill id is read from the hf_bill_id hidden field;
 * refresh_gv feeds it to the grid's data source. A callback panel refreshes that grid on request
 * and hides its popup when nothing is listed. A grid edit is turned into two SQL updates run in
 * one transaction, and then the grid's own update is cancelled.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Data.Filtering;
using DB;

public partial class userControls_add_curr_price_tr : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";

    /// <summary>
    /// Reloads company and user ids from the session on every request, postbacks included, so later
    /// handlers use the current values.
    /// </summary>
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
        }
        
    }
   
    /// <summary>
    /// Passes the same hidden-field bill id to both query parameters, bill_id1 and bill_id2, before
    /// rebinding.
    /// </summary>
    private void refresh_gv()
    {
        SqlDataSource1.SelectParameters["bill_id1"].DefaultValue = hf_bill_id.Get("cpVal").ToString();
        SqlDataSource1.SelectParameters["bill_id2"].DefaultValue = hf_bill_id.Get("cpVal").ToString();
        ASPxGridView_curr_list.DataBind();
    }
    
    public event EventHandler AccountAdded;
    protected virtual void OnAccountAdded(EventArgs e)
    {
        if (AccountAdded != null) AccountAdded(this, e);
    }

    /// <summary>
    /// Only the parameter "-1" does anything; when the refreshed grid has no rows, its popup is not
    /// shown on load.
    /// </summary>
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            if (e.Parameter == "-1")
            {
                refresh_gv();
                if (ASPxGridView_curr_list.VisibleRowCount == 0)
                    pcMain_curr_list.ShowOnPageLoad = false;
            }
        }
    }

    /// <summary>
    /// Converts through decimal with the invariant culture, so decimal 3 gives "3" and "12.5" stays
    /// "12.5"; null or unconvertible input returns null.
    /// </summary>
    private static string sql_number(object value)
    {
        if (value == null) return null;
        decimal d;
        try { d = Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        catch (Exception) { return null; }
        return d.ToString(CultureInfo.InvariantCulture);
    }
   
    protected void ASPxGridView_curr_list_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        reset_sessions_info();
        DB.fun db = define_db();

        string new_price = sql_number(e.NewValues["price"]);
        string key_id = sql_number(e.Keys["id"]);
        string key_price = sql_number(e.Keys["price"]);
        string bill_id = sql_number(hf_bill_id.Get("cpVal"));
        if (new_price == null || key_id == null || key_price == null || bill_id == null) { e.Cancel = true; return; }
        // Single quotes are doubled because this value goes inside a quoted SQL literal.
        string session_id = Convert.ToString(Session["session_id"]).Replace("'", "''");

        // The first update matches the row's currency and price; the second matches the same
        // values in the p_curr columns.
        string[] sql = {
        $@"update tr_p_temps set curr_mod=1,
curr_price={new_price} where curr_id={key_id} and curr_price={key_price} and bill_id={bill_id}
 and user_id={Session["user_id"]} and session_id='{session_id}'",

        $@"update tr_p_temps set curr_mod=1,
p_curr_price={new_price} where p_curr_id={key_id} and p_curr_price={key_price} and bill_id={bill_id}
 and user_id={Session["user_id"]} and session_id='{session_id}'"
                };

        // The edit is always cancelled, so the grid never runs its own update; on a positive
        // result the client gets a flag, the editor closes and the rows reload.
        int ars = db.ExecuteTransaction(sql);
        if (ars > 0)
        {
            ASPxGridView_curr_list.JSProperties["cpCurrencyUpdated"] = true;
            e.Cancel = true;
            ASPxGridView_curr_list.CancelEdit();

            refresh_gv();
        }
        else e.Cancel = true;
    }

}
