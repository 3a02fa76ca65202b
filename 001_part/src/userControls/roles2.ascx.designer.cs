using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Internal;
using DevExpress.Web.Data;

public partial class userControls_roles2
{
    protected global::DevExpress.Web.ASPxLabel lblUsername1;
    protected global::DevExpress.Web.ASPxTextBox tbLogin;
    protected global::DevExpress.Web.ASPxButton btCancel;
    protected global::DevExpress.Web.ASPxButton btOK;
    protected global::DevExpress.Web.ASPxPanel Panel1;
    protected global::DevExpress.Web.ASPxPopupControl pcLogin;
    protected global::DevExpress.Web.ASPxButton ASPxButton1;
    protected global::DevExpress.Web.ASPxRadioButtonList ASPxComboBox1;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_roles;
  
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_priv;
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
