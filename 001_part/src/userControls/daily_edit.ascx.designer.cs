public partial class userControls_daily_edit
{
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
    protected global::DevExpress.Web.ASPxTextBox tr_id;
    protected global::DevExpress.Web.ASPxSpinEdit doc_ref_no;
    protected global::DevExpress.Web.ASPxDateEdit date_;
    protected global::DevExpress.Web.ASPxComboBox curr;
    protected global::DevExpress.Web.ASPxTextBox remarks;
    protected global::DevExpress.Web.ASPxHiddenField hf_opt;
    protected global::DevExpress.Web.ASPxButton btn_add;
    protected global::DevExpress.Web.ASPxButton btn_delete;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::userControls_add_account add_account;
}
