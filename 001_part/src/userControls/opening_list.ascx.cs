/*
 * Lists opening-balance transactions under page right 4. The toolbar items are shown or hidden
 * according to the user's rights. Editing passes the focused row's id and a fixed set of its
 * fields through the session to add_open_tr.aspx, either by a direct redirect or by a callback
 * that asks the client to redirect. New clears that session data first so the form opens empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using mohaseb;
using DevExpress.Web;

public partial class userControls_opening_list : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, including callbacks, so rights are rechecked before any toolbar
        // action.
        reset_sessions_info();

        VerifyPermission(4);

        if (!IsPostBack)
        {
            reset_sessions_info();

            VerifyPermission(4);

            // Hides New, Edit and Delete on the client according to the add, edit and delete
            // rights.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")
                        .ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit")
                        .ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")
                       .ClientVisible = pageDelete;

            ASPxGridView1.DataBind();

            this.Page.Title = "رصيد إفتتاحي";
        }
    }

    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":

                ((ASPxGridExporterBase)Exporter).WritePdfToResponse("رصيد افتتاحي");
                break;
            case "ExportToXLS":
                ((ASPxGridExporterBase)Exporter).WriteXlsToResponse("رصيد افتتاحي");
                break;
            case "ExportToXLSX":
                ((ASPxGridExporterBase)Exporter).WriteXlsxToResponse("رصيد افتتاحي");
                break;

            case "New":

                // Both keys are cleared so the target form does not reuse a previously edited row.
                Session["opening_tr_id"] = "";
                Session["tr_row"] = null;
                
                Response.Redirect("add_open_tr.aspx");

                break;

            case "Edit":
                

                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" });
                // With no focused row the value is null, and the handler returns without
                // redirecting.
                if (id == null) return;
                Session["opening_tr_id"] = id.ToString();

                // The target page reads these ten fields; they are stored as one object array in
                // this exact order, starting with id.
                string[] names = new string[] { "id", "b_id", "cus_name", "date_",
                            "cr_amount", "db_amount", "remarks", "curr_name", "fund_name", "cc_name"};

                Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, names) as object[];

                Response.Redirect("add_open_tr.aspx");
                break;

            case "Print":

                // Print only stores the focused id in the session and does not redirect.
                object print_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" });
                if (print_id == null) return;
                Session["opening_tr_id"] = print_id.ToString();
                break;

         
        }

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" stores the same id and ten-field row as Edit. It then leaves the redirect
        // to the client through cp_redirect and cp_redirect_url.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
          
            Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();

            string[] names = new string[] { "id", "b_id", "cus_name", "date_",
                            "cr_amount", "db_amount", "remarks", "curr_name", "fund_name", "cc_name"};

            Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, names) as object[];

            ASPxGridView1.JSProperties["cp_redirect"] = true;

            ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";

        }


        
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the credit and debit amounts go through format_number; other columns keep their
        // default text.
        if (e.Column.FieldName == "cr_amount" || e.Column.FieldName == "db_amount"  )
            e.DisplayText = format_number(e.Value);
    }
}
