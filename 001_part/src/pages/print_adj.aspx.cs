/*
 * Lets only users with the Page_Adj right open the adjustment print; unlike the editor pages, it
 * sets no mobile master page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_print_adj : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission((int)mohaseb.permissions.Page_Adj); // the adjustments' page, as report_adj
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
}
