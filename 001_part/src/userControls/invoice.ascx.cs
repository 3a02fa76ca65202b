/*
 * Code-behind with an empty load handler; it adds no server-side behavior.
 */
using System;
using System.Web.UI;

public partial class userControls_invoice : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
