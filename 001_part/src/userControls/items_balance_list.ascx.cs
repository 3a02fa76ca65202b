/*
 * Shows an item movement report for the user's company and a date range, after a recalculation of
 * item data runs in the background on the server. On the first load a startup script calls
 * startCalc in the browser. A callback with "start" launches recreate_items_calc on a thread-pool
 * task, and later callbacks report running, error or done through cpStatus. The grid is bound only
 * once the job is done. Job state sits in a static dictionary under one fixed key, so every user
 * and session in the application domain shares it. The date editors register themselves through
 * their Load handlers, and bind_gv reads them for the date filter and the caption.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using DevExpress.Web;
public partial class userControls_items_balance_list : mohaseb.ControlBase
{
    /// <summary>
    /// Because the key is fixed, only one job exists at a time, shared by every company and user.
    /// </summary>
    private const string JobKey = "items_calc_running";
    /// <summary>
    /// The dictionary is static, so job state outlives the request that started the task and can be
    /// read by later callbacks.
    /// </summary>
    private static readonly ConcurrentDictionary<string, JobState> Jobs = new ConcurrentDictionary<string, JobState>();
    
    
    /// <summary>
    /// These defaults are overwritten by get_user_info at the start of every Page_Load.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
   

    /// <summary>
    /// Both editors stay null until their Load handlers run, and bind_gv returns without binding
    /// while either one is null.
    /// </summary>
    private ASPxDateEdit f_date_ = null;
    private ASPxDateEdit t_date_ = null;

    protected void Page_Load(object sender, EventArgs e)
    {

        // This runs before the callback early return, so comp_id is already set when
        // cpCalc_Callback binds the grid.
        get_user_info();
        if (Page.IsCallback) return;


        if (!IsPostBack)
        {
            get_user_info();
            
            Page.Title = "حركة الأصناف";

            // The script is registered only on the first load, so the client starts the
            // calculation once per page open and not on each postback.
            ScriptManager.RegisterStartupScript(this, GetType(), "startCalc", "startCalc();", true);


        }

        // Full postbacks reach this line, but callbacks returned earlier, so callbacks do not
        // rebind here.
        bind_gv();
    }

    // بدء الحساب في خلفية الخادم
    private void StartCalcInBackground()
    {
        // GetOrAdd returns the one shared instance, so the lock below guards the same object for
        // every request.
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());
        // The check and the set happen together under the lock, so two concurrent "start" calls
        // cannot both launch a task. The second one sees Running and returns.
        lock (state)
        {
            if (state.Running) return;

            state.Running = true;
        }
        // Clearing the previous outcome keeps an old error from being reported once this run
        // finishes.
        state.Done = false;
        state.Error = null;

        // Task.Run returns at once, so the callback answers without waiting for the recalculation.
        Task.Run(() =>
        {
            try
            {
                DB.fun db = define_db();
                db.recreate_items_calc();
                state.Done = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept, and Done stays false.
                state.Error = ex.Message;
            }
            finally
            {
                // Running is cleared whether the run succeeds or fails, so polling sees an end and
                // a later "start" can launch again.
                state.Running = false;
            }
        });
    }

    // يعتمد الحالة عبر JSProperties
    protected void cpCalc_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        var cp = (ASPxCallbackPanel)sender;

        // اقرأ/اعِد حالة المهمة
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());

        // لو جاي بابراميتر "start" شغّل المهمة بالخلفية
        if (e.Parameter == "start") StartCalcInBackground();

        // لو لسه قيد التشغيل، ارجع حالة "running"
        if (state.Running)
        {
            // A "start" callback checks Running after it launches the job, so it normally answers
            // "running". Every later call gets this same status until the task's finally block
            // clears the flag.
            cp.JSProperties["cpStatus"] = "running";
            return;
        }

        // لو حصل خطأ
        if (!string.IsNullOrEmpty(state.Error))
        {
            // Error is cleared only when a new job starts, so every status call until then repeats
            // it.
            cp.JSProperties["cpStatus"] = "error";
            cp.JSProperties["cpMsg"] = state.Error;
            return;
        }

        // تمام — حمّل الجدول
        SqlDataSource1.SelectParameters["comp_id"].DefaultValue = comp_id;
        // This is reached whenever no job is running and no error is stored, including when no job
        // has ever run.
        ASPxGridView1.DataBind();

        cp.JSProperties["cpStatus"] = "done";
    }

    private void refresh_items_calc_thread()
    {

        // This starts refresh_items_calc on a new dedicated thread, and the caller does not wait
        // for it.
        ThreadStart job = new ThreadStart(refresh_items_calc);
        Thread thread = new Thread(job);
        thread.Start();

    }

    private void refresh_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        // The grid is filtered by the company id from the session before it is rebound.
        SqlDataSource1.SelectParameters["comp_id"].DefaultValue = Session["comp_id"].ToString();
        ASPxGridView1.DataBind();

    }


    /// <summary>
    /// It calls reset_sessions_info and then copies three session values into fields. Each ToString
    /// throws if its session entry is missing.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    private void bind_gv()
    {

        // Both date editors must have run their Load handlers before the filter can be built.
        if (f_date_ == null || t_date_ == null) return;

        // An empty editor sends "%" instead of a date, so a blank start or end date reaches the
        // query as that placeholder.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_ != null && f_date_.Text.Length != 0 ?
                                                                               f_date_.Text : "%";

        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_ != null && t_date_.Text.Length != 0 ?
                                                                   t_date_.Text : "%";

        // The caption is built from the raw editor text, not the "%" substitute. get_header drops
        // empty parts.
        ASPxGridView1.Columns["title"].Caption = get_header("تقرير حركة الأصناف  : ", f_date_.Text, t_date_.Text);



        ASPxGridView1.DataBind();
    }

    /// <summary>
    /// It appends the from-date phrase only for a value that is non-empty and not "%", and the
    /// to-date phrase the same way. With only an end date given, the header gets just the to-date
    /// phrase.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string header = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            header = header + " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%")
            header = header + " إلى تاريخ " + t_date_;

        return header;
    }

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":

                DB.fun m = new DB.fun();
                m.export_pdf(this, Exporter,"حركة الأصناف");

                break;
            case "ExportToXLS":

                Exporter.WriteXlsToResponse("حركة الأصناف");
                break;
            case "ExportToXLSX":

                Exporter.WriteXlsxToResponse("حركة الأصناف");
                break;

            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "New":

                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");

                break;
            case "Edit":
                // Only the id is null-checked. br_id, f1 and _id are read from the same focused
                // row and must be present, or ToString throws.
                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["item_details_id"] = id.ToString();
                Session["item_details_br_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "br_id").ToString();
                Session["item_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_details_br_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                Response.Redirect("report_items_details.aspx");
                break;

            case "Refresh":
               // This rebinds with whatever the date editors currently hold.
               bind_gv();
                break;

        }
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" does the same as Edit but inside a callback, with no null check on the row
        // values.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["item_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["item_details_br_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "br_id").ToString();
            Session["item_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
            Session["item_details_br_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
            ASPxWebControl.RedirectOnCallback("report_items_details.aspx");
        }


    }


    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {

        // These seven numeric columns are formatted with format_number. Any other column keeps its
        // default text.
        if (e.Column.FieldName == "f2" || e.Column.FieldName == "f7" ||
            e.Column.FieldName == "f4" || e.Column.FieldName == "f9" ||
            e.Column.FieldName == "f5" || e.Column.FieldName == "f6" ||
            e.Column.FieldName == "f8")
            e.DisplayText = format_number(e.Value);
    }

    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Only total summaries are reformatted. Group summaries keep their default text.
        if (e.IsTotalSummary)
            e.Text = format_number(e.Value);


    }



    protected void f_date__Load(object sender, EventArgs e)
    {
        // The `as` cast leaves the field null if the sender is not a date editor, and bind_gv then
        // skips binding.
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
}
