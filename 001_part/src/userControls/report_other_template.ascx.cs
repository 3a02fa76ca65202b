/*
 * Builds one of several report grids in a DevExpress ASPxGridView, chosen by the id query value,
 * from SQL text assembled in code and run through SqlDataSource1 with positional parameters taken
 * from session values and two optional date editors. Page_Load rebuilds the grid on every request,
 * and create_grid dispatches to a get_sqlN method, fills the parameters in placeholder order,
 * recreates the child columns under the grid's first band, sets a total summary and binds. A grid
 * custom callback drills down from the focused row: it stores row values in session and either
 * reloads this page with another report id, whose branch then reads those values, or hands a
 * target page to the client through JS properties. A static, application-wide job entry lets a
 * callback panel run define_db().recreate_items_calc() on a background task and poll its status.
 * Cell and total display text goes through format_number, with custom totals computed for reports
 * 4 and 5.
 */
using DevExpress.Data;
using DevExpress.Web;
using DevExpress.Web.Data;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class userControls_report_other_template : mohaseb.ControlBase
{
    /// <summary>
    /// Company, user and branch ids as strings; get_user_info overwrites all three from session on
    /// every Page_Load, so these initial values hold only until then.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    /// <summary>
    /// Runs get_user_info first, so a missing session entry throws before any query is built. On
    /// the first, non-postback request it also queues the client startCalc() call. create_grid then
    /// runs on every request, postbacks and callbacks included, so the grid has its data source,
    /// key fields and columns in place before handlers such as the custom callback, the toolbar
    /// exports or the summary events read rows from it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            // Queued only on the first request, so postbacks and callbacks do not run startCalc()
            // again; the true argument wraps the call in script tags.
            ScriptManager.RegisterStartupScript(this, GetType(), "startCalc", "startCalc();", true);
        }

        create_grid();
    }



    /// <summary>
    /// The one dictionary key every job request uses, so all users, sessions and companies in the
    /// application share a single job status instead of getting one each.
    /// </summary>
    private const string JobKey = "items_calc_running_other_reports";

    /// <summary>
    /// Static, so it lives for the whole application domain and is shared by every instance of this
    /// control. Nothing in this class removes an entry, so the last Done or Error value stays
    /// visible to later requests until the next start resets it.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, JobState> Jobs = new System.Collections.Concurrent.ConcurrentDictionary<string, JobState>();

    /// <summary>
    /// Marks the shared job as running and hands the recalculation to a thread-pool task, returning
    /// at once. Done and Error are cleared only after this call has won the Running flag, so a
    /// second start cannot wipe the result of a job that is still in flight. The task leaves either
    /// Done = true or the exception message, and clears Running in finally, which is what allows
    /// the next start.
    /// </summary>
    private void StartCalcInBackground()
    {
        // GetOrAdd returns the same instance to two racing first callers, which the lock below
        // relies on; the factory can run twice, but only one JobState is kept.
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());
        // A job that is still running is not started again. Repeated "start" callbacks then just
        // report its status. The check and the set are one step under the lock, so two callbacks
        // at once start one job.
        lock (state)
        {
            if (state.Running) return;
            state.Running = true;
        }
        state.Done = false;
        state.Error = null;

        // Task.Run detaches the work from the request: the callback returns while the
        // recalculation continues, and the only link back to the client is the shared state object
        // read by later polls.
        System.Threading.Tasks.Task.Run(() => {
            try
            {
                var obj = define_db();
                obj.recreate_items_calc();
                state.Done = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept, not the exception; cpCalc_Callback sends it to the
                // client as cpMsg.
                state.Error = ex.Message;
            }
            finally
            {
                // In finally so an exception cannot leave Running stuck at true, which would make
                // every later start return early.
                state.Running = false;
            }
        });
    }

    /// <summary>
    /// Serves the callback panel: a "start" parameter tries to launch the job, and every parameter
    /// then gets a status reply through JSProperties. Running wins over a stale error; an error is
    /// reported on each poll until the next start clears it; otherwise the grid is rebuilt and
    /// "done" is sent. A state that was never started has Running false and no error, so a first
    /// poll without "start" reports done and builds the grid.
    /// </summary>
    protected void cpCalc_Callback(object sender, CallbackEventArgsBase e)
    {
        var cp = (ASPxCallbackPanel)sender;
        var state = Jobs.GetOrAdd(JobKey, _ => new JobState());

        // StartCalcInBackground sets Running synchronously before starting the task, so the check
        // below normally answers "running" for the same callback that started the job.
        if (e.Parameter == "start") StartCalcInBackground();

        if (state.Running)
        {
           
            cp.JSProperties["cpStatus"] = "running";
        }
        else if (!string.IsNullOrEmpty(state.Error))
        {
            cp.JSProperties["cpStatus"] = "error";
            cp.JSProperties["cpMsg"] = state.Error;
        }
        else
        {
            // The grid is bound again here so it reflects the recalculated data in this callback's
            // reply.
            create_grid();
            cp.JSProperties["cpStatus"] = "done";
        }
    }



    /// <summary>
    /// Builds the band caption from a name plus optional from and to phrases; a date that is empty
    /// or the "%" wildcard is left out. With name_ "X", f_date_ "D1" and t_date_ "%", the result is
    /// X followed by the from phrase and D1 only. A null date argument throws on Length;
    /// create_grid always passes its non-null f_d and t_d.
    /// </summary>
    string get_header(string name_, string f_date_, string t_date_)
    {
        string header = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            header += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%")
            header += " إلى تاريخ " + t_date_;


        return header;

    }


    /// <summary>
    /// Clears sorting and, for layoutIndex 0, groups by col_name, all inside BeginUpdate/EndUpdate
    /// so the grid applies the changes in one pass. Any other layoutIndex only clears sorting.
    /// col_name has to match a column that create_grid has just added for the current report.
    /// </summary>
    private void ApplyGroup(int layoutIndex, string col_name)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();


            switch (layoutIndex)
            {
                case 0: ASPxGridView1.GroupBy(ASPxGridView1.Columns[col_name]); break;
              

                default: break;
            }
        }
        finally
        {
            // In finally so the grid leaves update mode even if the grouping call throws.
            ASPxGridView1.EndUpdate();
        }


        // Runs after EndUpdate so every group row created above starts expanded.
        ASPxGridView1.ExpandAll();




    }
    /// <summary>
    /// Picks the report from the id query value and, for each, clears the parameters, sets the SQL,
    /// adds parameters, sets KeyFieldName, rebuilds the child columns of the first column, replaces
    /// the total summary and binds. The SQL uses positional ? placeholders, so parameters bind by
    /// the order they are added, not by name: each branch adds them in the order the placeholders
    /// appear in its SQL text. An id that matches no branch leaves the grid as it was.
    /// </summary>
    void create_grid()
    {
        // "%" is the no-date marker throughout: date_query emits no condition and add_date_params
        // adds no parameter for it, and get_header leaves it out of the caption.
        string f_d = "%";
        string t_d = "%";
        // The editors are captured by their own Init handlers (hooked in the markup), so they hold
        // the posted dates when this runs from Page_Load. An empty editor leaves the bound "%".
        if (f_date_ != null && f_date_.Text.Length > 0)
            f_d = f_date_.Text;
        if (t_date_ != null && t_date_.Text.Length > 0)
            t_d = t_date_.Text;

        // Report 1: per item and branch totals from get_sql1, with comp_id then the optional dates
        // as parameters. The composite key _id;f1;f2 is item id, branch name and item name, the
        // last two being what the drill-down callback reads.
        if (Request.QueryString["id"] == "1")
        {
            // Cleared first because the same data source is reused on every build, and leftover
            // parameters would shift every later position.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql1(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2";
            // The first grid column acts as a band: its caption is the report title and its child
            // columns are cleared and rebuilt on each request, so they do not pile up.
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();



            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "الفرع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "مجموع البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "تكلفة المباع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f7", "رصيد الصنف"));
            ASPxGridView1.TotalSummary.Clear();

            // Sum of f5; the "{0}" DisplayFormat is replaced at render time by
            // ASPxGridView1_SummaryDisplayText, which formats every total.
            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
            // Only reports 1 and 12 set the page title from the name query value.
            Page.Title = Request.QueryString["name"];

        }
        else if (Request.QueryString["id"] == "2")
        {
            // Report 2, reached from report 1's callback: filters by the item and branch names
            // that callback stored in item_name_inp and br_name_inp, so those session entries have
            // to exist or ToString throws. The order comp_id, item name, branch name, then dates
            // matches c.comp_id=?, c.name=?, b.name=? and the date condition in get_sql2.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql2(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("item_name", Session["item_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("br_name", Session["br_name_inp"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id";
            // The caption is item name and branch name from session instead of the name query
            // value.
            ASPxGridView1.Columns[0].Caption = get_header(Session["item_name_inp"].ToString() + " : " + Session["br_name_inp"].ToString(), f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();



            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f7", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("f1", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));
            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "3")
        {
            // Report 3: the get_sql1 measures per branch, customer and item; f9, the item name, is
            // part of the key so rows for the same customer and branch stay distinct.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql3(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2;f9";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();

            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "الفرع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "العميل"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f9", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "8")
        {
            // Report 8, reached from report 3's callback: get_sql3_ puts the date condition before
            // the name filters, so the dates are added first and comp_id last, unlike the other
            // branches. With both dates set, D1, D2, branch name, item name, customer name and
            // comp_id fill the six placeholders in that order.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql3_(f_d, t_d);
            add_date_params(f_d, t_d, "");
            SqlDataSource1.SelectParameters.Add("br_name_inp", Session["br_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("item_name_inp", Session["item_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("cus_name_inp", Session["cus_name_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2;tr_type";
            // The customer part comes from the cus query value that report 3's callback
            // URL-encodes into the redirect.
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"] + " : " + Request.QueryString["cus"] + " : " + Session["item_name_inp"].ToString(), f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();

            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_no2", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "سعر البيع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "تكلفة الشراء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الربح"));



            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
        }

        else if (Request.QueryString["id"] == "4")
        {
            // Report 4: account balances from get_sql4. After comp_id and the dates come
            // t_date_total and comp_id2 for the two placeholders of get_items_cost_total(?,?) in
            // the union row; t_date_total receives t_d even when it is "%".
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql4(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "");
            SqlDataSource1.SelectParameters.Add("t_date_total", t_d);
            SqlDataSource1.SelectParameters.Add("comp_id2", Session["comp_id"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;cus_id;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "إسم الحساب"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", "مدين"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "دائن"));

            ASPxGridView1.TotalSummary.Clear();
            // Custom total attached to the text column f1; its value comes from
            // ASPxGridView1_CustomSummaryCalculate, not from f1 itself.
            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f1", SummaryItemType.Custom);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "5")
        {
            // Report 5: in get_sql5 the placeholders run price dates, comp_id, dates, then the
            // same three groups again for the second half of the union, hence the two rounds with
            // suffixes "" and "2". With t_d "%" neither price-date pair is added, matching the
            // date(now()) text get_sql5 writes in place of those placeholders.
            var db_obj = define_db();
            // Scalar lookup of the currency row with id 0, used only in the f2 caption.
            string _curr_name = db_obj.excute_query("select name from currency where id=0");
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql5(f_d, t_d);
            add_price_date_params(t_d, "");
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "");
            add_price_date_params(t_d, "2");
            SqlDataSource1.SelectParameters.Add("comp_id2", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "2");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;cus_id;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "إسم الحساب"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f7", "العملة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", _curr_name + " رصيد "));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f3", "رصيد أجنبي"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "فارق العملة"));

            ASPxGridView1.TotalSummary.Clear();
            // Custom total on f4, built in CustomSummaryCalculate from rows with f5 = 1 only.
            ASPxSummaryItem spin_totalz = new ASPxSummaryItem("f4", SummaryItemType.Custom);
            spin_totalz.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_totalz);



            //conditional formating
            GridViewFormatConditionHighlight format = new GridViewFormatConditionHighlight();
            // get_sql5 sets f5 to 1 for the per-account half of its union and to 2 for the
            // per-counterparty half, so this bolds the per-account rows.
            format.FieldName = "f5";
            format.Expression = "[f5] = 1";
            format.ApplyToRow = true;
            format.Format = GridConditionHighlightFormat.Custom;
            format.RowStyle.Font.Bold = true;
            ASPxGridView1.FormatConditions.Add(format);

            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "6")
        {
            // Report 6: per customer, item, bill type and branch totals over bills whose tr_type
            // is the t query value; comp_id, tr_type, then dates follows the placeholder order of
            // get_sql6.
            var db_obj = define_db();

            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql6(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            // The t query value goes into the SQL as a parameter and also picks the second
            // column's caption below.
            SqlDataSource1.SelectParameters.Add("tr_type", Request.QueryString["t"]);
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;item_id;cus_id;tr_type";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();

            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f6", "الفرع"));
            // Equals is called on the t query value, so a request without t throws here.
            if (Request.QueryString["t"].Equals("1"))
                ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "العميل"));
            else
                ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "المورد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "الإسم"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "إجمالي السعر"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);

            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "7")
        {
            // Report 7, reached from report 6's callback: lists the bills behind one report 6 row
            // using the tr_type, item and customer ids stored in session. Placeholders run
            // comp_id, dates, then tr_type, item_id, cus_id.
            var db_obj = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql7(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            add_date_params(f_d, t_d, "");
            SqlDataSource1.SelectParameters.Add("tr_type", Session["tr_type_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("item_id", Session["item_id_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("cus_id", Session["cus_id_inp"].ToString());
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;item_id;tr_type;f1";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();

            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f2", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f3", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f4", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "الكمية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "إجمالي السعر"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f6", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);

            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "9")
        {
            // Report 9: bills of the t query tr_type, limited by check_user on the session user
            // id, grouped by bill type name. ApplyGroup runs before DataBind so the grouping is in
            // place for the first binding.
            var obj = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql9(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            // Second placeholder, the user argument of check_user(a.r_user_id,?) in get_sql9.
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            SqlDataSource1.SelectParameters.Add("tr_type", Request.QueryString["t"]);
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;tr_type";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("br_name", "الفرع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_no2", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("date_", "التاريخ"));
            if (Request.QueryString["t"].Equals("1"))
                ASPxGridView1.Columns[0].Columns.Add(CreateColumn("cus_name", "العميل"));
            else
                ASPxGridView1.Columns[0].Columns.Add(CreateColumn("cus_name", "المورد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("bill_type_name", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("due_date", "تاريخ الاستحقاق"));
            // Check-box column for the bill's is_back value.
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_check("is_back", "مرتجع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("d_amount", "مبلغ التخفيض"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("tax_amount", "الضريبة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("amount", "مبلغ الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("amount", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);

            ApplyGroup(0, "bill_type_name");
            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "10")
        {
            // Report 10: transaction lines from get_sql10 grouped by currency name. The key holds
            // bill_id and b_tr_type because the callback reads them to choose the target page.
            var obj = define_db();
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql10(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;bill_id;b_tr_type;tr_type";

            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("date_", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("cus_name", "الإسم"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("amount", "المبلغ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("doc_type", "ملاحظات"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));

            // Cleared before the icon set is added, so repeated builds on the same control do not
            // stack icon sets.
            ASPxGridView1.FormatConditions.Clear();

            GridViewFormatConditionIconSet formatIconSet = new GridViewFormatConditionIconSet();
            formatIconSet.FieldName = "amount";
            formatIconSet.Format = GridConditionIconSetFormat.Gauge5Segments;
            ASPxGridView1.FormatConditions.Add(formatIconSet);
            ApplyGroup(0, "curr_name");
            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "11")
        {
            // Report 11: one row per p_id from get_sql11; p_id is also the value the callback
            // passes on as daily_tr_id.
            var obj = define_db();

            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql11(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("user_id", Session["user_id"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "p_id";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_ref_no", "رقم القيد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("p_date", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("curr_name", "العملة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_amount", "المبلغ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("p_remarks", "البيان"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total2 = new ASPxSummaryItem("p_amount", SummaryItemType.Sum);
            spin_total2.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total2);

            ASPxGridView1.DataBind();
        }
        else if (Request.QueryString["id"] == "12")
        {

            // Report 12: the SQL is a call to a table function taking comp_id and both dates. No
            // date_query condition is built here, so "%" is passed to the function as a value when
            // a date is empty.
            SqlDataSource1.SelectParameters.Clear();

            SqlDataSource1.SelectCommand = "select * from get_items_det_e_date(?,?,?)";
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            SqlDataSource1.SelectParameters.Add("f_date", f_d);
            SqlDataSource1.SelectParameters.Add("t_date", t_d);

            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id;f1;f2;f11";
            ASPxGridView1.Columns[0].Caption = get_header(Request.QueryString["name"], f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();

            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("_id", "الفرع"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "الصنف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f10", "الوحدة الأساسية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f11", "تاريح الإنتهاء"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f2", "الوارد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "المنصرف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "المتاح"));


            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f5", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            // Grouped by f11, which is also part of the key and the value the callback hands to
            // report 13.
            ApplyGroup(0, "f11");
            ASPxGridView1.DataBind();
            Page.Title = Request.QueryString["name"];
        }
        else if (Request.QueryString["id"] == "13")
        {
            // Report 13, reached from report 12's callback: movement rows for one item, branch and
            // f11 value stored in session. Placeholders run item_id, br_id, comp_id, e_date, then
            // dates, matching get_sql13.
            SqlDataSource1.SelectParameters.Clear();
            SqlDataSource1.SelectCommand = get_sql13(f_d, t_d);
            SqlDataSource1.SelectParameters.Add("item_id", Session["item_id_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("br_id", Session["br_id_inp"].ToString());
            SqlDataSource1.SelectParameters.Add("comp_id", Session["comp_id"].ToString());
            // The leading space is stripped again by trim(?) in get_sql13, so the comparison sees
            // the session value as stored.
            SqlDataSource1.SelectParameters.Add("e_date", " " + Session["item_end_date_inp"].ToString());
            add_date_params(f_d, t_d, "");
            ASPxGridView1.DataSource = SqlDataSource1;
            ASPxGridView1.KeyFieldName = "_id";
            ASPxGridView1.Columns[0].Caption = get_header(Session["item_name_inp"].ToString() + " : " + Session["br_name_inp"].ToString() + " : " + Session["item_end_date_inp"].ToString(), f_d, t_d);
            ASPxGridView1.Columns[0].Columns.Clear();


            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f7", "رقم الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("f1", "نوع الفاتورة"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn("base_unit", "الوحدة الأساسية"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_date("f2", "التاريخ"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f4", "الوارد"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f5", "المنصرف"));
            ASPxGridView1.Columns[0].Columns.Add(CreateColumn_spin("f6", "المتاح"));

            ASPxGridView1.TotalSummary.Clear();

            ASPxSummaryItem spin_total1 = new ASPxSummaryItem("f6", SummaryItemType.Sum);
            spin_total1.DisplayFormat = "{0}";
            ASPxGridView1.TotalSummary.Add(spin_total1);
            ASPxGridView1.DataBind();
        }




    }
    /// <summary>
    /// Returns the SQL condition for an optional date range on col_name, with one ? per date that
    /// is not "%". Example: f_date "D1" and t_date "%" give " and a.date_ &gt;= ? ", and
    /// add_date_params then adds only the from date; both "%" give a single space and no
    /// parameters. The trailing space keeps the next concatenated clause from running into the
    /// condition. col_name goes into the SQL text as given; every caller passes a.date_.
    /// </summary>
    string date_query(string col_name, string f_date, string t_date)
    {
        string sql_query = "";
        if (f_date != "%" && t_date != "%")
            sql_query += " and " + col_name + " between ? and ?";
        else if (f_date != "%" && t_date == "%")
            sql_query += " and " + col_name + " >= ?";
        else if (f_date == "%" && t_date != "%")
            sql_query += " and " + col_name + " <= ?";
        return sql_query + " ";
    }
    /// <summary>
    /// Adds the parameters that date_query's placeholders expect, from date then to date, skipping
    /// "%" the same way, so both must get the same values and be used at the same position in the
    /// parameter sequence. suffix keeps the names of a second set distinct, as report 5 uses.
    /// </summary>
    private void add_date_params(string f_date, string t_date, string suffix)
    {
        if (f_date != "%")
            SqlDataSource1.SelectParameters.Add("f_date" + suffix, f_date);
        if (t_date != "%")
            SqlDataSource1.SelectParameters.Add("t_date" + suffix, t_date);
    }
    /// <summary>
    /// Fills the two placeholders of the currency price lookup in get_sql5, the price date and the
    /// fallback end of its validity range, both with t_date. Nothing is added for "%" because
    /// get_sql5 then writes date(now()) in place of both.
    /// </summary>
    private void add_price_date_params(string t_date, string suffix)
    {
        if (t_date != "%")
        {
            SqlDataSource1.SelectParameters.Add("p_date" + suffix, t_date);
            SqlDataSource1.SelectParameters.Add("p_t_date" + suffix, t_date);
        }
    }
    /// <summary>
    /// Per item and branch totals over items_cost_calc for one company. Only tr_type 1 rows feed f3
    /// to f6: is_back 0 adds o_q-based values and is_back 1 subtracts i_q-based ones, with r_u in
    /// place of n_u for f6. f5 is f4 - f6; f7 is i_q summed over one set of tr_type/is_back cases
    /// minus o_q over another, across every row. Example: a row with o_q 5, o_u 10, n_u 7 and a
    /// returned row with i_q 2, i_u 10, r_u 7 give f3 3, f4 30, f6 21, f5 9. HAVING drops groups
    /// with f3 of 0; f10 is the unit code or empty.
    /// </summary>
    string get_sql1(string f_date, string t_date)
    {

        string sql_stat = "select a.item_id as _id, b.name as f1,c.name f2, " +
            "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 " +
        " else 0 end) as f3, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) f4, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) f6, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) " +
        " -sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) " +
        " f5, " +
        "sum( " +
        " case " +
        " when (  " +
        " (a.tr_type=2 and a.is_back=0) " +
        " or (a.tr_type=1 and a.is_back=1) " +
        " or (a.tr_type=3 and a.i_q<>0) " +
        " or a.tr_type=0 " +
        ") " +
        " then a.i_q else 0 end) " +
        "- " +
        "sum( " +
        " case " +
        " when (  " +
        "  (a.tr_type=1 and a.is_back=0) " +
        "  or (a.tr_type=2 and a.is_back=1) " +
        " or (a.tr_type=3 and a.o_q<>0) " +
        ") " +
        " then a.o_q else 0 end) " +
        " f7,0 f8,'' f9," +
        " COALESCE((select code from units where id=c.unit_id),'') f10 " +
            " from items_cost_calc a,branches b,items c where  " +
            " a.item_id=c.id and a.br_id=b.id and c.comp_id=? " + date_query("a.date_", f_date, t_date) +
            " group by b.id,b.name,c.id,c.name,a.item_id,a.br_id " +
            " having " +
        " sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 " +
        " else 0 end)  " +
        " <>0 " +
        " order by a.item_id,a.br_id ";
        return sql_stat;
    }

    /// <summary>
    /// Unaggregated tr_type 1 rows for one company, item name and branch name, in item, branch and
    /// bill order, using the per-row forms of the get_sql1 sums: f2 is the quantity signed by
    /// is_back, f3 the o_u or i_u value, f4 n_u or r_u, and f5 the signed o_u-based amount minus
    /// the n_u-based one. With o_q 5, o_u 10, n_u 7 that is f2 5, f3 10, f4 7, f5 15; _id is the
    /// bill id.
    /// </summary>
    string get_sql2(string f_date, string t_date)
    {

        string sql_stat = "select a.bill_id as _id, a.date_ as f1, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q " +
        " else 0 end) as f2, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_u " +
        " else 0 end) as f3, " +
        " (case when a.is_back=0 then a.n_u " +
        "  when a.is_back=1 then a.r_u else 0 end) f4, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) " +
        " -(case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) " +
        " f5, " +
        " a.n_q f6,a.bill_no2 f7,a.tr_type f8 from " +
        " items_cost_calc a,branches b,items c where  " +
        " a.item_id=c.id and a.br_id=b.id " +
        " and c.comp_id=? and c.name=? and b.name=? " +
        " and  (a.tr_type=1 ) " + date_query("a.date_", f_date, t_date) +
       " order by a.item_id,a.br_id,a.bill_id  ";
        return sql_stat;
    }

    /// <summary>
    /// The get_sql1 measures grouped by branch, customer and item instead of item and branch, over
    /// tr_type 1 rows joined to their bill. f2 is the name from customers with the bill's id and
    /// company, or the bill's param2 when none matches; f9 and f10 are item name and id. HAVING
    /// drops groups whose net f3 is 0.
    /// </summary>
    string get_sql3(string f_date, string t_date)
    {

        string sql_stat = "select c.cus_id as _id, b.name as f1," +
            "COALESCE((select name from customers where id=c.cus_id and comp_id=c.comp_id),c.param2) f2, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 " +
        " else 0 end) as f3, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) f4, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) f6, " +
        "sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) " +
        " -sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) " +
        " f5, " +
        "sum( " +
        " case " +
        " when (  " +
        " (a.tr_type=2 and a.is_back=0) " +
        " or (a.tr_type=1 and a.is_back=1) " +
        " or (a.tr_type=3 and a.i_q<>0) " +
        " or a.tr_type=0 " +
        ") " +
        " then a.i_q else 0 end) " +
        "- " +
        "sum( " +
        " case " +
        " when (  " +
        "  (a.tr_type=1 and a.is_back=0) " +
        "  or (a.tr_type=2 and a.is_back=1) " +
        " or (a.tr_type=3 and a.o_q<>0) " +
        ") " +
        " then a.o_q else 0 end) " +
        " f7,0 f8,e.name f9,e.id f10 " +
        " from items_cost_calc a,branches b,bills c,items e where  " +
        " a.br_id=b.id and a.bill_id=c.id  and a.tr_type=1  and a.item_id=e.id and c.comp_id=? " + date_query("a.date_", f_date, t_date) +
        " group by b.id,b.name,c.cus_id,e.id,e.name,a.br_id,c.comp_id,c.param2  " +
        " having " +
        " sum( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_q*-1 " +
        " else 0 end)   " +
        " <>0 " +
        " order by c.cus_id,a.br_id " +
        " ";
        return sql_stat;
    }
    /// <summary>
    /// Per-row form of the get_sql3 measures, filtered by branch name, item name, a.name and
    /// company, with the date condition placed ahead of those filters. There is no tr_type filter,
    /// so rows of other types appear with 0 in every CASE-based field; tr_type is returned as a
    /// plain column for the callback.
    /// </summary>
    string get_sql3_(string f_date, string t_date)
    {

        string sql_stat = "select a.bill_id as _id,a.bill_no2, a.date_ as f1, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q " +
        " else 0 end) as f2, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then a.i_u " +
        " else 0 end) as f3, " +
        " (case when a.is_back=0 then a.n_u " +
        "  when a.is_back=1 then a.r_u else 0 end) f4, " +
        " ( " +
        " case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.o_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.i_u " +
        " else 0 end) " +
        " -(case " +
        " when (a.tr_type=1 and a.is_back=0)  then a.o_q*a.n_u " +
        "  when (a.tr_type=1 and a.is_back=1)  then -1*a.i_q*a.r_u " +
        " else 0 end) " +
        " f5, " +
        " a.n_q f6,a.bill_no2 f7,a.tr_type  from " +
        " items_cost_calc a,branches b,items c where  " +
        " a.item_id=c.id and a.br_id=b.id " + date_query("a.date_", f_date, t_date) +
        " and b.name=? and c.name=? and a.name=? and c.comp_id=? " +
        " order by a.item_id,a.br_id,a.bill_id  ";
        return sql_stat;
    }
    /// <summary>
    /// Per-account balances over cus_tr_curr_view. Each row's signed value v is -out_ when t_cus_id
    /// equals b_id, otherwise in * out_; the inner f2 is abs(sum of negative v) minus abs(sum of
    /// non-negative v), which equals -sum(v). Rows with b_id '-14' or an f_id whose text starts
    /// with 3, 4, 11, 23 or 21 are excluded, and a union row adds -get_items_cost_total(?,?). The
    /// outer query splits the summed f2 by sign: -250 gives f2 250 and f3 0, 100 gives f2 0 and f3
    /// 100; groups summing to 0 are dropped.
    /// </summary>
    string get_sql4(string f_date, string t_date)
    {

        string sql_stat = "select \n" +
            "a._id,a.cus_id,a.f1,(case when sum(a.f2)<=0 then abs(sum(a.f2)) else 0 end)  f2,(case when sum(a.f2)>0 then abs(sum(a.f2)) else 0 end)  f3\n" +
            "        from\n" +
            "        (\n" +
            "        \t\t\t\t  \n" +
            "        \t\t\t\t  select \n" +
            "        \t\t\t\t    a.f_id||'' as _id," +
            " 0 cus_id, a.f_name f1," +
            "                                            \n" +
            "(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  " +
            " \n" +
            "                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  " +
            " \n" +
            "                          (a.in*a.out_) end)  end )),0) \n" +
            "    \t\t\t\t\t  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  " +
            " \n" +
            "                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  " +
            " \n" +
            "                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  \t\t\t\t\t    \n" +
            "                          0 f3,0 f4  \n" +
            "    \t\t\t\t\t ,2 f5,a.date_ ,0 f6,'' f7\t\t\t\t    \n" +
            "                         FROM cus_tr_curr_view a   \n" +
            "                          where \n" +
            " a.a_id is not null and a.comp_id=?   " +
            " and (a.b_id!= '-14' and a.f_id::text not like '3%'  and a.f_id::text not like '4%' and a.f_id::text not like '11%' and a.f_id::text not like '23%' and a.f_id::text not like '21%') " +
            date_query("a.date_", f_date, t_date) +
        "                          group by \n" +
        " a.f_name,a.f_id ,a.date_\n" +
        " union all select '11999',-1000000,'البضاعة',-1*get_items_cost_total(?,?) ,0,0,1,date(now()),0,''         " +
        "        \t\t\t\t  order by 1 ,2) a \t\t\t\t\t group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7\n" +
        " having (sum(a.f2) +sum(a.f3))!=0     \t\t\t\t  order by a._id ,a.f6,a.cus_id ,a.f7 \n";
        return sql_stat;
    }
    /// <summary>
    /// Two unioned halves over cus_tr_curr_view, both skipping d_id 0: per account f_id (cus_id
    /// -100, f5 1, parent account name appended when one exists) and per account and counterparty
    /// b_id (f5 2). In each, f2 is -sum(v) over out_ and f3 is -sum(v) over out, with get_sql4's
    /// sign rule, and f4 is f3 times the currency price valid at t_date (today for "%") minus f2.
    /// Example: f3 10, price 3, f2 25 give f4 5. The outer query sums each group and keeps those
    /// whose f4 total is not 0.
    /// </summary>
    string get_sql5(string f_date, string t_date)
    {

        string sql_stat = " select a._id,a.cus_id,a.f1,sum(a.f2) f2,sum(a.f3) f3,sum(a.f4) f4,a.f5,a.f6,a.f7\n" +
            "  from\n" +
            "  (\n" +
            "  select \n" +
            "    a.f_id||'' as _id," +
            " -100 cus_id, a.f_name||COALESCE('-'||(select aa.name from account_tree " +
            " aa,account_tree bb where aa.id=bb.parent_id and bb.id=a.f_id ) ,'') f1, \n" +
            "  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)  end )),0) \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end) else 0 end )),0) " +
            "AS f2,  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)  end )),0) " +
            " \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end) else 0 end )),0) \n" +
            " f3,\n" +
            "   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)  end )),0) " +
            "- \n" +
            "    COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end) else 0 end )),0) " +
            " \n" +
            "    ) *(select price from currency_price where curr_id=a.curr_id " + (t_date == "%" ? " and date(now())" : " and ?") + " between f_date and COALESCE(t_date," + (t_date == "%" ? "  date(now())" : "?") + " ))\n" +
            "   -( " +
            " COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)  end )),0) \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end) else 0 end )),0))" +
            " as f4 \n" +
            "   ,1 f5,a.date_,a.d_id f6,a.d_name f7 " +
            " \n" +
            "  FROM cus_tr_curr_view a \n" +
            " " +
            "  where \n" +
            " a.a_id is not null and a.comp_id=? " +
            " and a.d_id!=0 " +
            date_query("a.date_", f_date, t_date) +
            "    group by \n" +
            " a.f_name,a.f_id ,a.date_,a.d_id,a.d_name,a.curr_id \n" +
            "    union all\n" +
            "    \n" +
            "    select \n" +
            " a.f_id||'' as _id,\n" +
            " a.b_id cus_id, a.b_name f1,  \n" +
            "  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)  end )),0) \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end) else 0 end )),0)\n" +
            "    AS f2,    \n" +
            "  COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)  end )),0) " +
            " \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end) else 0 end )),0) \n" +
            "    AS f3,\n" +
            "   \n" +
            "   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)  end )),0) " +
            "- \n" +
            "    COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out else   " +
            " \n" +
            "  (a.in*a.out) end) else 0 end )),0) " +
            " \n" +
            "    ) *(select price from currency_price where curr_id=a.curr_id " + (t_date == "%" ? " and date(now())" : " and ?") + " between f_date and COALESCE(t_date," + (t_date == "%" ? "  date(now())" : "?") + " ))\n" +
            "   -( " +
            " COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)  end )),0) \n" +
            "    -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else  \n" +
            "  (a.in*a.out_) end) else 0 end )),0))" +
            " as f4  " +
            "   ,2 f5,a.date_ ,a.d_id f6,a.d_name f7   " +
            "\n" +
            " FROM cus_tr_curr_view a \n" +
            "  where \n" +
            " a.a_id is not null and a.comp_id=? " +
            " and a.d_id!=0 " +
            date_query("a.date_", f_date, t_date) +
            "    group by \n" +
            " a.f_name,a.f_id,a.b_id ,a.date_,a.d_id,a.d_name,a.curr_id,a.b_name \n" +
            "    order by 1,2) a  group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7\n" +
            "     having \n" +
            "     (" +
            "     sum(a.f4) )!=0     \t\t\t\t\n" +
            " order by a._id,a.f6,a.cus_id,a.f7 ";
        return sql_stat;
    }
    /// <summary>
    /// Bill lines of one company and tr_type summed per customer, item, bill type and branch: f4 is
    /// total qty and f5 is qty * (sls_u_price + cost_price) with a missing price as 0, so qty 3,
    /// sls_u_price 10 and a null cost_price give 30. The customer name falls back to the bill's
    /// param2; cus_id doubles as _id and is read, with item_id and tr_type, by the report 6
    /// callback.
    /// </summary>
    string get_sql6(string f_date, string t_date)
    {
        string sql_stat = "select  a.cus_id _id,d.id item_id,a.cus_id cus_id,a.tr_type tr_type," +
            "COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f1,d.name f2,f.name f3,sum(b.qty) f4," +
            "sum(b.qty * (COALESCE(b.sls_u_price, 0) + COALESCE(b.cost_price, 0))) f5,c.name f6" +
            "                   from bills a, bill_transactions b,branches c,items d,bill_type f\n" +
            "                     where a.id = b.bill_id \n" +
            "and a.comp_id=? and a.br_id=c.id " +
            "and b.item_id = d.id and a.bill_type=f.id " +
            "and a.tr_type = ? " + date_query("a.date_", f_date, t_date) +
            " group by a.cus_id,d.id,d.name,f.id,f.name,a.tr_type,a.comp_id,a.param2,c.name";
        return sql_stat;
    }


    /// <summary>
    /// The get_sql6 qty and amount sums per bill for one tr_type, item and customer; f1 is the bill
    /// number and _id the bill id that the callback stores as bill_tr_id. The date condition sits
    /// right after comp_id=?, so the date parameters come before tr_type, item_id and cus_id.
    /// </summary>
    string get_sql7(string f_date, string t_date)
    {
        string sql_stat = "select  a.id _id,a.tr_type,d.id item_id," +
            "a.bill_no2 f1,a.date_ f2,f.name f3,d.name f4,sum(b.qty) f5," +
            "sum(b.qty * (COALESCE(b.sls_u_price, 0) + COALESCE(b.cost_price, 0))) f6" +
            "                   from bills a, bill_transactions b,items d,bill_type f\n" +
            "                     where a.id = b.bill_id \n" +
            "and a.comp_id=? " + date_query("a.date_", f_date, t_date) +
            "and b.item_id = d.id and a.bill_type=f.id "+
                               "and a.tr_type = ? and b.item_id=? and a.cus_id=?\n" +
                               "group by a.cus_id,d.id,d.name,f.id,f.name,a.id,a.date_,a.bill_no2,a.tr_type";
        return sql_stat;
    }
    /// <summary>
    /// Every column of each bill plus bill type, customer (param2 fallback), branch and currency
    /// names, for one company and tr_type, kept only where check_user(r_user_id, ?) holds for the
    /// session user, newest date then highest id first.
    /// </summary>
    string get_sql9(string f_date, string t_date)
    {
        string sql_stat = "select a.id as _id, b.name bill_type_name,\r\n        " +
           "COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)  cus_name\r\n        " +
            ",d.name br_name,e.name curr_name, " +
            "a.*\r\n" +
            "from bills a,bill_type b,branches d,currency e\r\n" +
            "where a.bill_type=b.id " +
            "\r\nand a.br_id=d.id and a.curr_id=e.id\r\n         " +
            " and  a.comp_id=? \r\n" +
            "\t\t\t and check_user(a.r_user_id,?)" +
            " and a.tr_type=? " + date_query("a.date_", f_date, t_date) +
            "\r\norder by a.date_ desc,a.id desc";
        return sql_stat;
    }
    /// <summary>
    /// Lines of transactions_v where the company's customer is either cus_id or t_cus_id. When
    /// t_cus_id is that customer, or in is -1, amount is -out and the value lands in db_amount;
    /// otherwise amount is out and lands in cr_amount. doc_type builds a label by bill_id kind
    /// (positive, -1 or -2, -3, or 0), p_id picks a reference text, and b_tr_type is the linked
    /// bill's tr_type for bill_id &gt; 0, else 0. Rows must pass check_user; newest first.
    /// </summary>
    string get_sql10(string f_date, string t_date)
    {
        string sql_stat = " SELECT a.ID as _id, \r\n              \n" +
                "                a.date_ as date_,\r\n" +
            "(case when (case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end)=0 then -1*out else a.out end) as amount ,d.name curr_name\r\n" +
                "                ,(case when (a.t_cus_id=b.id) then 'من '||(select name from customers where id=a.cus_id and comp_id=b.comp_id)||'//'||a.remarks \r\n" +
            "                 when (a.cus_id=b.id and a.t_cus_id is not null) then 'لـ '\r\n" +
            "\t\t\t\t  ||(select name from customers where id=a.t_cus_id and comp_id=b.comp_id)||'//'||a.remarks \r\n" +
            "                  else (a.remarks) end) " +
            " as remarks  \r\n" +
            "                ,(case when (a.t_cus_id=b.id) then 0 else  (a.in+1) end) " +
            " as _in\r\n" +
            "                ,0 as Bal, \r\n" +
                            "                a.date_ d,\r\n" +
                            "                a.date_  d2,\r\n" +
                            "                b.name cus_name,a.param1 param1,\r\n" +
                            "                a.bill_id bill_id \r\n" +
                            "                ,a.remarks as org_remarks,\r\n" +
                            "                (case when a.bill_id>0 then a.p_ref_no::text  when a.p_id=0 then '0'||a.id::text when a.p_ref_no::text='' or a.p_ref_no is null then a.p_id::text else a.p_ref_no::text end) p_id \r\n" +
             " ,(case when (a.t_cus_id=b.id) then \r\n" +
            "\t\t\t\t   (select name from customers where id=a.cus_id and comp_id=b.comp_id) \r\n" +
            "                 when (a.cus_id=b.id and a.t_cus_id is not null) then (select name from customers \r\n" +
            "                 where id=a.t_cus_id and comp_id=b.comp_id) else '-' end) other_account,\r\n" +
            "                 (case when a.bill_id>0 then (select (case when aa.is_back=1 " +
            " then 'مرتجع ' else '' end)||\r\n" +
            " cc.name||' '||bb.name " +
            "from bills aa,bill_type bb,\r\n" +
            " tran_type cc where aa.id=a.bill_id  \r\n" +
            "                 and aa.bill_type=bb.id and aa.tr_type=cc.id) \r\n" +
            "\t\t\t\t ||(case when length(a.remarks)>0 then '#'||a.remarks \r\n" +
           "\telse (select '#'||bill_no2 from bills where id=a.bill_id) end) \r\n" +
            "                 when  a.bill_id in (-1,-2) then (select cc.name from tran_type cc where cc.id=a.bill_id) \r\n" +
            "\t\t\t\t  ||(case when length(a.remarks)>0 then '#'||a.remarks else '#' " +
            "\t\t\t\t  ||COALESCE( a.p_ref_no,a.id) end) " +
            "\r\n                 when  a.bill_id =-3 then (select dd.name||' '||cc.name from tran_type cc,\r\n                 tran_type dd  where cc.id=a.tr_type and dd.id=a.bill_id) \r\n" +
            "\t\t\t\t  ||(case" +
            " when length(a.remarks)>0 then '#'" +
            "||a.remarks else '#'||a.p_ref_no end)" +
            "\r\n                 when a.bill_id=0 then 'قيد يومي'  else '' end)  doc_type,b.acc_p_id as p_acc_id ,\r\n" +
            "\t\t\t\t (case when a.bill_id>0 then (select tr_type from bills where id=a.bill_id) else 0 end) b_tr_type\r\n" +
            "\t\t\t\t ,a.tr_type,a.p_ref_no,a.p_id p_id2," +
            "\t\t\t\t (case when (case when (a.t_cus_id=b.id) " +
            "then 0 else  (a.in+1) end)=0 then 0  else a.out end) cr_amount," +
            "\t\t\t\t (case when (case when (a.t_cus_id=b.id) " +
            "then 0 else  (a.in+1) end)=0 then a.out  else 0 end) db_amount," +
            "\t\t\t\t b.id b_id,(select name from customers where id=a.fund_id and " +
            " comp_id=b.comp_id) fund_name,a.cus_id\r\n" +
                "                 FROM transactions_v AS a, customers AS b ,currency d\r\n" +
                "              \r\n" +
                "                WHERE (a.cus_id = b.id or a.t_cus_id=b.id) and a.curr_id=d.id" +
                " \r\n" +
            "\t\t\t\tand  b.comp_id=? and a.comp_id=b.comp_id\r\n" +
            "\t\t\t and check_user(a.r_user_id,?)\r\n" +
            "\t\t\t " +
            date_query("a.date_", f_date, t_date) +
            "\r\nORDER BY " +
            "(d2) desc ,1 desc";
        return sql_stat;
    }
    /// <summary>
    /// One row per p_id for bill_id -2 lines with in = 1, in the company and passing check_user for
    /// the session user. p_amount sums out * curr_price / p_curr_price with a zero price taken as
    /// 1, so out 100, curr_price 0 and p_curr_price 4 give 25. Ordered by the largest line id in
    /// each group, newest first.
    /// </summary>
    string get_sql11(string f_date, string t_date)
    {
        string sql_stat = " SELECT distinct a.p_id ,a.p_date p_date  ,\r\n" +
            "            (case when a.in=1 then sum((a.in*out \r\n" +
            "            *(case when curr_price=0 then 1 else curr_price end ) \r\n" +
            "            /(case when p_curr_price=0 then 1 else p_curr_price end ) \r\n" +
            "            )) \r\n" +
            "             else 0 end ) \r\n" +
            "             p_amount \r\n" +
            "            , a.p_remarks p_remarks ," +
            " (select h.name from currency h where h.id=a.p_curr_id)\r\ncurr_name, \r\n" +
            "(select h.name from customers h where h.id=a.cash_id and h.comp_id=a.comp_id ) cash_name, \r\n" +
            "(select h.name from tran_type h where h.id=a.bill_id) doc_type, \r\n" +
            "            a.p_ref_no p_ref_no ,max(a.id) max_id,a.tr_type\r\n" +
            "             from transactions_v a   \r\n" +
            " where  a.bill_id=-2 and a.in=1" +
            "\t\t\t\tand  a.comp_id=? \r\n" +
            "\t\t\t and check_user(a.r_user_id,?) " +
            date_query("a.date_", f_date, t_date) +
            "\r\n group by\r\n" +
            "a.p_id,a.comp_id,a.p_date,a.p_remarks,a.p_curr_id,a.p_ref_no,a.in ,\r\na.cash_id,a.tr_type ,a.bill_id\r\n            order by max_id desc," +
            "a.p_date\r\ndesc," +
            "a.p_id desc" +
            "\r\n";
        return sql_stat;
    }
    /// <summary>
    /// Movement rows of one item, branch and expiry text, in date and bill order. f4 is the i_q of
    /// one set of cases and f5 the o_q of another, with tr_type 4 counted in f4 when adj_id is 2 or
    /// 4 and in f5 otherwise; f6 = f4 - f5, all rounded to 3 places. Example: a row with i_q 8 and
    /// a row with o_q 3 give f6 values 8 and -3, so the grid's f6 total is 5. The expiry compares
    /// COALESCE(e_date::text,'') with the trimmed parameter; bill_id and tr_type feed get_tr_url.
    /// </summary>
    string get_sql13(string f_date, string t_date)
    {
        string sql_stat = "select a.bill_id as _id,(case when a.is_back=1 then 'مرتجع'||' ' else '' end ) \r\n                 ||b.name f1,a.date_ f2, a.name||'#'||a.bill_no2  f3,  \r\n" +
                           "                 round(( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1)  \r\n" +
                           "                 or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4)))\r\n" +
                           "\t\t\t\t\t\tthen a.i_q else 0 end)::numeric,3) as f4 ,\r\n" +
                           "round(( case when ( (a.tr_type=2 and a.is_back=0)    \r\n" +
                           "                 or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0) then a.i_u \r\n" +
                           "                  when (a.tr_type=1 and a.is_back=1) then a.r_u --fix return sales issue report\r\n" +
                           "                  when  (a.tr_type=4 and a.adj_id in(2,4)) \r\n" +
                           "\t\t\t\t\t\tthen a.i_u else 0 end)::numeric,3) as f4_ \t\t\t\t\t\t\r\n" +
                           "                 ,round(( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1)  \r\n" +
                           "                 or (a.tr_type=3 and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) \r\n" +
                           "\t\t\t\t\t\t then a.o_q else 0 end)::numeric,3) as f5  \r\n" +
                           "\t\t\t\t ,round(( case when ( (a.tr_type=1 and a.is_back=0)  \r\n" +
                           "                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q<>0)) then a.o_u  \r\n" +
                           "                  when  (a.tr_type=4 and a.adj_id not in(2,4)) \r\n" +
                           "\t\t\t\t\t\t then a.o_u else 0 end)::numeric,3) f5_  \r\n" +
                           "                 ,round(( case when ( (a.tr_type=1 and a.is_back=0)  \r\n" +
                           "                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q<>0)) then a.o_u  \r\n" +
                           "                  when  (a.tr_type=4 and a.adj_id not in(2,4)) \r\n" +
                           "\t\t\t\t\t\t then a.o_u else 0 end)::numeric,3) f5_  \r\n" +
                           "                 ,round(( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1)  \r\n" +
                           "                 or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4)))\r\n" +
                           "\t\t\t\t\t\tthen a.i_q else 0 end)::numeric,3)-round(( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1)  \r\n" +
                           "                 or (a.tr_type=3 and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) \r\n" +
                           "\t\t\t\t\t\t then a.o_q else 0 end)::numeric,3) f6,a.bill_no2 f7,  \r\n" +
                           "                 round(( case when ( (a.tr_type=2 and a.is_back=0)    \r\n" +
                           "                 or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0) then a.i_q*a.i_u \r\n" +
                           "                  when (a.tr_type=1 and a.is_back=1) then a.i_q*a.r_u --fix return sales issue report\r\n" +
                           "                  when  (a.tr_type=4 and a.adj_id in(2,4)) \r\n" +
                           "\t\t\t\t\t\tthen a.i_q*a.i_u else 0 end)::numeric,3) f8  \r\n" +
                           "                 ,round(( case when ( (a.tr_type=1 and a.is_back=0)  \r\n" +
                           "                  or (a.tr_type=2 and a.is_back=1) or (a.tr_type=3 and a.o_q<>0)) then a.o_q*a.o_u  \r\n" +
                           "                  when  (a.tr_type=4 and a.adj_id not in(2,4)) \r\n" +
                           "\t\t\t\t\t\t then a.o_q*a.o_u else 0 end)::numeric,3) f9  \r\n" +
                           "                 ,round(a.n_u::numeric,3) f10,round(a.n_t::numeric,3) f11," +
                           "a.name f12,a.tr_type f13,b.name item_name,\r\n" +
                           "\t\t\t\t d.id br_id,d.name br_name  ,\r\n" +
                           "\t\t\t\t (select name from units where id=c.unit_id) base_unit,a.bill_id,a.tr_type\r\n" +
                           ",COALESCE(a.e_date::text,'') f11             \r\n" +
                           "from items_cost_calc a,tran_type b,items c,branches d  \r\n" +
                           "                  where a.tr_type=b.id and a.item_id=c.id and a.br_id=d.id \r\n" +
                           "\t\t\t\t  and a.item_id=? and d.id=? and c.comp_id=? \r\n" +
            "and COALESCE(a.e_date::text,'')=trim(?) " + date_query("a.date_", f_date, t_date) +
                           " order by a.item_id,a.date_,a.bill_id ";
        return sql_stat;
    }
    /// <summary>
    /// Runs the same recalculation as the background job, but on the calling thread and without
    /// touching the shared job state.
    /// </summary>
    void refresh_items_calc()
    {
            var obj = define_db();
            obj.recreate_items_calc();
    }
    /// <summary>
    /// Calls reset_sessions_info before reading comp_id, user_id and br_id from session; a missing
    /// entry makes ToString throw, which ends the request in Page_Load before any grid work.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    /// <summary>
    /// Set by f_date__Load; stays null if that handler has not run or the sender was not an
    /// ASPxDateEdit, which create_grid checks before reading Text.
    /// </summary>
    private DevExpress.Web.ASPxDateEdit f_date_;

    /// <summary>
    /// Captures the editor at its Init (hooked in the markup), for create_grid to read in Page_Load.
    /// </summary>
    protected void f_date__Load(object sender, EventArgs e)
    {
        f_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }

    private DevExpress.Web.ASPxDateEdit t_date_;

    /// <summary>
    /// Same capture as f_date__Load, for the to-date editor that create_grid reads.
    /// </summary>
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }

    /// <summary>
    /// Plain bound column with no editor settings or display format.
    /// </summary>
    protected GridViewDataColumn CreateColumn(string fieldName, string caption)
    {
        GridViewDataColumn column = new GridViewDataColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        return column;
    }
    /// <summary>
    /// Date column displayed as day/month/year.
    /// </summary>
    protected GridViewDataDateColumn CreateColumn_date(string fieldName, string caption)
    {
        GridViewDataDateColumn column = new GridViewDataDateColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        column.PropertiesDateEdit.DisplayFormatString = "dd/MM/yyyy";
        return column;
    }
    /// <summary>
    /// Check-box column, used for report 9's is_back.
    /// </summary>
    protected GridViewDataCheckColumn CreateColumn_check(string fieldName, string caption)
    {
        var column = new GridViewDataCheckColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        return column;
    }

    /// <summary>
    /// Spin-edit column; the numbers of listed fields are reformatted through format_number in
    /// ASPxGridView1_CustomColumnDisplayText.
    /// </summary>
    protected GridViewDataSpinEditColumn CreateColumn_spin(string fieldName, string caption)
    {
        var column = new GridViewDataSpinEditColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        return column;
    }
    /// <summary>
    /// Toolbar commands by item name. Export file names come from the name query value, or "report"
    /// when it is absent. Refresh calls create_grid again, which binds once more with the current
    /// editor dates after Page_Load's build.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                // PDF export goes through DB.fun.export_pdf, given this control and the Exporter.
                DB.fun dal = new DB.fun();
                dal.export_pdf(this, Exporter, (Request.QueryString["name"] == null ? "report" : Request.QueryString["name"]));
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse((Request.QueryString["name"] == null ? "report" : Request.QueryString["name"]));
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse((Request.QueryString["name"] == null ? "report" : Request.QueryString["name"]));
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            case "Edit":

                break;
            case "Refresh":
                create_grid();
                break;
        }
    }

    /// <summary>
    /// Drill-down for parameter "1", read from the focused row, so a row must be focused when the
    /// client sends it. Moves to another report store row values in session and reload this page
    /// with RedirectOnCallback, where the new id's create_grid branch reads them. Jumps to an edit
    /// page set cp_redirect and cp_redirect_url in the grid's JSProperties for the client. Other
    /// parameters, and reports 4 and 5, do nothing.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            if (Request.QueryString["id"] == "1")
            {
                // In get_sql1 f1 is the branch name and f2 the item name, the two names get_sql2
                // filters on.
                Session["br_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f2").ToString();
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=2");
            }
            else if (Request.QueryString["id"] == "2")
            {
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                // Report 2 lists only tr_type 1 rows, so the type is fixed.
                Session["tr_type"] = "1";
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=1";

            }
            else if (Request.QueryString["id"] == "3")
            {
                Session["br_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["item_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f9").ToString();
                Session["cus_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f2").ToString();
                // Customer and report name travel in the query string, URL-encoded; report 8
                // builds its caption from them.
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=8&cus=" + Server.UrlEncode(Session["cus_name_inp"].ToString()) + "&name=" + Server.UrlEncode(Request.QueryString["name"]));
            }
            else if (Request.QueryString["id"] == "6")
            {
                // The three ids that get_sql7 filters on.
                Session["item_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "item_id").ToString();
                Session["cus_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "cus_id").ToString();
                Session["tr_type_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=7");
            }
            else if (Request.QueryString["id"] == "7" || Request.QueryString["id"] == "8" || Request.QueryString["id"] == "9")
            {
                // _id is the bill id in reports 7, 8 and 9, and the row's tr_type becomes the t
                // value of add_bill.aspx.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=" + Session["tr_type"].ToString();

            }
            else if (Request.QueryString["id"] == "10")
            {
                // The bill_id sign selects the target: positive opens the bill with its b_tr_type,
                // -2 a daily entry by p_id2, -1 an opening entry, -3 a document by p_id2 and
                // tr_type; other values set no redirect. int.Parse throws on a non-numeric
                // bill_id.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString();
                if (int.Parse(Session["bill_tr_id"].ToString()) > 0)
                {
                    Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "b_tr_type").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_bill.aspx?t=" + Session["tr_type"].ToString();
                }
                else if (
                    int.Parse(Session["bill_tr_id"].ToString()) == -2)
                {
                    Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id2").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_daily.aspx";
                }
                else if (
                    int.Parse(Session["bill_tr_id"].ToString()) == -1)
                {

                    // Compares the row's customer name with its fund name to choose the stored
                    // columns: on a match the row keeps cus_id and other_account with db_amount
                    // before cr_amount, otherwise b_id and cus_name with the amounts in the other
                    // order. Session["tr_row"] holds the values in the order of the column array.
                    if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "cus_name").ToString().Equals(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "fund_name").ToString()))
                    {
                        Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                        string[] o_col = new string[] { "_id", "cus_id", "other_account", "date_", "db_amount", "cr_amount", "org_remarks", "curr_name", "fund_name" };
                        Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, o_col) as object[];
                        ASPxGridView1.JSProperties["cp_redirect"] = true;
                        ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";
                    }
                    else
                    {

                        Session["opening_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                        string[] col = new string[] { "_id", "b_id", "cus_name", "date_", "cr_amount", "db_amount", "org_remarks", "curr_name", "fund_name" };
                        Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, col) as object[];
                        ASPxGridView1.JSProperties["cp_redirect"] = true;
                        ASPxGridView1.JSProperties["cp_redirect_url"] = "add_open_tr.aspx";
                    }
                }
                else if (
                    int.Parse(Session["bill_tr_id"].ToString()) == -3)
                {
                    Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id2").ToString();
                    Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString();
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "add_doc.aspx?t=" + Session["tr_type"].ToString();
                }
            }
            else if (Request.QueryString["id"] == "11")
            {
                // p_id is report 11's key, passed on as daily_tr_id.
                Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "add_daily.aspx";
            }
            else if (Request.QueryString["id"] == "12")
            {
                // Stores the branch and item names for report 13's caption, the branch and item
                // ids for its parameters, and the f11 text for its expiry filter.
                Session["br_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "_id").ToString();
                Session["item_name_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();
                Session["br_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "br_id").ToString();
                Session["item_id_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["item_end_date_inp"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f11").ToString();

                ASPxWebControl.RedirectOnCallback("report_other_template.aspx?id=13");
            }
            else if (Request.QueryString["id"] == "13")
            {
                // The URL comes from get_tr_url, which also stores the session id that the target
                // page's key expects.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                string tr_url = get_tr_url();

                ASPxGridView1.JSProperties["cp_redirect_url"] = tr_url;

            }
        }
    }



    /// <summary>
    /// Maps the focused row's bill_id and tr_type to an edit page and stores the id under that
    /// page's session key: tr_type 1 or 2 gives add_bill, 3 add_move, the inv_adj tran_type
    /// add_adj. Example: bill_id 57 with tr_type 3 sets move_tr_id to 57 and returns
    /// add_move.aspx?t=3. A bill_id of 0 or less, or another tr_type, returns an empty string and
    /// stores nothing. Here Session["tr_type"] holds an int, not a string.
    /// </summary>
    string get_tr_url()
    {
        string tr_url = "";
        int _id = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString());
        int tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "tr_type").ToString());
        if (_id > 0)
        {
            if (tr_type == 1 || tr_type == 2)
            {
                Session["tr_type"] = tr_type;
                Session["bill_tr_id"] = _id;
                tr_url = "add_bill.aspx?t=" + Session["tr_type"];

            }
            else if (_id > 0 && tr_type == 3)
            {
                Session["tr_type"] = tr_type;
                Session["move_tr_id"] = _id;
                tr_url = "add_move.aspx?t=" + Session["tr_type"];
            }
            else if (_id > 0 && tr_type == (int)mohaseb.tran_type.inv_adj)
            {
                Session["tr_type"] = tr_type;
                Session["adj_tr_id"] = _id;
                tr_url = "add_adj.aspx?t=" + Session["tr_type"];
            }

        }
        return tr_url;
    }

    /// <summary>
    /// Computes the custom totals set up for reports 4 and 5. The grid calls it with Start, then
    /// Calculate once per data row, then Finalize, and the running sums live in instance fields
    /// reset at Start. Report 4 returns sum(f3) - sum(f2): rows f2 250/f3 0 and f2 0/f3 100 give
    /// -150. Report 5 adds f4 only from rows with f5 1: f4 40 on an f5 1 row plus 15 and 25 on f5 2
    /// rows gives 40.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        if (Request.QueryString["id"] == "4")
        {

            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit = 0;
            }
            else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                // double.Parse uses the current culture and throws on text that is not a number.
                totalSumCredit += double.Parse(e.GetValue("f2").ToString());
                totalSumDebit += double.Parse(e.GetValue("f3").ToString());

            }
            else if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                // Finalize writes the result that SummaryDisplayText later formats with its label.
                e.TotalValue = totalSumDebit - totalSumCredit;
            }
        }
        else if (Request.QueryString["id"] == "5")
        {
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit = 0;
            }
            else if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                // Compared as text, so the numeric 1 from get_sql5 matches "1".
                if (e.GetValue("f5").ToString() == "1")
                    totalSumCredit += double.Parse(e.GetValue("f4").ToString());

            }
            else if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                e.TotalValue = totalSumCredit;
        }
    }

    /// <summary>
    /// Running sums shared by the summary events; meaningful only between one summary's Start and
    /// its Finalize.
    /// </summary>
    private double totalSumCredit = 0;
    private double totalSumDebit = 0;

    /// <summary>
    /// Replaces the text of every total summary: reports 4 and 5 get a label before the formatted
    /// value and the others just the format_number text, so the "{0}" DisplayFormat set in
    /// create_grid is never what the user sees.
    /// </summary>
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsTotalSummary)
        {
            if (Request.QueryString["id"] == "4")
                e.Text = "الصافي  : " + format_number(e.Value);
            else if (Request.QueryString["id"] == "5")
                e.Text = "فارق العملة  : " + format_number(e.Value);
            else
                e.Text = format_number(e.Value);
        }
    }

    /// <summary>
    /// Formats only the listed numeric fields of each report through format_number; other fields,
    /// every field of report 12 and any id not listed keep the grid's default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (Request.QueryString["id"] == "1")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5"
                || e.Column.FieldName == "f6" || e.Column.FieldName == "f7")
                e.DisplayText = format_number(e.Value);
        }
        else if (Request.QueryString["id"] == "2")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5"
                || e.Column.FieldName == "f2")
                e.DisplayText = format_number(e.Value);
        }
        else if (Request.QueryString["id"] == "3")
        {
            if (e.Column.FieldName == "f3" || e.Column.FieldName == "f4" || e.Column.FieldName == "f5"
                || e.Column.FieldName == "f6")
                e.DisplayText = format_number(e.Value);
        }
        else if (Request.QueryString["id"] == "4")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3")
                e.DisplayText = format_number(e.Value);
        }

        else if (Request.QueryString["id"] == "8")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3" || e.Column.FieldName == "f4"
                 || e.Column.FieldName == "f5")
                e.DisplayText = format_number(e.Value);
        }
        else if (Request.QueryString["id"] == "5")
        {
            if (e.Column.FieldName == "f2" || e.Column.FieldName == "f3" || e.Column.FieldName == "f4")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "6")
        {
            if (
                 e.Column.FieldName == "f4"
                || e.Column.FieldName == "f5")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "7")
        {
            if (
                 e.Column.FieldName == "f5"
                || e.Column.FieldName == "f6")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "9")
        {
            if (e.Column.FieldName == "amount" || e.Column.FieldName == "d_amount")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "10")
        {
            if (e.Column.FieldName == "amount")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "11")
        {
            if (e.Column.FieldName == "p_amount")
                e.DisplayText = format_number(e.Value);

        }
        else if (Request.QueryString["id"] == "13")
        {
            if (e.Column.FieldName == "f4" || e.Column.FieldName == "f5" || e.Column.FieldName == "f6")
                e.DisplayText = format_number(e.Value);

        }
    }
}
