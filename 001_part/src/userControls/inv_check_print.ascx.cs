/*
 * Prints a range of bills on first load: Session["p_f_bill_no"] and Session["p_t_bill_no"] must
 * both be non-empty, then branch, table, bill range and date from session go to
 * print_pdf.GenerateInvoice in a dictionary with type code 7.
 */
using System;
using System.Web.UI.WebControls;
using DB;
using static mohaseb.ControlBase;
using System.Net.Mail;
using System.Collections.Generic;

public partial class userControls_inv_check_print : mohaseb.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

            if (Session["p_f_bill_no"] == null || Session["p_f_bill_no"].ToString().Length == 0) return;
            if (Session["p_t_bill_no"] == null || Session["p_t_bill_no"].ToString().Length == 0) return;

            load_crystal();
        }
    }

    private void load_crystal()
    {
        // The keys are fixed distinct literals, so Add cannot hit a duplicate; p_br_id, p_table
        // and p_date are not checked, and a missing one throws on ToString.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("p_br_id", Session["p_br_id"].ToString());
        dic.Add("p_table", Session["p_table"].ToString());
        dic.Add("f_bill_no", Session["p_f_bill_no"].ToString());
        dic.Add("t_bill_no", Session["p_t_bill_no"].ToString());
        dic.Add("p_date", Session["p_date"].ToString());

        print_pdf pdfPrint = new print_pdf();

        // The branch id fills the slot that the other print controls use for a transaction id.
        pdfPrint.GenerateInvoice(Session["p_br_id"].ToString(), Session["comp_id"].ToString(), Session["user_id"].ToString(), 7, dic);
    }
}
