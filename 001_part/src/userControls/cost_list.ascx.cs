/*
 * Shows cost-center movement totals in a grid filtered by a from/to date range. It also offers
 * export, a detail drill-down and links to add and import pages. Every load reads company, user
 * and branch from session and checks permission 1, and bind_gv rebinds the grid with the current
 * date boxes. The focused row reaches report_cost_details.aspx through the session keys
 * cost_details_id and cost_details_name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

public partial class userControls_cost_list : mohaseb.ControlBase
{
    private string comp_id = "0", user_id = "1", br_id = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(1);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(1);
          
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            // Import shares the add flag with New.
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            this.ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
           

            this.ASPxComboBox1.DataBind();
            this.ASPxComboBox1.SelectedIndex = 0;
            ASPxGridView1.DataBind();
            this.Page.Title = "تقرير حركة مراكز التكلفة";
        }
        // Runs on postbacks too, so the filter always follows the current date boxes.
        bind_gv();
    }
   
    private void get_user_info()
    {
        reset_sessions_info();
        // ToString throws NullReferenceException if comp_id, user_id or br_id is missing from
        // session.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    private void bind_gv()
    {
        
        // An empty box is sent to the query as "%", while get_header receives the raw text.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_.Text.Length == 0 ? "%" : t_date_.Text;
        ASPxGridView1.Columns["title"].Caption = get_header("تقرير حركة مراكز التكلفة  : ", f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();

    }
    /// <summary>
    /// A part is added only for non-empty text other than "%". With just the to box filled, the
    /// caption is the name, then the to phrase, then that text.
    /// </summary>
    private string get_header(string name_,string f_date_,string t_date_)
    {
        string header="";
        header = name_;
        if (f_date_.Length > 0 && f_date_!="%")
            header=header+ " من تاريخ " + f_date_;
        if(t_date_.Length > 0 && t_date_ != "%")
            header = header + " إلى تاريخ " + t_date_;
    

        return header;

    }
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {

            case "ExportToPDF":
                {

                    DB.fun fun = new DB.fun();
                    fun.export_pdf(this, Exporter, "حركة مراكز التكلفة");

                    break;
                }

            case "ExportToXLS":
                {
                    Exporter.WriteXlsToResponse("حركة مراكز التكلفة");
                    break;
                }
            case "ExportToXLSX":
                {
                    Exporter.WriteXlsxToResponse("حركة مراكز التكلفة");
                    break;
                }
            case "Import":
                {
                    Response.Redirect("excel_import_account.aspx");

                    break;
                }
            case "New":
                {
                    // Empties daily_tr_id before leaving for add_daily.aspx.
                    Session["daily_tr_id"] = "";

                    Response.Redirect("add_daily.aspx");

                    break;
                }
            case "Edit":
                {
                     // With no focused row the id is null, and the handler leaves without
                     // redirecting.
                     object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                     if (id == null) return;
                     Session["cost_details_id"] = id.ToString();
                     Session["cost_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();
                    Response.Redirect("report_cost_details.aspx");

                    break;
                }
            case "Refresh":
                {
                    bind_gv();

                    break;
                }
        }

    }
   
    /// <summary>
    /// Does the same as Edit for parameter "1", but uses RedirectOnCallback because a callback
    /// cannot return an ordinary redirect.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
              Session["cost_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
              Session["cost_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();
            ASPxWebControl.RedirectOnCallback("report_cost_details.aspx");
        }

    }
    
    /// <summary>
    /// Only these six money columns go through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_" || e.Column.FieldName == "db_" || e.Column.FieldName == "balance" || e.Column.FieldName == "cr1" || e.Column.FieldName == "db1"
            || e.Column.FieldName == "net_bal")
            e.DisplayText = format_number(e.Value);
    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun fun = define_db();
        // Removes only a positive-id row of the session company that no cc_transactions row (as
        // cc_cus_id or cc_t_cus_id) and no bill refers to. A non-numeric key fails in
        // Convert.ToInt64 before any SQL runs.
        string delete_query = string.Format(@"delete from cc_customers where id>0 and id={0} and id_no={1}  
and comp_id={2} and id not in (select cc_cus_id from cc_transactions)
                and id not in (select cc_t_cus_id from cc_transactions) 
                and id not in (select cus_id from bills where cus_id is not null)
", Convert.ToInt64(e.Keys["id"]), Convert.ToInt64(e.Keys["id_no"]), Convert.ToInt64(Session["comp_id"]));
       
        // When rows were affected, the grid's own delete is cancelled, so its data source does not
        // delete again.
        int result = fun.ExecuteTransaction(new string[] { delete_query });
        if (result > 0)
            e.Cancel = true;

    }
    /// <summary>
    /// bind_gv reads f_date_ and t_date_, and only these Load handlers assign them.
    /// </summary>
    protected void f_date__Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;

    }
}
