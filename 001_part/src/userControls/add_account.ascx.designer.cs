public partial class userControls_add_account
{
    protected global::DevExpress.Web.ASPxTextBox acc_name_add;
    protected global::DevExpress.Web.ASPxComboBox acc_parent_add;
    protected global::DevExpress.Web.ASPxPopupControl ASPxPopupControl2;
}
