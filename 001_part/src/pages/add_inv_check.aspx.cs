/*
 * Gates the inventory-check page behind the uc_inv_check_edit_p permission on first load and
 * selects the mobile master page for mobile browsers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_add_inv_check : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission((int)mohaseb.mohaseb_permissions.uc_inv_check_edit_p);
            // The login URL carries the current absolute URL, URL-encoded, as its url query value.
            if (!pageView) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (this.Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }

    }
}
