/*
 * Shows the latest upgrade notice: on first load, the newest app_notif row with action_type 1
 * fills the label with its action_det and remarks, and its url becomes the iframe's src.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using DB;

public partial class userControls_upgrade_uc : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            fetch_update();

    }

    private void fetch_update()
    {
        DB.fun f = define_db();
        // Ordering by id descending with limit 1 picks the row with the highest id.
        DataTable tbl = f.Get_Data("select * from app_notif where action_type=1 order by id desc limit 1");

        // With no matching row, the label and iframe keep whatever the markup gives them.
        if (tbl != null && tbl.Rows.Count > 0)
        {
            ASPxLabel_desc.Text = tbl.Rows[0]["action_det"].ToString() + " \n " + tbl.Rows[0]["remarks"].ToString();
            urIframe.Attributes.Add("src", tbl.Rows[0]["url"].ToString());

        }
    }


    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            DB.fun f = define_db();
        }
    }
}
