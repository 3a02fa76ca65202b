/*
 * Shows one customer's account statement in ASPxGridView1, grouped by curr_name, with a
 * credit-minus-debit total for each group. Page_Load reads the company, user and branch from
 * Session. On first load it copies the query string's id and name into Session, and bind_gv
 * rebinds the grid with the date filters. The date editors and the customer combo are reached only
 * through the f_date_, t_date_ and inp_cus_name fields, which their Load handlers fill. Toolbar
 * items and callbacks export the grid, refresh it, or pick an editing page. They can also store
 * print inputs in Session and signal the client to redirect.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using System.Linq;
using DB;
using DevExpress.Web;
using DevExpress.Data;

public partial class userControls_customer_details_list : mohaseb.ControlBase
{
    /// <summary>
    /// Running totals for the group summary now being computed; CustomSummaryCalculate resets them
    /// at Start, so they never carry over between groups.
    /// </summary>
    decimal totalSumCredit;
    decimal totalSumDebit;
    /// <summary>
    /// Stay null until the matching control's Load handler runs, which is why bind_gv and
    /// fetch_cus_name test for null before use.
    /// </summary>
    ASPxDateEdit f_date_;
    ASPxDateEdit t_date_;
    ASPxComboBox inp_cus_name;
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    protected new ASP.global_asax ApplicationInstance
    {

        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }

    }
    /// <summary>
    /// Placeholders only; get_user_info overwrites all three from Session on every request.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";


    protected void Page_Load(object sender, EventArgs e)
    {

        // Runs on every request, so Session must already hold comp_id, user_id and br_id or the
        // ToString calls throw.
        get_user_info();

        if (!this.IsPostBack)
        {
            get_user_info();

            ApplyGroup(0);
            // Both parameters are needed, and an id of "-" is stored as "0"; for example
            // ?id=-&name=X leaves cus_details_id = "0".
            if (Request.QueryString["id"] != null && Request.QueryString["name"] != null)
            {
                Session["cus_details_name"] = Request.QueryString["name"];
                Session["cus_details_id"] = Request.QueryString["id"] == "-" ? "0" : Request.QueryString["id"];
            }

            // With no stored customer name, Page_Load returns here, so the first load skips the
            // caption, the cc_name column and bind_gv.
            if (Session["cus_details_name"] == null)
                return;

            ASPxGridView1.Columns["title"].Caption = "كشف حساب :  " + Session["cus_details_name"].ToString();

            Page.Title = "كشف حساب";

            // The cost-center name column is shown only when system setting 21 equals "1".
            if (base.get_sys_conf("21") == "1")
                ASPxGridView1.Columns["cc_name"].Visible = true;
        }

        // Runs on postbacks and callbacks as well, so the data source parameters always follow the
        // current date editors.
        bind_gv();


    }
    public string GenerateFooter()
    {

        return base.get_sys_conf("12");
    }
    /// <summary>
    /// Only index 0 adds grouping by curr_name; any other index just clears sorting. EndUpdate sits
    /// in finally so the grid leaves update mode even if grouping throws, and ExpandAll then opens
    /// every group.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            int i = layoutIndex;
            if (i == 0) ASPxGridView1.GroupBy(ASPxGridView1.Columns["curr_name"]);
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }

    private void bind_gv()
    {
        // An empty or not-yet-loaded editor sends "%" instead of a date; get_header treats "%" the
        // same as no bound.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_ == null || f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_ == null || t_date_.Text.Length == 0 ? "%" : t_date_.Text;
        ApplyGroup(0);
        // The caption is rebuilt only when both date editors have loaded; otherwise the caption
        // set in Page_Load stays.
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("حركة حساب    " + (inp_cus_name == null ? ":" : inp_cus_name.Text) + " : ", f_date_.Text, t_date_.Text);


        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// Appends a "from" phrase and a "to" phrase only for dates that are non-empty and not "%". For
    /// example, from "%" and to "" return name_ unchanged.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string str = name_;
        if (f_date_.Length > 0 && f_date_ != "%")
            str += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%")
            str += " إلى تاريخ " + t_date_;

        return str;
    }
    /// <summary>
    /// Called from the combo's Load handler, so the combo shows the customer name stored in
    /// Session.
    /// </summary>
    private void fetch_cus_name()
    {
        if (Session["cus_details_name"] != null && inp_cus_name!=null)
            inp_cus_name.Text = Session["cus_details_name"].ToString();

    }

    private void get_user_info()
    {
        base.reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    /// <summary>
    /// Export file names come from the combo's text. "Edit" redirects only when get_tr_url finds a
    /// page for the focused row.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":


                fun f = new fun();
                f.export_pdf(this, Exporter, inp_cus_name.Text);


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
            case "Edit":
                string add_form_url = get_tr_url();
                if (add_form_url.Length > 0)
                    Response.Redirect(add_form_url);

                break;

            case "Refresh":
                bind_gv();

                break;

        }
    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {

        if (e.IsGroupSummary)
        {
            // The value is parsed from its string form with the current culture. The label depends
            // only on the sign, and zero gets the second label.
            double num = double.Parse(e.Value.ToString());
            string s = "";
            if (num < 0)
                s = "دائن";
            else
                s = "مدين";
            e.Text = "  ( " +s+" "+ base.format_number(e.Value) + "  )  ";


        }

    }
    /// <summary>
    /// Start clears both totals, Calculate adds each row's cr and db, and Finalize stores credit
    /// minus debit. For example, rows (cr 100, db 0) and (cr 0, db 150) give -50.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        if (e.IsGroupSummary)
        {

            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {
                totalSumCredit = new decimal(0);
                totalSumDebit = new decimal(0);

            }

            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                totalSumCredit += Convert.ToDecimal(e.GetValue("cr"));
                totalSumDebit += Convert.ToDecimal(e.GetValue("db"));

            }

            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                e.TotalValue = totalSumCredit - totalSumDebit;
            }

        }




    }
    /// <summary>
    /// Builds the editing page URL for the focused row and stores the ids that page will read in
    /// Session. It returns "" when no row is focused or no branch matches. Positive ids with types
    /// 1 or 2 and inv_adj are tested first, then bill_id is compared with the fun.doc, fun.daily
    /// and fun.opening values.
    /// </summary>
    private string get_tr_url()
    {
        string add_form_url = "";

        object row_bill_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id");
        if (row_bill_id == null)
            return add_form_url;
        // int.Parse throws if bill_id or bill_tr_type is not a whole number.
        int bill_id = int.Parse(row_bill_id.ToString());
        int bill_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString());

        if (bill_id > 0 && (bill_type == 1 || bill_type == 2))
        {
            Session["tr_type"] = bill_type;
            Session["bill_tr_id"] = bill_id;
            add_form_url = "add_bill.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id > 0 && bill_type == (int)mohaseb.tran_type.inv_adj)
        {
            Session["tr_type"] = bill_type;
            Session["adj_tr_id"] = bill_id;
            add_form_url = "add_adj.aspx?t=" + Session["tr_type"];


        }

        else if (bill_id == fun.doc)
        {
            // Document rows are opened by org_p_id, not by bill_id.
            Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString();
            Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
            add_form_url = "add_doc.aspx?t=" + Session["tr_type"];
        }

        else if (bill_id == fun.daily)
        {

            Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
            // This branch sets no tr_type, so the URL carries whatever tr_type is already in
            // Session.
            add_form_url = "add_daily.aspx?t=" + Session["tr_type"];
        }

        else if (bill_id == fun.opening)
        {
            // Looks up the opening entry by the row's p_id and the session company, and stores the
            // first result row's values as an object array.
            DB.fun f = base.define_db();
            DataTable res = f.get_open_tr(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString(), Session["comp_id"].ToString());

            if (res.Rows.Count > 0)
            {

                Session["tr_row"] = res.Rows[0].ItemArray;
                add_form_url = "add_open_tr.aspx";
            }


        }

        return add_form_url;

    }

    /// <summary>
    /// Parameter "1" performs the same navigation as the Edit toolbar item, but uses
    /// RedirectOnCallback because it runs inside a grid callback.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            string add_form_url = get_tr_url();

            if (add_form_url.Length > 0)
                ASPxWebControl.RedirectOnCallback(add_form_url);


        }
    }
    /// <summary>
    /// Only the cr, db and bal columns are formatted through format_number; other columns keep
    /// their default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr" || e.Column.FieldName == "db" || e.Column.FieldName == "bal")
            e.DisplayText = base.format_number(e.Value);

    }
    protected void f_date__Load(object sender, EventArgs e)
    {
        // The as-cast gives null when sender is not an ASPxDateEdit, which leaves the field null.
        f_date_ = (sender as ASPxDateEdit);
    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = (sender as ASPxDateEdit);
    }
    protected void cus_name_Load(object sender, EventArgs e)
    {
        inp_cus_name = (sender as ASPxComboBox);
        fetch_cus_name();
    }
    protected void inp_cus_name__SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// "100" stores the combo's value as the current customer and rebinds; "200" prepares printing.
    /// Any other parameter does nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString() == "100")
            {
                Session["cus_details_id"] = inp_cus_name.Value;

                bind_gv();
            }

            if (e.Parameter.ToString() == "200")
                print_bill();
        }

    }

    /// <summary>
    /// The combo's value is preferred, and cus_details_id is used when that value is missing or not
    /// numeric. Empty dates become "%". When no id is found, cp_redirect is not set, so the client
    /// gets no redirect.
    /// </summary>
    private void print_bill()
    {

        Session["inp_cus_id"] = inp_cus_name.Value;


        if ((Session["inp_cus_id"] == null || !base.is_number(Session["inp_cus_id"].ToString())) && Session["cus_details_id"] != null)
            Session["inp_cus_id"] = Session["cus_details_id"];

        Session["inp_cus_name"] = inp_cus_name.Text;
        Session["inp_f_date"] = f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        Session["inp_t_date"] = t_date_.Text.Length == 0 ? "%" : t_date_.Text;

        if (Session["inp_cus_id"] == null)
            return;

        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_account.aspx";
    }

}
