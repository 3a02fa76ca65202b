public partial class userControls_docs_list
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
