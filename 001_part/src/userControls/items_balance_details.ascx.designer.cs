public partial class userControls_items_balance_details
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
