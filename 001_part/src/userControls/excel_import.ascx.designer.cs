public partial class userControls_excel_import
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
}
