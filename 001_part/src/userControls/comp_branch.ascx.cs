/*
 * Sets up two company branch grids. On first load it hides the "new" column when the session holds
 * a user id other than "0". It focuses the name editor and attaches the client key handlers
 * editor_KeyDown for grid 1 and editor_KeyDown2 for grid 2. It defaults is_active to 1 for new
 * rows in grid 2.
 */
using System;
using DevExpress.Web;

public partial class userControls_comp_branch : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // A missing session user, or user id "0", keeps the column visible.
            if (Session["user_id"] != null && !Session["user_id"].ToString().Equals("0"))
                ASPxGridView1.Columns["new"].Visible = false;
        }
    }
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        // Only text-box editors get the key handler; other editor types stop after the focus step.
        ASPxTextBox memo = e.Editor as ASPxTextBox;
        if (memo == null) return;
        memo.ClientSideEvents.KeyDown = "editor_KeyDown";
    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();

        ASPxTextBox memo = e.Editor as ASPxTextBox;
        if (memo == null) return;
        memo.ClientSideEvents.KeyDown = "editor_KeyDown2";
    }

    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
    }

    protected void ASPxGridView2_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["is_active"] = 1;

    }
}
