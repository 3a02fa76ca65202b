public partial class userControls_setting_others
{
    protected global::DevExpress.Web.ASPxRadioButtonList printer_type;
    protected global::DevExpress.Web.ASPxRadioButtonList avg_type;
    protected global::DevExpress.Web.ASPxRadioButtonList cash_type_rl;
    protected global::DevExpress.Web.ASPxRadioButtonList bank_type_rl;
    protected global::DevExpress.Web.ASPxTextBox thermal_remarks;
    protected global::DevExpress.Web.ASPxComboBox thermal_printer_name;
    protected global::DevExpress.Web.ASPxTextBox account_remarks;
    protected global::DevExpress.Web.ASPxCheckBox qty_nevgative;
    protected global::DevExpress.Web.ASPxCheckBox cost_price;
    protected global::DevExpress.Web.ASPxCheckBox doc_negative;
    protected global::DevExpress.Web.ASPxCheckBox item_price_edit;
    protected global::DevExpress.Web.ASPxCheckBox paid_amount;
    protected global::DevExpress.Web.ASPxCheckBox bill_type;
    protected global::DevExpress.Web.ASPxCheckBox qr_bill;
    protected global::DevExpress.Web.ASPxCheckBox print_bill;
    protected global::DevExpress.Web.ASPxCheckBox cost_center;
    protected global::DevExpress.Web.ASPxCheckBox end_date;
}
