public partial class userControls_inv_edit
{
    protected global::DevExpress.Web.ASPxHiddenField hf;
    protected global::DevExpress.Web.ASPxHiddenField hf_opt;
    protected global::DevExpress.Web.ASPxHiddenField h_item_id;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
    protected global::DevExpress.Web.ASPxSpinEdit doc_ref_no;
    protected global::DevExpress.Web.ASPxTextBox tr_id;
    protected global::DevExpress.Web.ASPxTextBox h_comp_id;
    protected global::DevExpress.Web.ASPxDateEdit date_;
    protected global::DevExpress.Web.ASPxComboBox br_name;
    protected global::DevExpress.Web.ASPxTextBox remarks;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxButton btn_add;
    protected global::DevExpress.Web.ASPxButton btn_delete;
    protected global::DevExpress.Web.ASPxButton btn_print;
    protected global::userControls_add_item add_item;
    protected global::userControls_add_account add_account;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_units;
}
