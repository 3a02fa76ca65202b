/*
 * Edits which page privileges each role has. A combo box picks the role, a master grid lists
 * pages, and each page row hosts a nested grid of privileges with an enable_ flag for that role.
 * Both the batch and the single-record edit paths call update_item, which deletes the
 * role-privilege row and re-inserts it when enabled, as one transaction. A callback panel adds new
 * roles from a popup text box and rebinds the combo and the grid for the chosen role. GetData is a
 * separate static helper that returns accounts under one parent from two tables.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Web;
using System.Configuration;
using System.Data;
public partial class userControls_roles : mohaseb.ControlBase
{
    /// <summary>
    /// It unions customers under the parent with child accounts in account_tree. Customer ids are
    /// shifted by 1000000, so customer 5 appears as 1000005, and each arm carries its own type
    /// label. parent_id is cast to text in both arms so the column types match. reportsTo fills
    /// both {0} and {2}, while comp_id filters only the customers arm.
    /// </summary>
    public static DataView GetData(int reportsTo, object comp_id)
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
  from account_tree a where a.parent_id={2}  order by  acc_id ", reportsTo, comp_id, reportsTo);

        // With the default DataSet mode, Select returns a DataView. The `as` cast would give null
        // for any other result.
        return ds.Select(DataSourceSelectArguments.Empty) as DataView;
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
       
        if (!IsPostBack)
        {
            // Selecting the first role gives the handlers that call ASPxComboBox1.Value.ToString a
            // role to read.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;




        }

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // The chosen role is pushed into the privilege data source before the rebind.
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        ASPxGridView1.DataBind();
    }

    protected void ASPxGridView1_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
    {

    }

    protected void ASPxGridView2_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        ASPxGridView gridView = sender as ASPxGridView;
        string role_id = ASPxComboBox1.Value.ToString();
        foreach (DevExpress.Web.Data.ASPxDataUpdateValues args in e.UpdateValues)
        {
            string page_priv_id = args.Keys[0].ToString();
            // The direct (int) cast unboxes, so it throws unless the new value is a boxed Int32.
            int i = (int)args.NewValues["enable_"];

            update_item(role_id,page_priv_id,gridView,i);
        }

        // Handled tells the grid that these updates are done, so it does not send them to its data
        // source.
        e.Handled = true;
    }

    protected void ASPxGridView2_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        
    }

    /// <summary>
    /// Both ids go through long.Parse before they are formatted into SQL, so non-numeric text
    /// throws FormatException. The first statement always deletes. The second inserts when status
    /// is 1 and deletes again otherwise, so enabling never leaves a duplicate. For role 3,
    /// privilege 12, status 1, the result is delete then insert (3,12). The deletes skip role 0,
    /// but the insert does not.
    /// </summary>
    private void update_item(string role_id, string page_priv_id, ASPxGridView gv,int status)
    {
        long roleId = long.Parse(role_id.Trim());
        long pagePrivId = long.Parse(page_priv_id.Trim());

        string[] quries = new string[] {
        string.Format("delete from role_privilege where role_id={0} and page_priv_id={1} and role_id<>0", roleId,pagePrivId),
        status==1 ? string.Format(@"insert into role_privilege(role_id,page_priv_id)
                values({0} ,{1})",roleId,pagePrivId): string.Format("delete from role_privilege where role_id={0} and page_priv_id={1} and role_id<>0", roleId,pagePrivId)  };


        DB.fun db = define_db();
        // Both statements run as one transaction.
        db.ExecuteTransaction(quries);

    }

    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
       
       
    }

    protected void ASPxGridView2_RowUpdating1(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

    }

    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {

        int k = Convert.ToInt32(e.GetValue("id"));

        // Only priv_det cells host a nested grid, and the other cells return here.
        if (e.DataColumn.Name != "priv_det") return;

        ASPxGridView gridView = sender as ASPxGridView;
        ASPxGridView detailGridView = (ASPxGridView)gridView.FindRowCellTemplateControlByKey(e.KeyValue, (GridViewDataColumn)gridView.Columns["priv_det"], "ASPxGridView2");

        // The shared data source gets this row's page and the current role just before the nested
        // grid binds, so each nested grid shows its own page's privileges.
        SqlDataSource_priv.SelectParameters["page_id"].DefaultValue = e.KeyValue.ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        detailGridView.DataBind();

    }
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {
        ASPxVerticalGrid gridView = sender as ASPxVerticalGrid;
        // The master row key of the detail row that holds this vertical grid is stored in the
        // session as the page id.
        Session["page_id"] = ASPxGridView.GetDetailRowKeyValue(gridView).ToString();
        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
    }

    /// <summary>
    /// It applies the change through update_item and then cancels, so the data source does not run
    /// its own update.
    /// </summary>
    protected void ASPxGridView2_RecordUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string role_id = ASPxComboBox1.Value.ToString();
        string page_priv_id = e.Keys[0].ToString();
        ASPxGridView gridView = sender as ASPxGridView;
        int i = (int)e.NewValues["enable_"];

        update_item(role_id, page_priv_id, gridView, i);

        e.Cancel = true;
    }

    protected void btOK_Click(object sender, EventArgs e)
    {
        pcLogin.ShowOnPageLoad = false;
    }
    /// <summary>
    /// The "customsave" parameter inserts a role whose name has its single quotes doubled, then
    /// rebinds and sets cpRefresh for the client. "0" rebinds the grid for the current role.
    /// "refresh" rebinds the combo first, so a new role can be selected, and then rebinds the grid.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        if (e.Parameter == "customsave")
        {
            DB.fun ff = new DB.fun();
            ff.conn_string = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString; ;

            ff.excute_query_update_del(@"insert into roles(name) values('" + tbLogin.Text.Replace("'", "''") + "')");

            ASPxComboBox1.DataBind();
            ASPxGridView1.DataBind();
            // The active tab index is kept in the session for the next render.
            Session["role_tab_active"] = 1;
            pcLogin.ShowOnPageLoad = false;

            ASPxCallbackPanel1.JSProperties["cpRefresh"] = true;
        }
        else if (e.Parameter=="0")
        {
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
        }
        else if (e.Parameter == "refresh")
        {
            // The combo is rebound before its Value is read, so the privilege filter uses the role
            // that is selected after the rebind.
            ASPxComboBox1.DataBind();
            
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            // After the rebind the detail rows are collapsed. HtmlRowCreated expands each row by
            // key again as it is rendered.
            ASPxGridView1.CollapseAll();
            ASPxGridView1.CollapseAll();
        }
    }
    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        // Each row created during rendering has its detail row expanded, so every rendered page
        // row shows its privileges.
        ASPxGridView1.DetailRows.ExpandRowByKey(e.KeyValue);
    }
    /// <summary>
    /// It finds the nested control in the changed detail row, casts it to a vertical grid and binds
    /// it. If the control is missing or of another type, the null result throws.
    /// </summary>
    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
    {
        (ASPxGridView1.FindDetailRowTemplateControl(e.VisibleIndex, "ASPxGridView2") as ASPxVerticalGrid).DataBind();
    }
}
