using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_backup_db : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(23); ;
            if (!pageAdd) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
}
