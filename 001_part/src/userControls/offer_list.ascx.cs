/*
 * Lists offers (transaction type 8) in a grid with export, print and delete. New, edit and print
 * requests go to add_offer.aspx or print_offer.aspx through the session key offer_tr_id.
 * Permission 13 decides which toolbar buttons show. tr_type is set to 8 in session on first load
 * and before each move to the editor.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

public partial class userControls_offer_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
     
        reset_sessions_info();
        if (!IsPostBack)
        {
            reset_sessions_info();
            Session["tr_type"] = 8;
            VerifyPermission(13);
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
            this.Page.Title = "عرض سعر";
        }
    }
    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {

            case "ExportToPDF":
                {

                    DB.fun fun = new DB.fun();
                    fun.export_pdf(this, Exporter, "عرض سعر");

                    break;
                }

            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse("عرض سعر");
                    break;
                }
            case "ExportToXLSX":
                {
                    Exporter.WriteXlsxToResponse("عرض سعر");
                    break;
                }
            case "New":
                {
                    Session["offer_tr_id"] = "";
                    Session["tr_type"] = 8;
                    Response.Redirect("add_offer.aspx");

                    break;
                }
            case "Edit":
                {
                    object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                    if (id == null) return;
                    Session["offer_tr_id"] = id.ToString();
                    Session["tr_type"] = 8;
                    Response.Redirect("add_offer.aspx");

                    break;
                }
            case "Print":
                {
                    object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                    if (id == null) return;
                    Session["offer_tr_id"] = id.ToString();
                    // Print does not redirect on the server. It sets cp_redirect and
                    // cp_redirect_url as client properties that are returned with the callback for
                    // page script to act on.
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "print_offer.aspx";
                    break;
                }
        }

    }
    /// <summary>
    /// Callback route for editing: parameter "1" with a focused row stores that row's id and opens
    /// add_offer.aspx via RedirectOnCallback. Any other parameter is ignored.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
            if (id == null) return;
            Session["offer_tr_id"] = id.ToString();
            Session["tr_type"] = 8;
            ASPxWebControl.RedirectOnCallback("add_offer.aspx");
        }

    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun fun = define_db();
        // Line items are deleted through ? parameters bound in this order: row id, session
        // company, type "8", session user. Only items of a matching bills2 header that passes
        // check_user are touched.
        object[] delete_query = { @"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", Convert.ToInt64(e.Keys["id"]), Session["comp_id"], "8", Session["user_id"] };
        // Only format items {0}, {6}, {9} and {10} occur in this text, so the id, "8", the user id
        // and the company id are the values used. The company is quoted.
        string delete_query2 = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", Convert.ToInt64(e.Keys["id"]), 0, 0, 0, "", "", "8", "", 0, Session["user_id"], Session["comp_id"], "");


        // Both deletes are handed to execute_params together. Any non-negative result cancels the
        // grid's own delete.
        int result = fun.execute_params(delete_query, new object[] { delete_query2 });
        if (result >= 0)
            e.Cancel = true;

    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);
    }
}
