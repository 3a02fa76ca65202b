/*
 * Shows the currency page only to users holding right 14, sending anyone else to login with the
 * current URL, and swaps in a mobile master page for mobile browsers.
 */
using System;

// The currencies and their rates (userControls/currency.ascx), with the rate popups; page right 14.
public partial class pages_currency : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(14);
            if (!pageView) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Cleared on every request, so the flag stays set only while the browser is detected as
        // mobile.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
