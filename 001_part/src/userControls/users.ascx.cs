/*
 * Edits users in a grid. The branch combo is filled with the branches of the row's company, and
 * new users default to active without all-branch access.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.Data;

public partial class userControls_users : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {


        if(!IsPostBack)
        {
        }
    }

    protected void grid_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();


        // While editing, the branch combo always gets the callback handler. It is filled here only
        // for an existing row that has a company.
        if (!grid.IsEditing || e.Column.FieldName != "br_id")
            return;
        ASPxComboBox cmb = e.Editor as ASPxComboBox;
        cmb.Callback += cmbCity_OnCallback;
        if (e.KeyValue == DBNull.Value || e.KeyValue == null)
            return;

        object comp_id = grid.GetRowValuesByKeyValue(e.KeyValue, "comp_id");
        if (comp_id == DBNull.Value)
            return;

        // Unboxing requires comp_id to come back as an int.
        int countryCode = (int)comp_id;
        FillCityCombo(cmb, countryCode);
    }
    protected void FillCityCombo(ASPxComboBox cmb, int country)
    {
        if (string.IsNullOrEmpty(country.ToString()))
            return;

        SqlDataSource_branches.SelectParameters["comp_id"].DefaultValue = country.ToString();
        cmb.DataBindItems();
    }

    /// <summary>
    /// TryParse sets 0 on failure, so a parameter such as "abc" loads branches for company 0, not
    /// -1.
    /// </summary>
    private void cmbCity_OnCallback(object source, CallbackEventArgsBase e)
    {
        int countryCode = -1;
        int.TryParse(e.Parameter, out countryCode);
        FillCityCombo(source as ASPxComboBox, countryCode);
    }

    protected void grid_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["is_active"] = 1;
        e.NewValues["all_br"] = 0;
    }
}
