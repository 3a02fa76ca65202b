public partial class userControls_add_curr_price_tr
{
    protected global::DevExpress.Web.ASPxPopupControl pcMain_curr_list;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView_curr_list;
    protected global::DevExpress.Web.ASPxHiddenField hf_bill_id;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
}
