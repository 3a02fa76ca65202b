public partial class userControls_opening_list
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
