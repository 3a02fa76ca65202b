using System;

// The A4 print of the bill in Session["p_tr_id"] (a PDF), for who may see that bill type.
public partial class pages_print_bill : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(Convert.ToString(Session["tr_type"]) == "2" ? 16 : 15);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
}
