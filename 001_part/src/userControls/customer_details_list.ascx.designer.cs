using DevExpress.Web;

public partial class userControls_customer_details_list
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
}
