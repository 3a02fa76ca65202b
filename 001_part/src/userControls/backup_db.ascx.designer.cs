public partial class userControls_backup_db
{
    protected global::DevExpress.Web.ASPxButton btn_save;
    protected global::DevExpress.Web.ASPxUploadControl ASPxUploadControl2;
    protected global::DevExpress.Web.ASPxLabel result_out;
}
