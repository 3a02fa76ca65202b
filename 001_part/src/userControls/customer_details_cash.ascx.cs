/*
 * Shows one day of movements for the account picked in ASPxComboBox1, grouped and expanded by
 * currency, with a balance for each group. Page_Load runs bind_gv on every request, and twice on
 * the first load, taking the calendar date as both ends of the range. CustomSummaryCalculate sums
 * credits minus debits into two fields that are reset when each summary starts, and
 * SummaryDisplayText labels the result by its sign. get_tr_url maps the focused row to an editing
 * page and leaves ids in the session for that page; the toolbar Edit button and callback "1" both
 * use it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using DevExpress.Web.Data;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Utils;

public partial class userControls_customer_details_cash : mohaseb.ControlBase
{
    /// <summary>
    /// Refilled from the session by get_user_info on every request.
    /// </summary>
    string comp_id = "0", user_id = "1", br_id = "0";
   
      
    /// <summary>
    /// Running totals that persist only between the Start and Finalize steps of one summary pass.
    /// </summary>
    decimal totalSumCredit;
    decimal totalSumDebit;

    protected void Page_Load(object sender, EventArgs e)
    {

        get_user_info();
        if (!IsPostBack)
        {
            get_user_info();
            reset_sessions_info();

            ASPxComboBox1.DataBind();
            ASPxComboBox1.Value = "-3";
            ASPxCalendar1.DataBind();
            ASPxCalendar1.SelectedDate = DateTime.Now;
          bind_gv();

            Page.Title = "حركة الصندوق";
        }
        bind_gv();
    }


    private void bind_gv()
    {
        // The selected date is formatted as yyyy-MM-dd, and t_date copies it so the range covers
        // that single day.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = DateTime.Parse(ASPxCalendar1.SelectedDate.ToString()).ToString("yyyy-MM-dd");
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = SqlDataSource1.SelectParameters["f_date"].DefaultValue;

        ApplyGroup(0);
        ASPxGridView1.Columns["title"].Caption = "حركة حساب    " + ASPxComboBox1.Text + " : " + DateTime.Parse(ASPxCalendar1.SelectedDate.ToString()).ToString("yyyy-MM-dd");


        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();

    }
    /// <summary>
    /// Layout 0 groups by currency; any other index only clears sorting. EndUpdate sits in finally
    /// so the grid leaves update mode even if grouping throws, and ExpandAll opens every group
    /// afterwards.
    /// </summary>
    void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["curr_name"]);
                    break;
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }
    void get_user_info()
    {
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void ASPxGridView1_ToolbarItemClick(object source, ASPxGridViewToolbarItemClickEventArgs e)
    {
		switch (e.Item.Name)
		{
			case "ExportToPDF":
				Exporter.WritePdfToResponse("حركة الصندوق");
				break;

			case "ExportToXLS":
				Exporter.WriteXlsToResponse("حركة الصندوق");
				break;

			case "ExportToXLSX":
				Exporter.WriteXlsxToResponse("حركة الصندوق");
				break;

			case "Import":
				Response.Redirect("excel_import_account.aspx");
				break;
			case "Edit":

				string url = get_tr_url();


				if (url.Length > 0)
					Response.Redirect(url);
				break;
		}

    }
    protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {

        if (e.IsGroupSummary)
        {

            // A negative balance gets the first label and zero or positive gets the second. For
            // example, cr 100 and db 250 give -150 with the first label. double.Parse throws if
            // the summary value is null.
            double bal = double.Parse(e.Value.ToString());
            string money_txt = "";
            if (bal < 0) money_txt = "دائن";
            else
                money_txt = "مدين";

            e.Text = "  ( " + money_txt + " " + format_number(e.Value) + "  )  ";


        }
    }
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {

        // Start zeroes the totals, Calculate adds each row's cr and db, and Finalize returns
        // credit minus debit.
        if (e.SummaryProcess == CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;
            totalSumDebit = 0;

            return;
        }
        if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
            totalSumCredit += Convert.ToDecimal(e.GetValue("cr"));
            totalSumDebit += Convert.ToDecimal(e.GetValue("db"));
            }
        if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            e.TotalValue = totalSumCredit - totalSumDebit;


    }

    /// <summary>
    /// Returns "" when there is no focused bill_id or no branch matches. A positive bill_id opens a
    /// bill for types 1 and 2 or an adjustment for inv_adj. The values -3, -2 and -1 open a
    /// document, a daily entry or an opening transaction.
    /// </summary>
    string get_tr_url()
    {

        string url = "";
        object row_bill_id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_id" });
        if (row_bill_id == null)
            return url;
        int bill_id = int.Parse(row_bill_id.ToString());
        // bill_tr_type must be present on the focused row, or ToString and int.Parse throw.
        int tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_tr_type" }).ToString());

        if (bill_id > 0)
        {
            if (tr_type == 1 || tr_type == 2)
            {
                Session["tr_type"] = tr_type;
                Session["bill_tr_id"] = bill_id;
                url = "add_bill.aspx?t=" + Session["tr_type"];
            }
            else if (bill_id > 0 && tr_type == (int)mohaseb.tran_type.inv_adj)
            {
                Session["tr_type"] = tr_type;
                Session["adj_tr_id"] = bill_id;
                url = "add_adj.aspx?t=" + Session["tr_type"];


            }
        }
        else if (bill_id == -3)
        {

            Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "bill_tr_type" }).ToString();
            Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "org_p_id" }).ToString();
            url = "add_doc.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id == -2)
        {

            Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "org_p_id" }).ToString();
            // Session["tr_type"] is not set in this branch, so the URL carries whatever an earlier
            // request left there.
            url = "add_daily.aspx?t=" + Session["tr_type"];

        }
        else if (bill_id == -1)
        {
            var name = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name" }).ToString();
            // When the row name equals the fund name, other_account fills the third slot of
            // tr_row; otherwise f_name does.
            if (name == ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "fund_name" }).ToString())
            {
               string[] param= { "_id", "b_id", "other_account", "date_", "cr", "db", "org_remarks" ,"curr_name","fund_name"};
                Session["tr_row"]=  ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, param) as object[];
            }
            else
            {
                string[] param = { "_id", "b_id", "f_name", "date_", "cr", "db", "org_remarks", "curr_name", "fund_name" };
                Session["tr_row"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, param) as object[];
            }
            url = "add_open_tr.aspx";

        }


        return url;
    }


    /// <summary>
    /// "1" redirects to the editing page through RedirectOnCallback, because a grid callback cannot
    /// use Response.Redirect; "-1" rebinds for the current selection.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters.Length > 0)
        {
            if (e.Parameters =="1")
            {
                string url = get_tr_url();

                if (url.Length > 0)
                    ASPxWebControl.RedirectOnCallback(url);

            }
            else if (e.Parameters == "-1")
                bind_gv();
        }
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Credit, debit and balance cells go through format_number; other columns keep their
        // default text.
        if (e.Column.FieldName == "cr" || e.Column.FieldName == "db" || e.Column.FieldName == "bal")
        {
            e.DisplayText = format_number(e.Value);
        }

    }
}
