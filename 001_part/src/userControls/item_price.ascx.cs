/*
 * Maintains sale prices per item and unit in ASPxGridView1, and the focused item's unit
 * conversions in ASPxGridView4. Inserts and updates in both grids, and deletes in the unit grid,
 * run SQL directly through DB.fun and then cancel the grid's own operation. The callback panel
 * points the unit grid at the item id the client sends, or at the one held in the hidden field hf
 * under "cbVal". Numbers pass through sql_number before going into SQL text. The unit combo in the
 * price grid is refilled per item from SqlDataSource_units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Data;
using System.Data.SqlClient;
using DB;

public partial class userControls_item_price : mohaseb.ControlBase
{
    /// <summary>
    /// Read only by grid_CellEditorInitialize: when hasValidationErrors is true, the unit combo is
    /// filled for lastValidCountry instead of the row's item.
    /// </summary>
    private string lastValidCountry;
    private bool hasValidationErrors;

    /// <summary>
    /// These defaults are replaced with session values by get_user_info on every load, before any
    /// event handler runs.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on every request, callbacks included, so the fields hold session values for
        // later handlers. VerifyPermission checks access against code 10.
        get_user_info();
        VerifyPermission(10);
        if (!IsPostBack)
        {

            get_user_info();
            VerifyPermission(10);
            // The toolbar's New button is shown on the client only when pageAdd from the base
            // class allows adding.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;

            ASPxComboBox1.DataBind();
            // The combo is selected to its first entry right after binding, so it starts with a
            // value rather than empty.
            ASPxComboBox1.SelectedIndex = 0;

            ASPxGridView1.DataBind();
          
        }



    }

    private void get_user_info()
    {
        // reset_sessions_info runs before the reads. comp_id, user_id and br_id must be in
        // Session, because ToString on a missing entry throws NullReferenceException.
        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("item_id"))
            e.Editor.Focus();

    }
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // A new price row starts with item type 0, currency 0 and today's date with the time part
        // zeroed.
        e.NewValues["item_type_id"] = 0;
        e.NewValues["curr_id"] = 0;
        e.NewValues["date_"] = DateTime.Now.Date;
    }
    /// <summary>
    /// StartLeft and StartTop keep a position in ViewState across postbacks. They default to 650
    /// and 270 when unset, and the cast expects an int to have been stored.
    /// </summary>
    private int StartLeft
    {
        get
        {
            if (this.ViewState["StartLeft"] == null)
                return 650;
            return (int)this.ViewState["StartLeft"];
        }
        set { this.ViewState["StartLeft"] = value; }
    }
    private int StartTop
    {
        get
        {
            if (this.ViewState["StartTop"] == null)
                return 270;
            return (int)this.ViewState["StartTop"];
        }
        set { this.ViewState["StartTop"] = value; }
    }

    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        // The error count reaches the client as cpError, so 2 errors give "2". Setting it to null
        // clears a count left from an earlier round.
        if (e.Errors.Count > 0)
        {
            ASPxGridView1.JSProperties["cpError"] = e.Errors.Count.ToString();
        }
        else
            ASPxGridView1.JSProperties["cpError"] = null;
    }
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        // Only the first message per column is kept; later messages for the same column are
        // ignored.
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    private static string sql_number(object value)
    {
        decimal number;
        // The value is parsed with the current culture and written invariantly. In a culture using
        // a comma for decimals, "1.234,5" becomes "1234.5".
        if (value != null && decimal.TryParse(value.ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out number))
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Null or unparsable input gives an empty string.
        return "";
    }

    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
    }

    protected void ASPxButton1_Click1(object sender, EventArgs e)
    {
    }

    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {

    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {

        // All exports use the fixed Arabic title as the file name. PDF goes through
        // DB.fun.export_pdf with this control and Exporter, and Import leaves the page.
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                {
                    DB.fun f = new DB.fun();
                    f.export_pdf(this, Exporter, "أسعار البيع");

                    break;
                }
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("أسعار البيع"); break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("أسعار البيع"); break;

            case "Import":
                Response.Redirect("excel_import.aspx"); break;
        }

    }

    protected void callbackPanel_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        // An empty parameter is ignored. "-1" cancels editing and restores the item id from hf
        // "cbVal" without rebinding. Any other value is taken as the item id, and the grid
        // rebinds.
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.Equals("-1"))
            {
                ASPxGridView4.CancelEdit();
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = hf.Get("cbVal").ToString();
                return;
            }

            SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = e.Parameter;

            ASPxGridView4.DataBind();
        }
    }
 
    protected void ASPxGridView4_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
     
        object[] objs = new object[2];

        // The name comes from the focused row of the price grid, so a new unit row shows that
        // item. The array allocated above is replaced by this result.
        objs = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name", "unit" }) as object[];
        if (objs.Length > 0)
            e.NewValues["item_name"] = objs[0];


    }
    protected void ASPxGridView4_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "unit_name")
            e.Editor.Focus();
    }
    protected void ASPxGridView4_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {

        object[] objs = new object[4];
        // The item id comes from hf "cbVal", not from the row, so the unit is attached to the item
        // the callback panel last selected.
        objs[0] = sql_number(hf.Get("cbVal"));
        objs[1] = sql_number(e.NewValues["unit_id"]);
        objs[2] = sql_number(e.NewValues["u_val"]);

        DB.fun f = define_db();
        // u_val is stored as its absolute value, so an entered -12 is saved as 12.
        string sql = string.Format("insert into unit_item(item_id,unit_id,u_val) values({0},{1},abs({2}))", objs);
        f.excute_query_update_del(sql);

        // cpUpdate tells the client the table changed. e.Cancel stops the grid from running its
        // own insert, since the SQL has already done it.
        ASPxGridView4.JSProperties["cpUpdate"] = true;

        e.Cancel = true;
    }
    protected void ASPxGridView4_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

        object[] objs = new object[4];
        // The item and row id come from the row's keys. Only unit_id and u_val are taken from the
        // edited values, with u_val again stored as an absolute value.
        objs[0] = sql_number(e.Keys["item_id"]);
        objs[1] = sql_number(e.NewValues["unit_id"]);
        objs[2] = sql_number(e.NewValues["u_val"]);
        objs[3] = sql_number(e.Keys["id"]);

        DB.fun f = define_db();
        string sql = string.Format("update unit_item set item_id={0},unit_id={1},u_val=abs({2}) where id={3} ", objs);
        f.excute_query_update_del(sql);

        ASPxGridView4.JSProperties["cpUpdate"] = true;

        e.Cancel = true;
    }

    protected void ASPxGridView4_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        object[] objs = new object[4];
        // The row is removed by its id key alone; the grid's own delete is cancelled, as in insert
        // and update.
        objs[0] = sql_number(e.Keys["id"]);

        DB.fun f = define_db();
        string sql = string.Format("delete from unit_item  where id={0} ", objs);
        f.excute_query_update_del(sql);

        ASPxGridView4.JSProperties["cpUpdate"] = true;

        e.Cancel = true;
    }



    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {

        DB.fun f = define_db();
        object[] objs = new object[6];
        objs[0] = sql_number(e.NewValues["item_id"]);
        objs[1] = sql_number(e.NewValues["sls_u_price"]);
        objs[2] = sql_number(e.NewValues["curr_id"]);
        // DateTime.Parse uses the current culture; the date then goes into SQL as yyyy-MM-dd.
        objs[3] = DateTime.Parse(e.NewValues["date_"].ToString()).ToString("yyyy-MM-dd");
        objs[4] = sql_number(e.NewValues["unit_id"]);

        // Any existing price for the same item and unit is deleted first. Both statements run as
        // one transaction, so each item and unit pair keeps a single price.
        string sql = string.Format("delete from item_price where item_id={0} and unit_id={4}", objs);
        // The entered price is for the chosen unit and is divided by that unit's u_val to store a
        // base-unit price. For example, 120 for a unit with u_val 12 stores 10.
        string sql2 = string.Format("insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id\r\n) values({0},{4},abs({1}/(select u_val from unit_item where item_id={0} and unit_id={4})),date('{3}'),{2})", objs);

        int r = f.ExecuteTransaction(new string[] { sql, sql2 });

        // Editing closes and the grid's own insert is cancelled only when r is positive. Otherwise
        // e.Cancel stays false and the grid continues with its own insert.
        if (r > 0)
        {
            ASPxGridView1.CancelEdit();

            e.Cancel = true;
        }
    }
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

        DB.fun f = define_db();
        object[] objs = new object[6];
        objs[0] = sql_number(e.NewValues["item_id"]);
        objs[1] = sql_number(e.NewValues["sls_u_price"]);
        objs[2] = sql_number(e.NewValues["curr_id"]);
        objs[3] = DateTime.Parse(e.NewValues["date_"].ToString()).ToString("yyyy-MM-dd");

        // The update replaces the edited row's price only (its key's item and unit), so the item's other
        // unit prices stay; the price is per base unit, as the grid shows it, so it is not divided.
        object[] sql = { "delete from item_price where item_id=? and unit_id is not distinct from ?::int", e.Keys["item_id"], e.Keys["unit_id"] };
        // The values bind to the ? placeholders in order. The insert takes unit_id from the new
        // values, while the delete used the key's old unit, so editing the unit moves the price to
        // the new unit.
        object[] sql2 = { "insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id) values(?::int,?::int,abs(?::numeric),date(?),?::int)", objs[0], e.NewValues["unit_id"], objs[1], objs[3], objs[2] };

        // As in insert, the grid's own update is cancelled only when r is positive.
        int r = f.execute_params(sql, sql2);

        if (r > 0)
        {
            ASPxGridView1.CancelEdit();

            e.Cancel = true;
        }
    }

    protected void grid_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("item_id"))
            e.Editor.Focus();

        ASPxGridView grid = sender as ASPxGridView;
        if (grid.IsEditing == true)
        {
            if (e.Column.FieldName == "unit_id")
            {
                ASPxComboBox cmbCity = e.Editor as ASPxComboBox;
                // The callback lets the client ask for the units of another item while the editor
                // is open; cmbCity_OnCallback handles it.
                cmbCity.Callback += cmbCity_OnCallback;

                object item_id = grid.GetRowValues(e.VisibleIndex, new string[] { "item_id" });

                if (hasValidationErrors)
                {
                    FillCityCombo(cmbCity, lastValidCountry);
                    return;
                }
                // Rows with a key and an item id get that item's units. A new row without a key
                // gets an empty list, with the declarative data source detached.
                if ((e.KeyValue != DBNull.Value) && (e.KeyValue != null) && (item_id != null) && (item_id != DBNull.Value))
                {
                    FillCityCombo(cmbCity, item_id.ToString());
                }
                else
                {
                    cmbCity.DataSourceID = null;
                    cmbCity.Items.Clear();
                }
            }
        }
    }
    protected void FillCityCombo(ASPxComboBox cmb, string country)
    {
        // An empty item id leaves the combo untouched.
        if (string.IsNullOrEmpty(country))
            return;

        // DataSourceID is cleared before DataSource is set, because ASP.NET data-bound controls
        // reject having both. DataBindItems then fills the list at once.
        cmb.DataSourceID = null;
        cmb.DataSource = SqlDataSource_units;

         SqlDataSource_units.SelectParameters["item_id"].DefaultValue = country.ToString();

        cmb.DataBindItems();
    }
    private void cmbCity_OnCallback(object source, CallbackEventArgsBase e)
    {
        // The client's callback parameter is used as the item id.
        FillCityCombo(source as ASPxComboBox, e.Parameter);
    }
}
