/*
 * Shows the page linked by the navigation bar's selected item in the splitter's ContentUrlPane on
 * every load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class userControls_reports_others : System.Web.UI.UserControl {
    protected void Page_Load(object sender, EventArgs e) {
        ASPxSplitter1.GetPaneByName("ContentUrlPane").ContentUrl = ASPxNavBar3.SelectedItem.NavigateUrl;
    }
}
