public partial class Account_Login
{
    protected global::System.Web.UI.WebControls.TextBox user_name;
    protected global::System.Web.UI.WebControls.TextBox password;
    protected global::System.Web.UI.WebControls.Button btn_login;
    protected global::System.Web.UI.WebControls.Label error_label;
}
