/*
 * Shows account movements in a DevExpress grid for a date range chosen in two date editors, and
 * offers toolbar actions to export, go to the import, new-entry or details pages, or refresh.
 * Page_Load reads the company, user and branch from the session and checks permission. On the
 * first request it also shows or hides toolbar items and sets the company query parameter. On
 * every request it then calls bind_gv, which reads f_date_ and t_date_. Those two fields are
 * assigned only by the editors' Load handlers, so they must have run before bind_gv does.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Data;

public partial class userControls_account_list : mohaseb.ControlBase
{

    /// <summary>
    /// Defaults used until get_user_info overwrites them from the session.
    /// </summary>
    String comp_id = "0";
    String user_id = "1";
    String br_id = "0";

    private ASPxDateEdit f_date_;
    private ASPxDateEdit t_date_;

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();

        VerifyPermission(1);

        if (!IsPostBack)
        {
            get_user_info();

            VerifyPermission(1);


            #region "Set icons permisions"
            // Toolbar items are hidden on the client according to the pageAdd and pageEdit flags
            // held by the base class.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            #endregion


            // ToString here throws if the session has no comp_id.
            SqlDataSource1.SelectParameters["comp_id"].DefaultValue = Session["comp_id"].ToString();
            ASPxGridView1.DataBind();


            Page.Title = "حركة الحسابات";

        }


        bind_gv();



    }

    private void bind_gv()
    {

        // An empty editor is sent as "%" rather than an empty string, and get_header treats "%" as
        // no date as well.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_.Text.Length == 0 ? "%" : t_date_.Text;
     
        // For example, only a start date X gives the caption name followed by the "from date" text
        // and X; with both editors empty the caption is the name alone.
        ASPxGridView1.Columns["title"].Caption = get_header("تقرير حركة الحسابات  : ",f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();


    }

    
    /// <summary>
    /// Each date is appended only when it is non-empty and not the "%" placeholder, start date
    /// first, then end date.
    /// </summary>
    private string get_header(string name_,string f_date_, string t_date_)
    {
        string title_ = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            title_ = title_ + " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%")
            title_ = title_ + " إلى تاريخ " + t_date_;


        return title_;
    }

    /// <summary>
    /// Reads the three ids after reset_sessions_info runs; each ToString throws if its session key
    /// is missing.
    /// </summary>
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



                DB.fun fun1 = new DB.fun();
                fun1.export_pdf(this, Exporter, "حركة الحسابات");

                break;


            case "ExportToXLS":
                Exporter.WriteXlsToResponse("حركة الحسابات");
                break;


            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("حركة الحسابات");
                break;





            case "Import":

                Response.Redirect("excel_import_account.aspx");


                break;

            case "New":
                // Storing an empty daily_tr_id means no id left from earlier navigation reaches
                // add_daily.aspx.
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;


            case "Edit":


                // When no row is focused the id comes back null and the handler returns without
                // redirecting.
                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["cus_details_id"] = id.ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();


                Response.Redirect("report_customer_details.aspx");

                break;

            case "Refresh":

                bind_gv();


                break;


        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" from the client stores the focused row's id and name, then redirects with
        // RedirectOnCallback because this runs inside a grid callback rather than a full postback.
        if ((e.Parameters.Length > 0) && (e.Parameters == "1"))
        {
            Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "name").ToString();

            DevExpress.Web.ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");

        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {



        // Only these six amount columns are passed through format_number; all other columns keep
        // their default text.
        if (e.Column.FieldName == "cr_" || e.Column.FieldName == "db_" || e.Column.FieldName == "balance"
             || e.Column.FieldName == "cr1" || e.Column.FieldName == "db1" || e.Column.FieldName == "net_bal")
        {
            e.DisplayText = format_number(e.Value);
        }


    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun Db = define_db();

        // Row keys and the session company fill placeholders {0}, {1} and {2} of the delete
        // statement below.
        Object[] Param ={ e.Keys["id"], e.Keys["id_no"], Session["comp_id"] };
        
        
        // A customer is removed only if its id is positive and it is not referenced as cus_id or
        // t_cus_id in transactions or as cus_id in bills.
        string sqlStrDelete = string.Format(@"delete from customers where id>0 and id={0} and id_no={1}  
and comp_id={2} and id not in (select cus_id from transactions)
                and id not in (select t_cus_id from transactions) 
                and id not in (select cus_id from bills where cus_id is not null)
", Param);

        int done = Db.ExecuteTransaction(sqlStrDelete);

        // When the statement removes rows the grid's own delete is cancelled; when it removes
        // none, the event is left to the grid.
        if (done > 0)
            e.Cancel = true;

    }
    protected void f_date__Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
}
