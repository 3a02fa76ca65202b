public partial class userControls_add_curr_price
{
    protected global::DevExpress.Web.ASPxPopupControl ASPxPopupControl_add_curr;
    protected global::DevExpress.Web.ASPxTextBox curr_name_;
    protected global::DevExpress.Web.ASPxTextBox curr_price_date_;
    protected global::DevExpress.Web.ASPxSpinEdit curr_price_value;
}
