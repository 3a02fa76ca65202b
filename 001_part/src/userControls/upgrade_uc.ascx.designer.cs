public partial class userControls_upgrade_uc
{
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxLabel ASPxLabel_desc;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl urIframe;
}
