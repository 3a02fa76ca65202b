/*
 * Loads the signed-in user's view, add, edit and delete rights on one page id into fields; they
 * stay false until VerifyPermission runs.
 */
using System.Data.Odbc;

// Base of the pages: the signed-in user's rights on the page.
public class PageBase : System.Web.UI.Page
{
    protected bool pageView, pageAdd, pageEdit, pageDelete;

    public void VerifyPermission(int page_id)
    {
        using (OdbcConnection conn = new OdbcConnection(DB.fun.default_conn_string))
        {
            conn.Open();
            bool[] rights = mohaseb.ControlBase.read_permission(page_id, Session["user_id"], conn);
            // Element 0 of the rights array is skipped; elements 1 to 4 map to view, add, edit and
            // delete.
            pageView = rights[1];
            pageAdd = rights[2];
            pageEdit = rights[3];
            pageDelete = rights[4];
        }
    }
}
