public partial class userControls_contacts
{
    protected global::DevExpress.Web.ASPxLabel ASPxLabel1;
    protected global::DevExpress.Web.ASPxLabel ASPxLabel2;
    protected global::DevExpress.Web.ASPxButton ASPxButton1;
    protected global::DevExpress.Web.ASPxButton ASPxButton2;
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxLabel ASPxLabel_error;
    protected global::DevExpress.Web.ASPxTextBox cus_name_add;
    protected global::DevExpress.Web.ASPxTextBox cus_gsm_add;
}
