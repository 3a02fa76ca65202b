/*
 * Lists stock-count documents. Before any hand-off to add_inv.aspx, session tr_type is set to the
 * inv_check transaction type. Toolbar items export, open, print or post the focused document by
 * storing its id in inv_tr_id. Row deletion removes the document's lines and header through one
 * execute_params call, then cancels the grid's own delete.
 */
using System;
using System.Web.UI;
using DevExpress.Web;

public partial class userControls_inv_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {


        reset_sessions_info();

        if (!IsPostBack)
        {


            reset_sessions_info();
            Session["tr_type"] = (int)mohaseb.tran_type.inv_check;
           
            ASPxGridView1.DataBind();
        }
    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
    

        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun f = new DB.fun();
                f.export_pdf(this, Exporter, "جرد مخزني");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("جرد مخزني");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("جرد مخزني");
                break;

            case "New":
                Session["inv_tr_id"] = "";
                Session["tr_type"] = (int)mohaseb.tran_type.inv_check;
                Response.Redirect("add_inv.aspx");
                break;
            case "Edit":
                // The focused index is checked instead of the row value, so a negative index
                // returns before GetRowValues is read.
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["inv_tr_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
                Session["tr_type"] = (int)mohaseb.tran_type.inv_check;
                Response.Redirect("add_inv.aspx");
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
         
                Session["inv_tr_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_inv.aspx";
                // Print returns rather than breaks and leaves the redirect to client script
                // through cp_redirect and cp_redirect_url.
                return;
            case "Post":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["inv_tr_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
                // Post goes to add_inv_check.aspx through RedirectOnCallback, the callback-safe
                // redirect, while New and Edit use Response.Redirect.
                ASPxWebControl.RedirectOnCallback("add_inv_check.aspx");
                break;
        }
    }
  
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["inv_tr_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
            Session["tr_type"] = (int)mohaseb.tran_type.inv_check;
            ASPxWebControl.RedirectOnCallback("add_inv.aspx");
        }
    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun conn = define_db();
        long id = Convert.ToInt64(e.Keys["id"]);
        // The ? markers take, in order, the row id, company id, inv_check type and user id. The
        // command deletes the line items of matching bills2 rows that pass check_user.
        object[] sql = { @"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", id, Session["comp_id"], (int)mohaseb.tran_type.inv_check, Session["user_id"] };

        // Format leaves indexes 1 to 5, 7 and 8 null; only {0} id, {6} type, {9} user and {10}
        // company appear in this header delete, which is passed as the second command.
        string sql2 = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", id, null, null, null, null, null, (int)mohaseb.tran_type.inv_check, null, null, Session["user_id"], Session["comp_id"]);


        int affectedRows = conn.execute_params(sql, new object[] { sql2 });

        // A non-negative result cancels the grid's data-source delete, because the rows are
        // already handled here.
        if (affectedRows >= 0) e.Cancel = true;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);
    }

 

}
