/*
 * Shows a grid of cost-center movements, grouped by currency, for the cost center whose id and
 * name are kept in session. On first load the id and name come from the query string. The date
 * edits and combo box store themselves into fields through their Load handlers, and bind_gv reads
 * those fields to set the data source's date parameters and the grid caption before binding. Group
 * summaries are computed in CustomSummaryCalculate as credits minus debits and labelled by sign in
 * SummaryDisplayText. Toolbar clicks and callbacks export the grid, rebind it, open the focused
 * row's source page through get_tr_url, or prepare session values for printing.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Newtonsoft.Json.Linq;
using DevExpress.Data;

public partial class userControls_cost_details_list : mohaseb.ControlBase
{
    #region "الخصائص"
    /// <summary>
    /// These defaults are replaced from session by get_user_info on every load.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// The three control fields stay null until their Load handlers run, which is why bind_gv
    /// checks them before use.
    /// </summary>
    DevExpress.Web.ASPxDateEdit f_date_;
    DevExpress.Web.ASPxDateEdit t_date_;
    DevExpress.Web.ASPxComboBox inp_cus_name;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            ApplyGroup(0);
            // Both query values must be present. An id of "-" is stored as "0", and session keeps
            // the selection across later postbacks and callbacks.
            if(Request.QueryString["id"]!=null && Request.QueryString["name"]!=null){
                Session["cost_details_name"]= Request.QueryString["name"];
                Session["cost_details_id"]=Request.QueryString["id"] == "-" ? "0" : Request.QueryString["id"];
            }
            // Without a stored name, the first load returns here and never reaches bind_gv.
            if (Session["cost_details_name"] == null)
                return;
             ASPxGridView1.Columns["title"].Caption = "كشف مركز التكلفة :  " +Session["cost_details_name"].ToString();
            Page.Title = "كشف مركز التكلفة";                  
        }
        // This runs on every request, after the first-load setup.
        bind_gv();
    }
    public string GenerateFooter()
    {
        return get_sys_conf("12");
    }
    /// <summary>
    /// Only layout 0 groups by currency; any other value just clears sorting. EndUpdate sits in
    /// finally so the update block is closed even if grouping throws.
    /// </summary>
    void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            this.ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    this.ASPxGridView1.GroupBy(this.ASPxGridView1.Columns["curr_name"]);
                    break;            
            }
        }
        finally
        {
            this.ASPxGridView1.EndUpdate();
        }
        // Expanding after EndUpdate shows every grouped row open.
        ASPxGridView1.ExpandAll();
    }
    void bind_gv()
    {
        // A missing or empty date becomes "%", the same marker get_header skips when it builds the
        // caption.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_ != null && f_date_.Text.Length>0 ? f_date_.Text : "%";
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_ != null && t_date_.Text.Length>0 ? t_date_.Text : "%";
        ApplyGroup(0);
        // The caption is rebuilt only once both date controls exist. For example, name N,
        // from-date A and an empty to-date give the label, N, and the from-part with A.
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption =
                get_header("حركة مركز التكلفة    " + (inp_cus_name == null ? ":" : inp_cus_name.Text) + " : ", f_date_.Text, t_date_.Text);
        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// A from-part or to-part is appended only for a date that is non-empty and not "%". For
    /// example, ("N", "%", "%") returns "N" unchanged.
    /// </summary>
    string get_header(string name_, string f_date_, string t_date_)
    {
        string h = name_;
        if (f_date_.Length > 0 && f_date_!="%")
            h += " من تاريخ " + f_date_;
        if(t_date_.Length>0 && t_date_!="%")
            h+=" إلى تاريخ "+t_date_;
        return h;
    }
    void fetch_cus_name()
    {
        // The combo box text is restored from session, so the chosen name survives reloads.
        if (Session["cost_details_name"] != null && inp_cus_name != null)
            inp_cus_name.Text = Session["cost_details_name"].ToString();
    }

    void get_user_info()
    {
        // Base-class session data is refreshed before reading. All three keys must be set, since
        // ToString on a missing entry throws.
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        // Export file names use the combo box text.
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun d = new DB.fun();
                d.export_pdf(this, Exporter,inp_cus_name.Text);
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse(inp_cus_name.Text);
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse(inp_cus_name.Text);
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            // The redirect uses whatever get_tr_url returns, which is an empty string when the
            // focused row matches no case.
            case "Edit":
                    string url=get_tr_url();
                    Response.Redirect(url);
                break;
            case "Refresh":
                bind_gv();
                break;
        }
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        if (e.IsGroupSummary)
        {
            // The value is the group's credit-minus-debit total. A negative total, such as -50,
            // takes the first label; zero or positive takes the second.
            double soldbalance = double.Parse(e.Value.ToString());
            string tp = "";
            if (soldbalance < 0)
                tp = "دائن";
            else
                tp = "مدين";
            e.Text="  ( "+tp+" "+format_number(e.Value)+"  )  ";
        }
    }
    /// <summary>
    /// These running totals are shared across the Start, Calculate and Finalize phases. Resetting
    /// them at Start gives each group its own sum.
    /// </summary>
    decimal totalSumCredit, totalSumDebit;
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        if (e.IsGroupSummary)
        {
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit=0;
            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                totalSumCredit += Convert.ToDecimal(e.GetValue("cr"));
                totalSumDebit += Convert.ToDecimal(e.GetValue("db"));
            }
            // For example, rows with cr 100 and db 30, and cr 0 and db 20, finalize to 50.
            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
                e.TotalValue = totalSumCredit - totalSumDebit;
        }
    }
    /// <summary>
    /// The target page is chosen from the focused row. Positive bill_id with type 1 or 2 opens a
    /// bill, positive inv_adj opens an adjustment, -3 opens a document, -2 a daily entry, and -1 an
    /// opening entry looked up by p_id. Ids are passed through session.
    /// </summary>
    string get_tr_url()
    {
        string tr_url = "";
        // Both columns must hold integer text, or int.Parse throws.
        int bill_id=int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString());
        int bill_type=int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString());
        if (bill_id > 0 && (bill_type == 1 || bill_type == 2))
        {
            Session["tr_type"] = bill_type;
            Session["bill_tr_id"] = bill_id;
            tr_url = "add_bill.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id > 0 && bill_type == (int)mohaseb.tran_type.inv_adj)
        {
            Session["tr_type"] = bill_type;
            Session["adj_tr_id"] = bill_id;
            tr_url = "add_adj.aspx?t=" + Session["tr_type"];
       }
        else if (bill_id == -3)
        {
            // For documents and daily entries, the id comes from org_p_id, not bill_id.
            Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString();
            Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
            tr_url = "add_doc.aspx?t=" + Session["tr_type"];
       }
        else if (bill_id == -2)
        {
            Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
            tr_url = "add_daily.aspx?t=" + Session["tr_type"];
        }
        else if (bill_id == -1)
        {
            DB.fun f = define_db();
            System.Data.DataTable dt=f.get_cc_open_tr(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString(), Session["comp_id"].ToString());
            // Only the first row is used; with no rows the url stays empty.
            if (dt.Rows.Count > 0)
            {
                Session["tr_row"] = dt.Rows[0].ItemArray;
                tr_url = "add_open_tr.aspx";
            }
        }
        return tr_url;
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" from the client asks to open the focused row. RedirectOnCallback sends the
        // browser there from within the callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            string url = get_tr_url();
            ASPxWebControl.RedirectOnCallback(url);
        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the cr, db and bal amount columns are formatted.
        if(e.Column.FieldName=="cr" || e.Column.FieldName=="db" || e.Column.FieldName=="bal")
               e.DisplayText=format_number(e.Value);
    }

    #region "اختيار النصوص"

    protected void f_date__Load(object sender, EventArgs e)
    {
        // These Load handlers keep references for bind_gv, print_bill and the toolbar handler.
        f_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }

    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }

    protected void cus_name_Load(object sender, EventArgs e)
    {
        inp_cus_name = sender as DevExpress.Web.ASPxComboBox;
        // The combo box is filled from session as soon as it loads.
        fetch_cus_name();
    }

    #endregion
   
    protected void inp_cus_name__SelectedIndexChanged(object sender, EventArgs e)
    {
    
    }

    #region "كول باك"

    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        // "100" stores the combo box value as the cost center and rebinds; "200" prepares
        // printing.
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString() == "100")
            {
                Session["cost_details_id"] = inp_cus_name.Value;
                bind_gv();
            }
            if (e.Parameter.ToString() == "200")
                print_bill();
        }
    }
    #endregion

    #region "طباعة العرض"
    void print_bill()
    {
        Session["inp_cost_id"] = inp_cus_name.Value;
        // This falls back to the stored cost_details_id when the combo box value is missing or not
        // numeric.
        if ((Session["inp_cost_id"] == null || !is_number(Session["inp_cost_id"].ToString())) && Session["cost_details_id"] != null)
            Session["inp_cost_id"] = Session["cost_details_id"];
        Session["inp_cost_name"] = inp_cus_name.Text;
        // Empty dates are stored as "%", as in bind_gv.
        Session["inp_f_date"] = f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        Session["inp_t_date"] = t_date_.Text.Length == 0 ? "%" : t_date_.Text;
        if (Session["inp_cost_id"] == null)
            return;
        // The redirect flag and target are returned to client script with the callback result.
        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_cost.aspx";

    }
    #endregion
}
