public partial class userControls_add_cash_account
{
    protected global::DevExpress.Web.ASPxTextBox account_money;
    protected global::DevExpress.Web.ASPxComboBox acc_parent_add;
    protected global::DevExpress.Web.ASPxRadioButtonList ASPxRadioButtonList1;
    protected global::DevExpress.Web.ASPxPopupControl ASPxPopupControl1;
}
