public partial class userControls_account_tree
{
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
}
