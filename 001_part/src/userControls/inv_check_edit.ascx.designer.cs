public partial class userControls_inv_check_edit
{
    protected global::DevExpress.Web.ASPxHiddenField hf;
    protected global::DevExpress.Web.ASPxHiddenField h_item_id;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
    protected global::DevExpress.Web.ASPxComboBox br_name;
    protected global::DevExpress.Web.ASPxTextBox tr_id;
    protected global::DevExpress.Web.ASPxTextBox h_comp_id;
    protected global::DevExpress.Web.ASPxDateEdit date_;
    protected global::DevExpress.Web.ASPxComboBox f_bill_no;
    protected global::DevExpress.Web.ASPxComboBox t_bill_no;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxButton btn_add;
    protected global::DevExpress.Web.ASPxButton btn_print;
    protected global::DevExpress.Web.ASPxLabel error_label;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_units;
}
