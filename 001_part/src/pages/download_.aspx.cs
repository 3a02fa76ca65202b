/*
 * Sends one ~/UploadFiles file as an XML attachment to users holding either bill right, 15 or 16.
 */
using System;
using System.IO;

// Sends a file of the upload folder (a bill's e-invoice XML) by its name (?name=).
public partial class pages_download_ : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        VerifyPermission(15);
        // Either right is enough, because the second check runs only when the first one fails.
        if (!pageView) VerifyPermission(16);
        if (!pageView)
        {
            Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            return;
        }
        // Only the file-name part of ?name= is kept, so "../x.xml" maps to ~/UploadFiles/x.xml; an
        // empty name or a missing file ends with 404.
        string name = Path.GetFileName(Request.QueryString["name"] ?? "");
        string path = MapPath("~/UploadFiles/" + name);
        if (name.Length == 0 || !File.Exists(path))
        {
            Response.StatusCode = 404;
            Response.End();
            return;
        }
        Response.Clear();
        Response.ContentType = "application/xml";
        Response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
        Response.TransmitFile(path);
        Response.End();
    }
}
