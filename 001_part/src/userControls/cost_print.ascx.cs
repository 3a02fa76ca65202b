/*
 * Prints a cost statement on first load when Session["inp_cost_id"] is set, using the same
 * GenerateAccount call as account_print but with true as the last argument.
 */
using System;
using System.Web.UI.WebControls;
using DB;
using static mohaseb.ControlBase;

public partial class userControls_cost_print : mohaseb.ControlBase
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

            // load_crystal also needs inp_cost_name, inp_f_date and inp_t_date in session; if any
            // of them is missing, ToString throws.
            if (Session["inp_cost_id"] == null || Session["inp_cost_id"].ToString().Length == 0) return;
            load_crystal();
        }
    }

    private void load_crystal()
    {
        print_pdf pdfPrint = new print_pdf();
        pdfPrint.GenerateAccount(Session["inp_cost_id"].ToString(), Session["comp_id"].ToString(), Session["inp_cost_name"].ToString(), Session["inp_f_date"].ToString(), Session["inp_t_date"].ToString(), true);

    }
    protected void Page_Unload(object sender, EventArgs e)
    {

    }
}
