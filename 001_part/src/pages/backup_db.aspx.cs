using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_backup_db : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // On every request: a backup click or a restore upload is a postback.
        VerifyPermission(23); ;
        if (!pageAdd) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
    }
}
