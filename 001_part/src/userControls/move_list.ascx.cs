/*
 * Lists bills of transaction type 3 in a grid, showing the New, Edit and Delete toolbar items
 * according to the permission flags set by VerifyPermission. Creating and editing store move_tr_id
 * and tr_type in session and redirect to add_move.aspx, from either a toolbar click or a client
 * callback with parameter "1". Printing stores the id and returns a redirect target to the client.
 * Deleting removes the bill's transaction rows and then the bill in one transaction call, limited
 * by company, type 3 and a user check.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

public partial class userControls_move_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        if (!IsPostBack)
        {
            reset_sessions_info();
            // VerifyPermission sets pageAdd, pageEdit and pageDelete, which the next lines use for
            // visibility.
            VerifyPermission(6);
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            Session["tr_type"] = 3;
            ASPxGridView1.DataBind();
            Page.Title = "تحويل مخزني";
        }
    }
    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun f = new DB.fun();
                f.export_pdf(this, Exporter,"تحويل مخزني");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("تحويل مخزني");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("تحويل مخزني");
                break;
            case "New":
                // An empty id is stored in place of a focused row's id.
                Session["move_tr_id"] = "";
                Session["tr_type"] = 3;
                Response.Redirect("add_move.aspx");
                break;
            case "Edit":
                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                // With no focused row, nothing happens.
                if (id == null) return;
                Session["move_tr_id"] = id.ToString();
                Session["tr_type"] = 3;
                Response.Redirect("add_move.aspx");
                break;
            case "Print":
                id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["move_tr_id"] = id.ToString();
                // Printing does not redirect on the server; the flag and url reach client script
                // through JS properties.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_move.aspx";
                break;
        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
            if (id == null) return;
            Session["move_tr_id"] = id.ToString();
            Session["tr_type"] = 3;
            ASPxWebControl.RedirectOnCallback("add_move.aspx");
        }
    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun f = define_db();
        // Single quotes in the company id are doubled before it is placed in the SQL. Transaction
        // rows are deleted before their bill, and both statements go in one ExecuteTransaction
        // call.
        long id = Convert.ToInt64(e.Keys["id"]);
        string comp = Convert.ToString(Session["comp_id"]).Replace("'", "''");
        string sql = string.Format("delete from bill_transactions \r\nwhere bill_id in (select id from bills where id={0} and comp_id='{1}'  and tr_type={2} and check_user(r_user_id,{3}))\r\n", id, comp, 3, Session["user_id"]);
        string sql1 = string.Format("delete from bills \r\nwhere id={0} and comp_id='{1}'  and tr_type={2} and check_user(r_user_id,{3})\r\n", id, comp, 3, Session["user_id"]);
        int r = f.ExecuteTransaction(new string[] { sql, sql1});
        // Cancelling after a positive result keeps the grid from running its own delete; zero or
        // less leaves it uncancelled.
        if (r > 0)
            e.Cancel = true;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column is formatted.
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);
    }
}
