using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Internal;
using DevExpress.Compression;
using DevExpress.Web.Data;

public partial class userControls_logs
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected new global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected new global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}
