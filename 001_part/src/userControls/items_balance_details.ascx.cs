/*
 * Lists the movements of one item in one branch, named by the session keys item_details_name and
 * item_details_br_name, which must be set before the control loads. Toolbar exports are named
 * after the item; Import and New redirect to other pages. Edit and the custom callback "1" both
 * open the focused row's source document through get_tr_url, which stores the document id in
 * Session for the target page. Amount columns and total summaries are shown through format_number
 * from the base class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Data;
using System.Data.SqlClient;
using DB;

public partial class userControls_items_balance_details : mohaseb.ControlBase
{
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    new protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();

        if (!IsPostBack)
        {
            get_user_info();

            // The title is set on first load only. Both session names must exist, or ToString
            // throws.
            ASPxGridView1.Columns["title"].Caption = "حركة الصنف :" + Session["item_details_name"].ToString() + "    (  " + Session["item_details_br_name"].ToString() + "   )";

            ASPxGridView1.DataBind();
        
        }
    }

    private void get_user_info()
    {
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {

            case "ExportToPDF":
                Exporter.WritePdfToResponse(Session["item_details_name"].ToString());
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse(Session["item_details_name"].ToString());
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse(Session["item_details_name"].ToString());
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":
                // daily_tr_id is cleared so add_daily.aspx opens without an existing entry.
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":
                Response.Redirect(get_tr_url());
                break;
        }


    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Only "1" triggers a redirect. RedirectOnCallback is used because this runs inside a grid
        // callback rather than a full postback.
        if (e.Parameters.Length > 0)
            if (e.Parameters == "1")
                ASPxWebControl.RedirectOnCallback(get_tr_url());
    }

    private string get_tr_url()
    {
        string url = "";

        // Both values are parsed from the focused row, so a missing or null bill_id or tr_type
        // there makes int.Parse throw.
        int bill_id = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString());
        int tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString());
        // tr_type 1 or 2 opens add_bill with bill_tr_id, 3 opens add_move with move_tr_id, and
        // inv_adj opens add_adj with adj_tr_id. For bill_id 57 and tr_type 2 the URL is
        // "add_bill.aspx?t=2". Any other case, or a bill_id of 0 or less, returns "".
        if (bill_id > 0 && (tr_type == 1 || tr_type == 2))
        {
            Session["tr_type"] = tr_type;
            Session["bill_tr_id"] = bill_id;
            url = "add_bill.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id > 0 && tr_type == 3)
        {
            Session["tr_type"] = tr_type;
            Session["move_tr_id"] = bill_id;
            url = "add_move.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id > 0 && tr_type == (int)mohaseb.tran_type.inv_adj)
        {
            Session["tr_type"] = tr_type;
            Session["adj_tr_id"] = bill_id;
            url = "add_adj.aspx?t=" + Session["tr_type"];
        }

        return url;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only these seven amount fields are formatted; other columns keep their default text.
        if (e.Column.FieldName == "f4" || e.Column.FieldName == "f8" || e.Column.FieldName == "f5"||e.Column.FieldName == "f9" || e.Column.FieldName == "f6" || e.Column.FieldName == "f10"|| e.Column.FieldName == "f11")
        {
            e.DisplayText = format_number(e.Value);
        }
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Group summaries keep their default text; only totals go through format_number.
        if (e.IsTotalSummary)
                e.Text = (format_number(e.Value)); 
    }
}
