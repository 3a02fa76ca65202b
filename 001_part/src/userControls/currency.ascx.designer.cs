public partial class userControls_currency
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
}
