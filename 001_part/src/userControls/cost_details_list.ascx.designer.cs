using DevExpress.Web;

public partial class userControls_cost_details_list
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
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
