/*
 * Lists receipt and payment vouchers for users with permission 2 and routes toolbar actions to
 * export, edit or print pages. The focused row's p_id and tr_type go into session. tr_type is also
 * passed as the t query value, so add_doc.aspx opens in that row's voucher type. New clears
 * doc_tr_id and sends t=5.
 */
using System;
using DevExpress.Web;

public partial class userControls_docs_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {


        reset_sessions_info();
        VerifyPermission(2);

        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(2);

            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxGridView1.DataBind();
            Page.Title = "سندات قبض/صرف";

        }
    }
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["cash_name"]);
                    break;
               
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }
    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":


                DB.fun f = new DB.fun();
                f.export_pdf(this, Exporter, "سندات");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("سندات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("سندات");
                break;

            case "New":
                // New sets doc_tr_id to null rather than an empty string; add_doc.aspx receives
                // t=5 as the type.
                Session["doc_tr_id"] = null;
                Response.Redirect("add_doc.aspx?t=5");
                break;
            case "Edit":

                object p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
                if (p_id == null) return;
                Session["doc_tr_id"] = p_id.ToString();
                // tr_type is read from the same focused row only after p_id is known to be
                // non-null. It is then read back from session to build the URL, so session and
                // query string carry the same type.
                Session["tr_type"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type")).ToString();

                Response.Redirect("add_doc.aspx?t=" + Session["tr_type"].ToString());
                break;
            case "Print":
                p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
                if (p_id == null) return;
                Session["doc_p_tr_id"] = p_id.ToString();
        
                // Printing is left to the client: the grid's JS properties carry the flag and
                // target page back with the callback response.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
                break;
            
        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" repeats the Edit path for client-triggered callbacks, using
        // RedirectOnCallback because a plain response redirect cannot run inside a grid callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object p_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id");
            if (p_id == null) return;
            Session["doc_tr_id"] = p_id.ToString();
            Session["tr_type"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type")).ToString();
            ASPxWebControl.RedirectOnCallback("add_doc.aspx?t=" + Session["tr_type"].ToString());
        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only p_amount display text goes through format_number.
        if (e.Column.FieldName == "p_amount")
            e.DisplayText = format_number(e.Value);
    }
}
