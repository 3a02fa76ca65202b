public partial class userControls_roles
{
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_priv;
    protected global::DevExpress.Web.ASPxPopupControl pcLogin;
    protected global::DevExpress.Web.ASPxTextBox tbLogin;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
}
