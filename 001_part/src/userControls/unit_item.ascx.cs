/*
 * Shows item units in ASPxGridView1, next to a company combo. Each request checks permission 12.
 * On first load it shows or hides the New, Edit and Delete toolbar items from pageAdd, pageEdit
 * and pageDelete, then binds the combo, selects its first entry and binds the grid. The toolbar
 * exports the grid or redirects to the import page.
 */
using System;
using DevExpress.Web;


public partial class userControls_unit_item : mohaseb.ControlBase
{
    /// <summary>
    /// Placeholders; get_user_info overwrites them from Session on each request.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    protected new ASP.global_asax ApplicationInstance
    {

        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }

    }
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;

    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1;

    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_comps;

    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;

    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_items;

    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_units;

    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;


    protected void Page_Load(object sender, EventArgs e)
    {

        get_user_info();
        base.VerifyPermission(12);
        if (!IsPostBack)
        {

            get_user_info();

            //verify pages permission
            base.VerifyPermission(12);
            // These set ClientVisible, so the items are only hidden in the browser; the
            // server-side permission check is VerifyPermission(12).
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;
            ASPxComboBox1.DataBind();

            // The combo is bound first so that index 0 refers to its first bound entry.
            ASPxComboBox1.SelectedIndex = 0;

            ASPxGridView1.DataBind();


            Page.Title = "وحدات الصنف";

        }

    }


    private void get_user_info()
    {
        base.reset_sessions_info();

        // Session must hold comp_id, user_id and br_id, or ToString throws.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "item_id")
            e.Editor.Focus();
    }



    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {


        // Each export writes the grid file straight to the response.
        switch (e.Item.Name)
        {

            case "ExportToPDF":

                Exporter.WritePdfToResponse();

                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse();

                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse();

                break;


            case "Import":

                Response.Redirect("excel_import.aspx");

                break;



        }
    }

}
