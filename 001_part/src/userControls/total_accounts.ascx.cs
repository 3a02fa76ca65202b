/*
 * Shows the income statement ("قائمة الدخل") in a grid, filtered by optional from and to dates. A
 * static dictionary holds one JobState under a single constant key, so every request in the
 * process shares one rebuild job that runs recreate_items_calc in the background. On first load, a
 * client script starts this work through cpCalc. Each callback reports running, error or done, and
 * binds the grid only after the job has finished. A custom summary adds up debit and credit over
 * rows whose f5 is "1" and labels the difference as net profit or net loss.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Data.Filtering;

using System.Threading.Tasks;

using System.Collections.Concurrent;
using DB;

public partial class userControls_total_accounts : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";

    private const string JobKey = "items_calc_running_total_accounts";
    /// <summary>
    /// Static, so the job state outlives the request that started it and is seen by every user of
    /// the application.
    /// </summary>
    private static readonly ConcurrentDictionary<string, JobState> Jobs
    = new ConcurrentDictionary<string, JobState>();

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            this.Page.Title = " قائمة الدخل";
            ScriptManager.RegisterStartupScript(
                this, GetType(), "startCalc", "startCalc();", true
            );
        }
        bind_gv();
      
    }
    private void StartCalcInBackground()
    {
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());
        // The check and the set are one step under the lock, so of two callbacks arriving at the same
        // moment only one gets past this test.
        lock (state)
        {
            if (state.Running) return;
            state.Running = true;
            state.Done = false;
            state.Error = null;
        }

        // Running is cleared in finally, so after a failure the next "start" can launch the job
        // again; Error keeps the message until then.
        Task.Run(() =>
        {
            try
            {
                var db = define_db();
                db.recreate_items_calc();
                state.Done = true;
            }
            catch (Exception ex)
            {
                state.Error = ex.Message;
            }
            finally
            {
                state.Running = false;
            }
        });
    }

    protected void cpCalc_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        // Any parameter other than "start" only reports the current state, which lets the client
        // poll. A "start" call normally reports running, because Running is set before the task is
        // queued.
        var cp = (ASPxCallbackPanel)sender;
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());

        // بدء التنفيذ إذا ما بدأ بعد
        if (e.Parameter == "start")
            StartCalcInBackground();

        // لا تعيد الـGrid أثناء التنفيذ
        if (state.Running)
        {
            cp.JSProperties["cpStatus"] = "running";
            return;
        }

        // لو فيه خطأ
        if (!string.IsNullOrEmpty(state.Error))
        {
            cp.JSProperties["cpStatus"] = "error";
            cp.JSProperties["cpMsg"] = state.Error;
            return;
        }

        // انتهى: حدّث الـGrid الآن على نفس الطلب
        SqlDataSource1.SelectParameters["comp_id"].DefaultValue = this.comp_id;
        ASPxGridView1.DataBind();

        cp.JSProperties["cpStatus"] = "done";
    }
    /// <summary>
    /// Rebuilds on the request thread and binds right away, without going through the shared job
    /// state.
    /// </summary>
    private void refresh_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        SqlDataSource1.SelectParameters["comp_id"].DefaultValue = Session["comp_id"].ToString();
        ASPxGridView1.DataBind();
    }
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Does nothing until the Load handlers of both date editors have stored them. An empty date
    /// becomes "%", and get_header leaves such a bound out of the caption.
    /// </summary>
    private void bind_gv()
    {
        if (f_date_ == null || t_date_ == null) return;

        SqlDataSource1.SelectParameters["f_date"].DefaultValue = (f_date_ != null && f_date_.Text.Length > 0) ? f_date_.Text : "%";
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = (t_date_ != null && t_date_.Text.Length > 0) ? t_date_.Text : "%";
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("تقرير قائمة الدخل  : ",
                                                                            f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
    }

    /// <summary>
    /// Each bound is appended only when it is non-empty and not "%"; with both set to "%", the
    /// caption is just name_.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string header_ = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            header_ += " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%")
            header_ += " إلى تاريخ " + t_date_;

        return header_;
    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, "قائمة الدخل");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("قائمة الدخل");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("قائمة الدخل");
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":
                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");
                break;
            // The focused row's id and f1 are stored in the session whatever f5 is, but the
            // redirect happens only when f5 is "2".
            case "Edit":
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();

                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() ==
                    "2")

                    Response.Redirect("report_customer_details.aspx");
                break;
            case "Refresh":
                bind_gv();
                break;
        }
    }
    /// <summary>
    /// Does the same as the toolbar Edit item but uses RedirectOnCallback, because this code runs
    /// inside a grid callback.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();

                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() ==
                      "2")
                    ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");

            }
        }
    }
    /// <summary>
    /// Instance fields carry running totals between the Start, Calculate and Finalize steps of one
    /// summary pass.
    /// </summary>
    private double totalSumCredit, totalSumDebit;

    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    {

        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;
        }
        // For example, rows with f5 = "1" and debit/credit of 500/200 and 100/300 give a total of
        // 600 − 500 = 100; rows with any other f5 are skipped.
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
        {
            if (e.GetValue("f5").ToString() !=
               "1")

                return;
            totalSumCredit = totalSumCredit + double.Parse(e.GetValue("cr_l").ToString());
            totalSumDebit = totalSumDebit + double.Parse(e.GetValue("db_l").ToString());


        }
        if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
            e.TotalValue = totalSumDebit - totalSumCredit;
    }

    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsTotalSummary)
        {
            if (e.Value == null)
                return;

            double ammount = double.Parse(e.Value.ToString());
            string v = "";
            // A positive total gets the net-profit label; zero or a negative total gets the
            // net-loss label.
            if (ammount > 0)
                v = "صافي الربح ";
            else
                v = "صافي الخسارة";
            e.Text = v + " : " + format_number(e.Value);
               
        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {

        if (e.Column.FieldName == "cr_l" || e.Column.FieldName == "db_l")
        {
            e.DisplayText = format_number(e.Value);
        }
    }

    /// <summary>
    /// Set only by the editors' Load handlers; they stay null until those handlers run in the
    /// current request.
    /// </summary>
    DevExpress.Web.ASPxDateEdit f_date_;
    DevExpress.Web.ASPxDateEdit t_date_;
    protected void f_date_Load(object sender, EventArgs e)
    {
        f_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }
}
