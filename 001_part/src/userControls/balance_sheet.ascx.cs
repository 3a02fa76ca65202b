/*
 * Builds a balance sheet in a host grid whose first row holds two nested grids. Accounts whose id
 * starts with "1" fill the first grid and those starting with "2" fill the second. Each nested
 * grid is bound from one SQL query, and its level-one rows are summed into the matching host
 * footer. Before the report is trusted, a cost recalculation runs in the background as a single
 * shared job. Client callbacks start it and poll its status, and the grids are repopulated once
 * the job is neither running nor failed. The date editors are captured from their own Load events
 * and feed an optional date range, where "%" means no bound.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Web;
using DB;
using mohaseb;

public partial class userControls_balance_sheet : ControlBase
{
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
	/// <summary>
	/// One key is used for every user and request, so all balance sheet pages in the application
	/// domain share a single job.
	/// </summary>
	const string JobKey = "items_calc_running_balance_sheet";
    string f_date_inp;
    ASPxDateEdit f_date_;
    ASPxDateEdit t_date_;
    protected void Page_Load(object sender, EventArgs e)
    {
        
        get_user_info();

        if (!IsPostBack)
        {
            get_user_info();
            ScriptManager.RegisterStartupScript(
    this, GetType(), "startCalc", "startCalc();", true);
        }
    populate_gvs();
	
    }

   /// <summary>
   /// Static, so the job state outlives each request and is seen by every instance of this control.
   /// </summary>
   static readonly ConcurrentDictionary<string, JobState> Jobs = new ConcurrentDictionary<string, JobState>();

   /// <summary>
   /// Marks the shared job as running and runs the recalculation on a pool thread; the flags are
   /// checked and set under the state lock.
   /// </summary>
   private void StartCalcInBackground()
{
    var state = Jobs.GetOrAdd(JobKey, _ => new JobState());
    lock (state)
    {
        // A second start while a job is running returns here, so at most one recalculation runs at
        // a time.
        if (state.Running) return;

        state.Running = true;
        state.Done = false;
        // Done and Error are reset before each run, so an earlier failure stops being reported
        // once a new run starts.
        state.Error = null;
    }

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
            // Only the message is kept, and it is reported on every later poll until the next
            // start.
            state.Error = ex.Message;
        }
        finally
        {
            // Cleared in finally so that a failed run does not block the next start.
            state.Running = false;
        }
    });
 }

/// <summary>
/// Polls the job and reports cpStatus to the client as running, error with cpMsg, or done. On done
/// the grids are repopulated in the same callback. A poll that has never been preceded by a start
/// also reports done, because Running is false and Error is empty.
/// </summary>
protected void cpCalc_Callback(object sender, CallbackEventArgsBase e)
{
    var cp = (ASPxCallbackPanel)sender;
    var state = Jobs.GetOrAdd(JobKey, _ => new JobState());

    // Only the "start" parameter launches the job; any other parameter just polls.
    if (e.Parameter == "start")
        StartCalcInBackground();

    if (state.Running)
    {
        cp.JSProperties["cpStatus"] = "running";
        return;
    }

    if (!string.IsNullOrEmpty(state.Error))
    {
        cp.JSProperties["cpStatus"] = "error";
        cp.JSProperties["cpMsg"] = state.Error;
        return;
    }

    populate_gvs();
    cp.JSProperties["cpStatus"] = "done";
}
    /// <summary>
    /// Runs the recalculation synchronously on the request thread and then rebinds the host grid.
    /// </summary>
    void refresh_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        ASPxGridView1.DataBind();
    }
    /// <summary>
    /// Appends a from label and a to label only for dates that are set and not "%". For example,
    /// name N, from "%" and to B gives N followed by the to label and B.
    /// </summary>
    string get_header(string name_, string _f_date_, string _t_date_)
    {
        string df_name = name_;

        if (_f_date_.Length > 0 && _f_date_ != "%")
        {
            df_name += " من تاريخ " + _f_date_;
        }


        if (_t_date_.Length > 0 && _t_date_ != "%")
        {
            df_name += " إلى تاريخ " + _t_date_;
        }

        return df_name;

    }
    /// <summary>
    /// Both date bounds default to "%", meaning unbounded. They take the editor text, with quotes
    /// doubled, only when both editors have been captured by their Load events.
    /// </summary>
    void populate_gvs()
    {
        DB.fun db = define_db();
       
        string f_date1 = "%";
        string t_date1 = "%";
        if (f_date_ != null && t_date_ != null)
        {

            ASPxGridView1.Columns["title"].Caption = get_header("تقرير المركز المالي  : ",
                f_date_.Text,
           t_date_.Text);


            f_date1 = ((f_date_ == null) ||
            (f_date_.Text.Length == 0) )
            ? "%" : f_date_.Text.Replace("'", "''");

            t_date1 = ((t_date_ == null) ||
               (t_date_.Text.Length == 0))
               ? "%" : t_date_.Text.Replace("'", "''");


        }

        // The nested grids live in the row-0 cell templates of columns f1 and f2. Each is bound
        // only when both its table and its grid are found, so a missing template leaves that side
        // empty.
        ASPxGridView gv_f = ASPxGridView1.FindRowCellTemplateControl(0,
         ASPxGridView1.Columns["f1"] as GridViewDataColumn,
         "ASPxGridView2") as ASPxGridView;

        DataTable dt_f = db.Get_Data(get_sql_select("1",f_date1,t_date1));

        if (dt_f != null && gv_f != null)
        {

            gv_f.DataSource = dt_f;
            gv_f.DataBind();
            // The footer index selects which host footer label receives the total: 1 for f1 and 2
            // for f2.
            calc_summary(gv_f,1);
        }


      

        ASPxGridView gv_f2 = ASPxGridView1.FindRowCellTemplateControl(0,
        ASPxGridView1.Columns["f2"] as GridViewDataColumn,
        "ASPxGridView3") as ASPxGridView;

        DataTable dt_f2 = db.Get_Data(get_sql_select("2", f_date1, t_date1));

        if (dt_f2 != null && gv_f2 != null)
        {

            gv_f2.DataSource = dt_f2;
                gv_f2.DataBind();
                calc_summary(gv_f2, 2);
        }


    }
    /// <summary>
    /// Reloads the company, user and branch ids from the session; these ids are spliced into the
    /// report SQL.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    /// <summary>
    /// The prefix "1" or "2" picks the account side; on side "1" every amount is negated.
    /// </summary>
    string get_sql_select(string acc_p_id,string f_date_inp,string t_date_inp)
    {
        string sql = "";
        // For each date, the query unions rows of two kinds. Group rows are keyed by the first two
        // characters of f_id and have cus_id -100 and f5 1; account rows have cus_id 0 and f5 2.
        // Each amount is signed as -out_ when t_cus_id equals b_id and as in*out_ otherwise. f2 is
        // then abs(sum of the negative amounts) minus abs(sum of the non-negative ones). Side "1"
        // adds a stock row '12999' from get_items_cost_total; with a start date, it subtracts that
        // total at get_prev_day of the start. Side "2" adds row '21999' from
        // get_accounts_total_report. The outer query sums across dates, returns f5 as f3, and
        // drops groups whose sums of f2 and f3 total zero.
        sql = @"select 
a._id id,a.cus_id,a.f1,sum(a.f2) f2,a.f5 f3
        from
        (
        select substr(a.f_id::text,1,2)||'' as _id,-100 cus_id, (select aa.name from account_tree aa where  aa.id::text=substr(a.f_id::text,1,2) )
		 f1,                     
"
+ (acc_p_id.Equals("1") ? "-1*" : "1*") +
@"                       (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0)) AS f2,0 f3,					
    					0 f4,1 f5,a.date_,0 f6,'' f7					  
                          FROM cus_tr_curr_view a    
                          where  a.comp_id=" + comp_id + @"   and a.m_account is null   and a.f_id::text like '" + acc_p_id + @"%'  
                          and a.comp_id=" + comp_id + date_query(@"a.date_", f_date_inp, t_date_inp) + @" and  (a.b_id not in (-14) ) 
                          group by a.f_id, substr(a.f_id::text,1,2) ,a.date_
        					  union all
        					  
        					  select a.f_id||'' as _id,0 cus_id, a.f_name f1,
                                            
" + (acc_p_id.Equals("1") ? "-1*" : "1*") +
@"(COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)  end )),0) 
    					  -COALESCE(abs(sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end)>= 0 then  (case when (a.t_cus_id=a.b_id) then -1*a.out_ else   
                          (a.in*a.out_) end) else 0 end )),0))  AS f2,  					    
                          0 f3,0 f4  
    					 ,2 f5,a.date_ ,0 f6,'' f7					    
                         FROM cus_tr_curr_view a   
                          where  a.m_account is null    and a.comp_id=" + comp_id + date_query(@"a.date_", f_date_inp, t_date_inp) + @" and a.f_id::text like '" + acc_p_id + @"%'  
						 and  (a.b_id not in (-14)) "
+ @" 
						 group by a.f_name,a.f_id ,a.date_
" + (acc_p_id.Equals("1") ? @" union all select '12999',-1000000,'مخزون البضاعة'," +
                          (f_date_inp.Equals("%") ?
                          " get_items_cost_total('" + t_date_inp + "'," + comp_id + @") "
                          : " get_items_cost_total('" + t_date_inp + "'," + comp_id + @")-
get_items_cost_total('" + DB.fun.get_prev_day(f_date_inp, -1) + "'," + comp_id + ") ") 
+ @" ,0,0,1,date('now'),0,'' " :
" union all select '21999',-1000000,'أرباح/خسائر (غير مرحلة)'," +
" get_accounts_total_report(" + comp_id + @",'" + f_date_inp + @"','" + t_date_inp + @"')"
+ @"  ,0,0,1,date('now'),0,'' ")
+ @"        					  order by 1 ,2) a 					 
 group by  a._id,a.cus_id,a.f1,a.f5,a.f6,a.f7
 having (sum(a.f2) +sum(a.f3))!=0     					  order by a._id ,a.f6,a.cus_id ,a.f7 
";
        return sql;
    }

 

    /// <summary>
    /// Turns the two bounds into a SQL range suffix. For example, from A and to "%" gives " and
    /// a.date_ &gt;= 'A' ", while both "%" gives a single space.
    /// </summary>
    string date_query(string col_name, string f_date, string t_date)
    {
        string sql = "";
        if (f_date != "%" && t_date != "%")
        {
            sql += " and " + col_name + " between '" + f_date + "' and '" + t_date + "'";
        }
        else if (f_date != "%" && t_date == "%")
        {
            sql += " and " + col_name + " >= '" + f_date + "'";
        }
        else if (f_date == "%" && t_date != "%")
        {
            sql += " and " + col_name + " <= '" + t_date + "'";
        }

        // The trailing space keeps the next concatenated SQL token separate, even when no range is
        // added.
        sql += " ";

        return sql;
    }
    
  
    /// <summary>
    /// Export items write the host grid through Exporter; New and Import redirect to other pages.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":

                Exporter.WritePdfToResponse("المركز المالي");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("المركز المالي");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("المركز المالي");
                break;

            case "Import":


                Response.Redirect("excel_import_account.aspx");

                break;

            case "New":

                Session["daily_tr_id"] = "";
                Response.Redirect("add_daily.aspx");

                break;

            // Stores the focused row's id and f1 in the session. It then redirects to customer
            // details only when the row's f5 is "2"; other rows stay on this page.
            case "Edit":


                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "f1" }).ToString();
                string row_customer_type_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "f5" }).ToString();


                switch (row_customer_type_id)
                {
                    case "2":

                        Response.Redirect("report_customer_details.aspx");
                        break;
                }


                break;

      
        }
    }
    /// <summary>
    /// Only the parameter "100" sets cp_refresh for the client; any other value leaves the grid
    /// unchanged.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0 && e.Parameters == "100")
        {
            ASPxGridView1.JSProperties["cp_refresh"] = true;
        }
    }
    /// <summary>
    /// Parameter "100" repopulates the grids first. Every call then goes on to the status poll, so
    /// "start" through this panel also launches the job.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0 && e.Parameter == "100")
        {
			populate_gvs(); 
        }
		cpCalc_Callback(sender, e);
    }
 
    /// <summary>
    /// Adds f2 only for rows whose f3 is "1", which in the query output are the level-one rows. For
    /// example, group rows of 500 and 200 plus an account row of 300 give a total of 700.
    /// </summary>
    protected void calc_summary(ASPxGridView gv_f,int footer_id)
    {
        double sum_f3 = 0;
        for (int i = 0; i < gv_f.VisibleRowCount; i++)
        {

            if (gv_f.GetRowValues(i, new string[] { "f3" }).ToString() == "1")
                sum_f3 += double.Parse(gv_f.GetRowValues(i, new string[] { "f2" }).ToString());
        }


        if (footer_id == 1)
        {
            (ASPxGridView1.FindFooterCellTemplateControl(ASPxGridView1.Columns["f1"], "ASPxLabel1")
            as DevExpress.Web.ASPxLabel).Text = format_number(sum_f3);
        }
        else
        {
            (ASPxGridView1.FindFooterCellTemplateControl(ASPxGridView1.Columns["f2"], "ASPxLabel2")
            as DevExpress.Web.ASPxLabel).Text = format_number(sum_f3);
        }
    }
    /// <summary>
    /// Both nested grids format only f2 with format_number; other columns keep their default text.
    /// </summary>
    protected void ASPxGridView2_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "f2")
            e.DisplayText = format_number(e.Value);
    }
    protected void ASPxGridView3_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "f2")
            e.DisplayText = format_number(e.Value);
    }

    /// <summary>
    /// Capturing the editor here is what lets populate_gvs apply the date range; until both editors
    /// have loaded, the report is unbounded.
    /// </summary>
    protected void f_date_Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;
    }
}
