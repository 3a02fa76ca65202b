/*
 * Lists journal entries in a grid for a user holding permission 3. The New, Edit and Delete
 * toolbar items are shown only when the pageAdd, pageEdit and pageDelete flags allow them. Toolbar
 * clicks export the grid, or pass the focused row's p_id to the edit or print page through session
 * keys. New clears daily_tr_id so the edit page starts from an empty entry.
 */
using System;
using DevExpress.Web;

public partial class userControls_daily_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {

        reset_sessions_info();
        VerifyPermission(3);

        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(3);
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
        }
    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun f = new DB.fun();
                f.export_pdf(this, Exporter, "قيود يومية");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("قيود يومية");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("قيود يومية");
                break;

            case "New":
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":

                object p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
                // When the focused row yields no p_id, nothing is stored and no redirect happens.
                if (p_id == null) return;
                Session["daily_tr_id"] = p_id.ToString();
                Response.Redirect("add_daily.aspx");
                break;
            case "Print":
                object print_p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
                if (print_p_id == null) return;
                Session["daily_p_tr_id"] = print_p_id.ToString();
                // Print makes no server redirect; the flag and target page go back as grid JS
                // properties for client script to act on after the callback.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_daily.aspx";
                break;

        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" is a client-raised edit request; RedirectOnCallback is used because a grid
        // callback cannot navigate with Response.Redirect.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
            if (p_id == null) return;
            Session["daily_tr_id"] = p_id.ToString();

            ASPxWebControl.RedirectOnCallback("add_daily.aspx");
        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only p_amount is reformatted, through the shared format_number helper; other columns
        // keep their default text.
        if (e.Column.FieldName == "p_amount")
            e.DisplayText = format_number(e.Value);
    }
}
