/*
 * Checks the right for the bill type named in the query string and swaps in the mobile master page
 * for mobile browsers.
 */
using System;

// The sales (?t=1) or purchase (?t=2) bill editor.
public partial class pages_add_bill : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Any t other than "2", a missing t included, is checked against 15, the same as ?t=1.
            VerifyPermission(Request.QueryString["t"] == "2" ? 16 : 15);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
