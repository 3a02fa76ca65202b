/*
 * Picks permission 15 or 16 from the t query value on first load, redirects users without view
 * rights to login, and uses the mobile master page on mobile devices.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class pages_report_bills : PageBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // No t or t=1 gives 15; any other value gives 16, even an empty ?t= since that reads
            // as "" rather than null.
            if (Request.QueryString["t"] != null)
                if(Request.QueryString["t"].ToString()=="1")
                    VerifyPermission(15); // criteria of the page is pages/report_bills
                else
                    VerifyPermission(16); // criteria of the page is pages/report_bills
            else
                VerifyPermission(15); // criteria of the page is pages/report_bills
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
