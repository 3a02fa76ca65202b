/*
 * Maintains a chart of accounts that combines account_tree rows (main accounts, acc_type 0) with
 * customer rows (sub-accounts, acc_type 1) for the company chosen in ASPxComboBox1. The combined
 * list is cached in Session["Nodes"] and served to a virtual tree view. The grid lists the
 * children of Session["parent_id"] through SqlDataSource1 parameters. Insert and update handlers
 * write SQL directly and then cancel the grid's own operation. Session["SelectResult"] holds ids
 * that have children, which decides where detail buttons appear, and a search combo lists the same
 * combined rows filtered by typed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;
using DevExpress.Web;

public partial class userControls_account_tree2 : mohaseb.ControlBase
{
    String comp_id = "0";
    String user_id = "1";
    /// <summary>
    /// Id of the account whose children the grid shows; refresh_gv_datasource reloads it from the
    /// session.
    /// </summary>
    String parent_id = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();

        VerifyPermission(1);

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        VerifyPermission(1);

        if (!IsPostBack)
        {
            reset_sessions_info();

            VerifyPermission(1);

            // Grid inserting and editing follow the pageAdd and pageEdit flags held by the base
            // class.
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;



            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();

         


            ASPxComboBox1.DataBind();
            // The first company must be selected before GetDataTable and populate_search_data run,
            // because both read ASPxComboBox1.Value.
            ASPxComboBox1.SelectedIndex = 0;
            Session["Nodes"] = GetDataTable();
            treeView.DataBind();
            treeView.ExpandAll();


            populate_search_data();

            Page.Title = "الحسابات";
        }

    }
    private void Page_LoadComplete(object sender, EventArgs e)
    {

    }
    protected void Page_Init(object sender, EventArgs e)
    {
        bool test = this.IsPostBack;

    }
    protected void treeView_VirtualModeCreateChildren(object source, TreeViewVirtualModeCreateChildrenEventArgs e)
    {
        List<TreeViewVirtualNode> list = new List<TreeViewVirtualNode>();
        // The root request has a null NodeName and is matched as "0", so rows whose ParentID is
        // "0" form the top level; a node named "12" gets every row whose ParentID is "12".
        DataTable table = Session["Nodes"] as DataTable;


        for (int i = 0; i < table.Rows.Count; i++)
        {
            string str = e.NodeName != null ? e.NodeName.ToString() : "0";

            if (table.Rows[i]["ParentID"].ToString() == str)
            {
                TreeViewVirtualNode node = new TreeViewVirtualNode(table.Rows[i]["ID"].ToString(), table.Rows[i]["Title"].ToString());
                list.Add(node);
                // A node stays a leaf unless some row names it as its parent; the inner scan stops
                // at the first such row.
                node.IsLeaf = true;
                for (int j = 0; j < table.Rows.Count; j++)
                    if (table.Rows[j]["ParentID"].ToString() == node.Name)
                    {
                        node.IsLeaf = false;
                        break;
                    }
            }
        }

        e.Children = list;
    }

    private static string sql_text(object value)
    {
        // Null becomes an empty string, and each single quote is doubled so the value can sit
        // inside a quoted SQL literal, for example O'Neil becomes O''Neil.
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    private static long sql_number(object value)
    {
        // Parses with invariant culture; a null value gives 0 and non-numeric text throws.
        return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private DataTable GetDataTable()
    {
        DataTable table1 = new DataTable();
        // Customers of the chosen company are keyed by acc_no under parent acc_p_id, and every
        // account_tree row is keyed by its id under parent_id. The lowercase aliases still match
        // the "ID", "Title" and "ParentID" lookups, because DataTable column names are resolved
        // case-insensitively.
        string select_str = string.Format(@"select a.acc_id id,a.acc_name title,a.parent_id parentid,a.id_no
from
(
select a.acc_no::text as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
	,a.acc_no id_no
from customers a
where a.comp_id={0}
union
select a.id::text,  a.id::text order_id
,id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
	,a.id
  from account_tree a  order by  order_id,order_id2 desc
	) as a",sql_number(ASPxComboBox1.Value));
        DB.fun db = define_db();
        table1 = db.Get_Data(select_str);
        return table1;
    }

    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {

        // The branch is chosen by acc_type: "0" adds a main account to account_tree, "1" adds a
        // customer; any other value writes nothing.
        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db1 = define_db();
            int parentid = int.Parse(e.NewValues["parent_id"].ToString());

            // numbered as the chart of accounts numbers a main account, under the same lock
            string sqlStrInsert1 = @"insert into account_tree(id,name,parent_id,p) values(" + userControls_account_tree.new_account_id(parentid) + @"::integer,'" + sql_text(e.NewValues["acc_name"]) + "'," + parentid + ",1)";

            // The advisory lock keyed on hashtext('account_tree') is taken in the same transaction
            // as the insert and is released when that transaction ends.
            db1.ExecuteTransaction("select pg_advisory_xact_lock(hashtext('account_tree'))", sqlStrInsert1);


            // The new row's parent becomes the grid's current level, so the grid reloads showing
            // the row just added.
            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();

            ASPxGridView1.CancelEdit();
            // The row has already been written, so cancelling stops the grid from inserting it a
            // second time through its data source.
            e.Cancel = true;
        }

        else if (e.NewValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();
            int parent_id_ = int.Parse(e.NewValues["parent_id"].ToString());

            object[] Param ={ sql_text(e.NewValues["acc_name"]), sql_text(e.NewValues["phone"]), sql_text(e.NewValues["address"]), sql_text(e.NewValues["email"]), parent_id_, sql_number(ASPxComboBox1.Value), sql_text(e.NewValues["vat_no"]) };

            // acc_no is produced by the database function get_acc_no from the parent and the
            // company; those two values are quoted in the column list but unquoted as function
            // arguments.
            string sqlStrInsert = string.Format(@"insert into customers(name,gsm,address,email,acc_p_id,comp_id,acc_no,vat_no) 
             values('{0}','{1}','{2}','{3}','{4}','{5}',(select get_acc_no({4},{5})) ,'{6}')", Param);



            db.excute_query_update_del(sqlStrInsert);


            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();

            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        // Sends the current parent id back to client script as cpParentValue.
        ASPxGridView1.JSProperties["cpParentValue"] = Session["parent_id"]; 
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();
        // The grid's first key must be an int, or this cast throws.
        int index_ = (int)e.Keys[0];


        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int parent_id_ = int.Parse(e.NewValues["parent_id"].ToString());

            // Only the name of a main account changes, and only when its admin flag is not 1; the
            // parent value that was entered is not written.
            string sqlStrUpdate = string.Format(@"update account_tree set name='{0}' where id={1} and admin<>1"
                , sql_text(e.NewValues["acc_name"]), index_);


            db.excute_query_update_del(sqlStrUpdate);

            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();

            ASPxGridView1.CancelEdit();
            e.Cancel = true;

        }

        else if (e.OldValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();
            int parent_id_ = int.Parse(e.NewValues["parent_id"].ToString());

            Object[] Param ={ sql_text(e.NewValues["acc_name"]),
                sql_text(e.NewValues["phone"]),sql_text(e.NewValues["address"]),sql_text(e.NewValues["email"]),
                parent_id_, index_,sql_text(e.NewValues["vat_no"]) };

            // For customers the grid key is matched against id_no, and only rows with a positive
            // id are updated.
            string sqlStrUpdate = string.Format(@"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}',vat_no='{6}' where id_no={5} and id>0", Param);


            db.excute_query_update_del(sqlStrUpdate);

            Session["parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();

            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        ASPxGridView1.JSProperties["cpParentValue"] = Session["parent_id"];
    }

    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        // SelectResult is filled by DoSelect during DataBinding, so binding must happen before
        // button visibility is evaluated.
        if (!(Session["SelectResult"] as ArrayList).Contains(e.KeyValue))
            e.ButtonState = GridViewDetailRowButtonState.Hidden;
    }

    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        DoSelect();
    }

    void DoSelect()
    {
        // Collects ids of accounts that have customers in the chosen company or that have child
        // accounts.
        string strSql = string.Format(@"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id={0}
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id",sql_number(ASPxComboBox1.Value));

        DB.fun db = define_db();
        ArrayList list_ids = new ArrayList();
        DataTable table = db.Get_Data(strSql);
        foreach (DataRow row in table.Rows)
            list_ids.Add(row["id"]);

        Session["SelectResult"] = list_ids;
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "acc_name")
            e.Editor.Focus();

        ASPxTextBox editor = e.Editor as ASPxTextBox;
        if (editor == null) return;
        // Every text box editor in the edit form gets the client handler editor_KeyDown.
        editor.ClientSideEvents.KeyDown = "editor_KeyDown";
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.ToString().Length > 0)
        {
            DB.fun Db = define_db();
            // The callback parameter is an account name, matched exactly. When the lookup yields
            // null the parent becomes "-1"; an empty parameter goes back to the root "0".
            string sqlstr = string.Format("select id from account_tree where name='{0}'", sql_text(e.Parameters));
            parent_id = Db.excute_query(sqlstr);
            if (parent_id == null)
                parent_id = "-1";

            Session["parent_id"] = parent_id;

        }
        else
            Session["parent_id"] = "0";


        refresh_gv_datasource();
        ASPxGridView1.DataBind();
    }
    private void refresh_gv_datasource()
    {
        if (Session["parent_id"] == null)
            parent_id = "0";
        else
            parent_id = Session["parent_id"].ToString();


        // Both query parameters receive the same parent id.
        SqlDataSource1.SelectParameters["acc_p_id"].DefaultValue = parent_id;
        SqlDataSource1.SelectParameters["parent_id"].DefaultValue = parent_id;


    }

    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        // Any non-empty parameter rebuilds the cached node table and redraws the whole tree from
        // it.
        if (e.Parameter.Length > 0)
        {
            Session["Nodes"] = GetDataTable();
            treeView.RefreshVirtualTree();
            treeView.DataBind();
            treeView.ExpandAll();
        }
    }

    protected void treeView_ExpandedChanging(object source, TreeViewNodeCancelEventArgs e)
    {

    }
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun Db = define_db();

        // The search text is matched anywhere in the concatenated id, name and parent name. In
        // PostgreSQL a null parent name makes the concatenation null, so such rows never match.
        string str = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from account_tree a  order by  order_id,order_id2 desc
) as a where (a.acc_id::text||a.acc_name||a.acc_parent) like '%{1}%'",sql_number(ASPxComboBox1.Value),sql_text(e.Filter));

        DataTable table = Db.Get_Data(str);
        ASPxComboBox2.DataSource = table;
        ASPxComboBox2.DataBind();
    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
    }
    protected void FilterMinLengthSpinEdit_ValueChanged(object sender, EventArgs e)
    {
        // Sets how many characters must be typed before the search combo requests filtered items.
        ASPxComboBox2.FilterMinLength = (int)((ASPxSpinEdit)sender).Number;
    }

    private void populate_search_data()
    {
        DB.fun Db = define_db();
        // The same combined list as the filtered search, without a filter, loaded once on the
        // first request.
        string select_str = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from account_tree b where b.id = a.parent_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from account_tree a  order by  order_id,order_id2 desc
) as a",sql_number(ASPxComboBox1.Value));

        DataTable table = Db.Get_Data(select_str);
        ASPxComboBox2.DataSource = table;
        ASPxComboBox2.DataBind();

    }
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // New rows default to the customer type and to the parent currently shown in the grid.
        e.NewValues["acc_type"] = 1;
        if (Session["parent_id"] != null)
            e.NewValues["parent_id"] = Session["parent_id"].ToString();
    }
    protected void ASPxGridView1_CommandButtonInitialize(object sender, DevExpress.Web.ASPxGridViewCommandButtonEventArgs e)
    {
        // Negative visible indexes are not data rows and are skipped; on data rows both branches
        // leave the delete button hidden.
        if (e.VisibleIndex >= 0)
        {
            Object obj = ASPxGridView1.GetRowValues(e.VisibleIndex, "acc_type");
            if (obj.ToString() == "1")
            {
                e.Column.ShowDeleteButton = false;
                return;
            }
            else
            {
                if (e.Column.ShowDeleteButton)
                    e.Column.ShowDeleteButton = false;
            }

        }
    }
}
