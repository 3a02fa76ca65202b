/*
 * Shows the list of units of measure in a grid, checked against permission code 11 on every
 * request. On first load, inserting and editing are enabled according to pageAdd and pageEdit from
 * the base class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Data;
using System.Data.SqlClient;
using DB;



public partial class userControls_units : mohaseb.ControlBase
{
    string comp_id = "0";
    string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(11);


        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(11);


            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();


            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;
            ASPxGridView1.DataBind();


            Page.Title = "وحدات القياس";

        }
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        // The name editor takes focus when a row opens for editing.
        if (e.Column.FieldName == "name")
            e.Editor.Focus();
    }
}
