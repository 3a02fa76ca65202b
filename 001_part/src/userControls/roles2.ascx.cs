/*
 * Edits role privileges. A role list picks the role, and ASPxGridView1 lists pages, each with a
 * vertical detail grid. Batch edits write four flags per page into role_privilege. A callback
 * panel adds new roles and rebinds the list and the grid. Callbacks and detail selects copy the
 * chosen role into the role_id parameter of SqlDataSource_priv. GetData separately builds an
 * account and customer list for one parent account.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using System.Collections.Generic;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using DB;
using DevExpress.Web.Data;

public partial class userControls_roles2 : mohaseb.ControlBase
{
    /// <summary>
    /// Customers under account reportsTo in the given company are unioned with the child accounts
    /// of reportsTo. Customer ids are shifted by 1000000, so customer 5 comes out as acc_id
    /// 1000005. The whole list is ordered by acc_id.
    /// </summary>
    public static DataView GetData(int reportsTo,object comp_id)
    {
        SqlDataSource ds = new SqlDataSource();

        ds.ConnectionString = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        ds.ProviderName = ConfigurationManager.ConnectionStrings["connectionString"].ProviderName;
        ds.SelectCommand = string.Format(@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id={1}

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", reportsTo, Convert.ToInt64(comp_id),reportsTo);

        return ds.Select(DataSourceSelectArguments.Empty) as DataView;
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
        }

    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {


        // Value is null when no role is chosen, and ToString then throws.
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        ASPxGridView1.DataBind();
    }
    protected void ASPxGridView1_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
    {
    }
   
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        string role_id = ASPxComboBox1.Value.ToString();
        foreach (ASPxDataUpdateValues values in e.UpdateValues)
        {
            
            string page_id=values.Keys[0].ToString();
            update_item(role_id, values.NewValues, values.Keys); 
        }
        // Handled tells the grid the batch is saved here, so it does not call its data source for
        // these rows.
        e.Handled = true;
    }
    protected void ASPxGridView2_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
   
    }

    /// <summary>
    /// data holds the page id, the role id, then p1..p4, so flag i sits at data[i + 1].
    /// </summary>
    private void update_item(string role_id, System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
    {
        object[] data = { Convert.ToInt64(Keys["id"]), Convert.ToInt64(role_id), NewValues["p1"], NewValues["p2"], NewValues["p3"], NewValues["p4"] };

        string[] queries = new string [8] ; // the four rights of the page, saved in one transaction

        for (int i = 1; i <= 4; i++)
        {

            // Slot 2i-2 removes the role's row for privilege i on this page, and never touches
            // role 0.
            queries[2 * i - 2] = string.Format(@"delete from role_privilege where role_id={1} 
        and page_priv_id=(select id from page_privilege where page_id={0} and priv_id={2}) 
        and role_id<>0", data[0], data[1], i);

            // A flag of 1 inserts the row back; any other value repeats the delete. With p1 = 1
            // and p2 = 0, queries[0..3] are delete 1, insert 1, delete 2, delete 2. The cast
            // unboxes, so a flag that is not a boxed int throws InvalidCastException.
            if ((int)data[i + 1] == 1)
                queries[2 * i - 1] = string.Format(@"insert into role_privilege(role_id,page_priv_id)
                values({1} ,(select id from page_privilege where page_id={0} and priv_id={2}))", data[0], data[1], i);
            else queries[2 * i - 1] = queries[2 * i - 2];
        }

        DB.fun fun = define_db();
        fun.ExecuteTransaction(queries);
    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView2_RowUpdating1(object sender, ASPxDataUpdatingEventArgs e)
    {

    }
    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {

    }
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        ASPxVerticalGrid master = sender as ASPxVerticalGrid;
        // Keeps the expanded page's key in session and sets role_id before the detail grid selects
        // its data.
        Session["page_id"] = ASPxGridView.GetDetailRowKeyValue(master).ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
    }
    protected void ASPxGridView2_RecordUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        string role_id = ASPxComboBox1.Value.ToString();
        string priv_id = e.Keys[0].ToString();
        int enable_ = (int)e.NewValues["enable_"];

        // Every edit here is cancelled, so this grid never writes through its data source.
        e.Cancel = true;
    }

    protected void btOK_Click(object sender, EventArgs e) => pcLogin.ShowOnPageLoad = false;
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter == "customsave")
        {
            DB.fun fun = define_db();
            // Single quotes are doubled so the name stays one SQL literal, and a null name becomes
            // an empty one.
            fun.excute_query_update_del("insert into roles(name) values('" + (tbLogin.Text ?? "").Replace("'", "''") + "')");

            ASPxComboBox1.DataBind();
            ASPxGridView1.DataBind();
            Session["role_tab_active"] = 1;
            pcLogin.ShowOnPageLoad = false;
            ASPxCallbackPanel1.JSProperties["cpRefresh"] = true;
        }
        else if (e.Parameter == "0")
        {
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
        }
        else if (e.Parameter == "refresh")
        {
            // The role list is rebound before its value is read into role_id.
            ASPxComboBox1.DataBind();
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.CollapseAll();
            ASPxGridView1.CollapseAll();
           
        }
    }
    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
      // Expands the detail row of each grid row as it is created, so every page shows its
      // privilege grid.
      ASPxGridView1.DetailRows.ExpandRowByKey(e.KeyValue);

    }
    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
    {
        // The template control is looked up by the id ASPxGridView2 and cast to ASPxVerticalGrid.
        // A missing or different control gives null, and DataBind then throws.
        ASPxVerticalGrid detail=  ASPxGridView1.FindDetailRowTemplateControl(e.VisibleIndex, "ASPxGridView2") as ASPxVerticalGrid;
        detail.DataBind();
    }
}
