public partial class userControls_item_price
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView4;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_unit_item;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_units;
    protected global::DevExpress.Web.ASPxHiddenField hf;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
