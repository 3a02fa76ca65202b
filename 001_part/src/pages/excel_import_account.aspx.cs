/*
 * On first load, checks permission 1 and redirects to login unless pageAdd is set, so this page
 * needs add rights, not view.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class pages_excel_import_account : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(1); // criteria of the page is pages/excel_import_account

            if (!pageAdd)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

}
