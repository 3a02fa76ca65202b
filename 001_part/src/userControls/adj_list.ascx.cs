/*
 * Lists the current company's inventory adjustment bills in a DevExpress grid and lets the user
 * export, add, edit, print or delete them. Page_Load checks the page permission on every request.
 * Only on the first load does it set the New, Edit and Delete buttons from the pageAdd, pageEdit
 * and pageDelete flags and store the adjustment type in Session "tr_type". Add, edit and print
 * hand the chosen bill to other pages through Session "adj_tr_id". Deleting runs two queries: the
 * bill's lines first, then the bill.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;


public partial class userControls_adj_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        // This runs before the first-load branch, so the check also covers postbacks and
        // callbacks.
        VerifyPermission((int)mohaseb.permissions.Page_Adj);


        if (!IsPostBack)
        {

            reset_sessions_info();


            VerifyPermission((int)mohaseb.permissions.Page_Adj);

            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")).ClientVisible = pageAdd;

            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit")).ClientVisible = pageEdit;

            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = pageDelete;


            // New, Edit and the custom callback set this value again just before they redirect, so
            // they do not rely on this first-load assignment.
            Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
            
            ASPxGridView1.DataBind();
        }


    
    }
    
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                
                DB.fun m = new DB.fun();
                m.export_pdf(this,Exporter,"تسوية مخزنية");

                break;
            case "ExportToXLS":
                
                Exporter.WriteXlsToResponse("تسوية مخزنية");
                break;
            case "ExportToXLSX":

                Exporter.WriteXlsxToResponse("تسوية مخزنية");
                break;
            case "New":

                // An empty id, unlike the row id that Edit stores, tells the target page that no
                // existing bill was chosen.
                Session["adj_tr_id"] = "";
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
                Response.Redirect("add_adj.aspx");

                break;
            case "Edit":

                // When no row is focused, FocusedRowIndex is -1 and GetRowValues gives null, so
                // the handler returns and leaves the session untouched.
                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["adj_tr_id"] = id.ToString();
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
                Response.Redirect("add_adj.aspx");
                break;
            case "Print":

                id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["adj_tr_id"] = id.ToString();


                // Print does not redirect on the server. These two values go back to the browser
                // with the grid's response, and client script reads them to navigate.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_adj.aspx";

                break;



        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
            if (id == null) return;
            Session["adj_tr_id"] = id.ToString();
            Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
            // A plain Response.Redirect does not work inside a DevExpress callback, so the
            // redirect goes through RedirectOnCallback.
            ASPxWebControl.RedirectOnCallback("add_adj.aspx");
        }


    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        DB.fun db = define_db();

 
        // Line rows go before their bill. The subquery limits them to the bill that matches the
        // id, company, adjustment type and check_user filter, and the second query uses the same
        // filter on bills.
        object[][] quries = new object[][] {
            new object[] { @"delete from bill_transactions 
where bill_id in (select id from bills where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", e.Keys["id"], Session["comp_id"], (int)mohaseb.tran_type.inv_adj, Session["user_id"] },
            new object[] { string.Format(@"delete from bills 
where id={0} and comp_id='{1}'  and tr_type={2} and check_user(r_user_id,{3})
", e.Keys["id"], Session["comp_id"], (int)mohaseb.tran_type.inv_adj, Session["user_id"]) }
        };
        // A non-negative result cancels the grid's own delete, so the data source's delete command
        // does not run after these queries. A negative result lets that command run.
        int res = db.execute_params(quries);

        if (res >= 0)
            e.Cancel = true;

    }


    protected void ASPxGridView1_CustomColumnDisplayText(object sender,DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column is reformatted. All other columns keep their default text.
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);
    }
  
}
