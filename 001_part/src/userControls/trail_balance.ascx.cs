/*
 * Shows a trial balance grid bound through SqlDataSource1 and rebinds it on every request, using
 * date bounds read from two date editors. The editors' Load handlers capture them into fields, and
 * session ids are refreshed on each load. The grid's custom summary sums only rows whose f5 is "1"
 * and gives credit minus debit. The toolbar and callback paths open a customer details report for
 * rows whose f5 is "2".
 */
using System;
using System.Data;
using DevExpress.Web;
using DevExpress.Data;

public partial class userControls_trail_balance : mohaseb.ControlBase
{
    private String comp_id = "0";
    private String user_id = "1";
   private String br_id = "0";
    /// <summary>
    /// Set by f_date_Load and t_date_Load; they stay null until those editors load, and bind_gv
    /// treats null as an unset bound.
    /// </summary>
    private ASPxDateEdit f_date_;
    private ASPxDateEdit t_date_;
    protected void Page_Load(object sender, EventArgs e)
    {




        get_user_info();
       


        if (!IsPostBack)
        {

            get_user_info();
         
               Page.Title = "ميزان المراجعة";

        }

        // Binding also runs on postbacks, so Refresh and callbacks use the current editor dates.
        bind_gv();
    }

    private void get_user_info()
    {
        reset_sessions_info();
            comp_id = Session["comp_id"].ToString();

            user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }
    private void bind_gv()
    {



        // An empty or missing date is passed as "%"; for example, a blank from date with a filled
        // to date passes "%" and that to date.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = (f_date_ == null || f_date_.Text.Length == 0) ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = (t_date_ == null || t_date_.Text.Length == 0) ? "%" : t_date_.Text;



        // The caption is rebuilt only when both editors exist.
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("تقرير ميزان المراجعة  : ", f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();

        ASPxGridView1.DataBind();
    }

    /// <summary>
    /// Starts from name_ and adds a from part and a to part only for values that are non-empty and
    /// not "%"; with both blank it returns name_ unchanged.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string t = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            t += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%")
            t += " إلى تاريخ " + t_date_;




        return t;
    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun f = new DB.fun();
                f.export_pdf(this, Exporter, "ميزان المراجعة");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("ميزان المراجعة");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("ميزان المراجعة");
                break;
            case "Import":
              
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            case "Edit":

                object row_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (row_id == null)
                    return;
                Session["cus_details_id"] = row_id.ToString();
                Session["cus_details_name"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1")).ToString();

                // The id and name are stored for every focused row, but only rows with f5 "2" open
                // report_customer_details.aspx.
                if ((ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5")).ToString() == "2")
                {
                    Response.Redirect("report_customer_details.aspx");


                }
                break;
            case "Refresh":
                bind_gv();
                break;

        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {

            Session["cus_details_id"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id")).ToString();
            Session["cus_details_name"] = (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1")).ToString();
            if ((ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5")).ToString() == "2")
                ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");
            

        }
    }

   
    /// <summary>
    /// Running totals shared across one summary pass; Start resets them so no earlier pass carries
    /// over.
    /// </summary>
    double totalSumCredit = 0;
    double totalSumDebit = 0;

    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {

        if (e.SummaryProcess == CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;
            return;
        }
     
        if (e.SummaryProcess == CustomSummaryProcess.Calculate)
        {
            // Rows whose f5 is not "1" are left out; cr_l and db_l are parsed as doubles from
            // their text.
            if (e.GetValue("f5").ToString() != "1") return;

          

          
 
            totalSumCredit = totalSumCredit + double.Parse(e.GetValue("cr_l").ToString());
            totalSumDebit = totalSumDebit + double.Parse(e.GetValue("db_l").ToString());

            return;
        }
        if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            e.TotalValue = totalSumCredit - totalSumDebit;
     
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_l" || e.Column.FieldName == "db_l" || e.Column.FieldName == "cr_f" || e.Column.FieldName == "db_f")
            e.DisplayText = format_number(e.Value);
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Every total summary gets a fixed label in front of its format_number text.
        if (e.IsTotalSummary)
          e.Text = "الفارق " + format_number(e.Value);
    }
    protected void f_date_Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
}
