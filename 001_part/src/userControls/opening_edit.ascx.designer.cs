public partial class userControls_opening_edit
{
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxTextBox tr_id;
    protected global::DevExpress.Web.ASPxComboBox cus_name;
    protected global::DevExpress.Web.ASPxDateEdit date_;
    protected global::DevExpress.Web.ASPxSpinEdit db_amount;
    protected global::DevExpress.Web.ASPxSpinEdit cr_amount;
    protected global::DevExpress.Web.ASPxComboBox curr;
    protected global::DevExpress.Web.ASPxComboBox fund_name;
    protected global::DevExpress.Web.ASPxComboBox cc_cus_id;
    protected global::DevExpress.Web.ASPxTextBox remarks;
    protected global::DevExpress.Web.ASPxButton btn_add;
    protected global::DevExpress.Web.ASPxButton btn_delete;
}
