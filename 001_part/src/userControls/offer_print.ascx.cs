/*
 * On first load, prints the offer transaction in Session["offer_tr_id"] via
 * print_pdf.GenerateInvoice with type code 8; the id stays in session after printing.
 */
using System;
using System.Web.UI.WebControls;
using DB;
using static mohaseb.ControlBase;
using System.Net.Mail;

public partial class userControls_offer_print : mohaseb.ControlBase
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

            // Null and empty ids both return early; any other string, even a non-numeric one, is
            // passed to the generator as it is.
            if (Session["offer_tr_id"] == null || Session["offer_tr_id"].ToString().Length == 0) return;
            load_crystal();
        }
    }

    private void load_crystal()
    {
        print_pdf pdfPrint = new print_pdf();

        pdfPrint.GenerateInvoice(Session["offer_tr_id"].ToString(), Session["comp_id"].ToString(), Session["user_id"].ToString(), 8);

    }
}
