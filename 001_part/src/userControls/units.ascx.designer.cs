public partial class userControls_units
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
}
