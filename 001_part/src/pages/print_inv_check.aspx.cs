/*
 * Lets only users with the uc_inv_check_edit_p right open the stock-count print, sending others to
 * login with this page's URL as the return target.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_print_inv_check : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission((int)mohaseb.mohaseb_permissions.uc_inv_check_edit_p); // the stock counts' page, as add_inv_check
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
}
