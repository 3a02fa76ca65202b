/*
 * Manages a per-company cost-center tree built from two tables: cc_account_tree rows (acc_type 0)
 * and cc_customers rows (acc_type 1). The tree is shown both as a virtual tree and as a grid
 * listing one parent's children. Every query takes the company from ASPxComboBox1 through
 * selected_comp_id. The tree reads a DataTable cached in Session["Nodes"], and the grid's parent
 * lives in Session["cc_parent_id"], which refresh_gv_datasource copies into SqlDataSource1 before
 * each bind. Grid inserts and updates run their own SQL and then cancel the grid's built-in write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.Data;

public partial class userControls_account_tree2_cc : mohaseb.ControlBase {

        String comp_id = "0";

        String user_id = "1";
        /// <summary>
        /// Parent id shared by the grid callback and refresh_gv_datasource; the tree handler
        /// declares a local of the same name that hides it.
        /// </summary>
        String parent_id = "0";
        protected void Page_Load(object sender, EventArgs e)
        {

            this.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            VerifyPermission(27);
            if (!IsPostBack)
            {
                this.reset_sessions_info();
                VerifyPermission(27);
                ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
                ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;

                comp_id = Session["comp_id"].ToString();
                user_id = Session["user_id"].ToString();

                ASPxComboBox1.DataBind();
                // Selecting the first company must come before GetDataTable and
                // populate_search_data, since both parse ASPxComboBox1.Value through
                // selected_comp_id.
                ASPxComboBox1.SelectedIndex = 0;
                // The node table is stored before treeView.DataBind, because binding asks
                // treeView_VirtualModeCreateChildren for root nodes and that handler reads this
                // session entry.
                Session["Nodes"] = GetDataTable();
                treeView.DataBind();
                treeView.ExpandAll();
                populate_search_data();
                Page.Title = "مراكز التكلفة";
            }
        }

        private void Page_LoadComplete(object sender, EventArgs e)
        {

        }
        protected void Page_Init(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds one tree level by scanning the whole cached table for rows whose ParentID equals
        /// the expanded node's name, or "0" for the root, whose NodeName is null. A child stays a
        /// leaf unless some row names it as parent. For rows (ID 5, parent 0) and (ID 7, parent 5),
        /// the root gets an expandable node 5, and expanding it gives leaf 7.
        /// </summary>
        protected void treeView_VirtualModeCreateChildren(object source, DevExpress.Web.TreeViewVirtualModeCreateChildrenEventArgs e)
        {
            List<TreeViewVirtualNode> children = new List<TreeViewVirtualNode>();
            
            DataTable tb = Session["Nodes"] as DataTable;
            for (int i = 0; i < tb.Rows.Count; i++)
            {

                String parent_id = e.NodeName != null ? e.NodeName.ToString() : "0";
                // DataTable column lookup falls back to a case-insensitive match, so "ParentID",
                // "ID" and "Title" find the lowercase columns parentid, id and title selected by
                // GetDataTable.
                if (tb.Rows[i]["ParentID"].ToString() == parent_id)
                {



                    TreeViewVirtualNode childNode = new TreeViewVirtualNode(tb.Rows[i]["ID"].ToString(), tb.Rows[i]["Title"].ToString());

                    children.Add(childNode);
                    childNode.IsLeaf = true;
                    for (int j = 0; j < tb.Rows.Count; j++)
                        if (tb.Rows[j]["ParentID"].ToString() == childNode.Name)
                        {
                            childNode.IsLeaf = false;
                            break;
                        }
                }
            }
            e.Children = children;
        }
        /// <summary>
        /// Customers take acc_no as id and acc_p_id as parent, tree rows their own id and
        /// parent_id; all are cast to text so the tree compares them as strings.
        /// </summary>
        DataTable GetDataTable()
        {
            DataTable dt = new DataTable();
            String q = String.Format(@"select a.acc_id id,a.acc_name title,a.parent_id parentid,a.id_no
from
(
select a.acc_no::text as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
(select b.name from cc_account_tree b where b.id = a.acc_p_id and a.comp_id=b.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
	,a.acc_no id_no
from cc_customers a
where a.comp_id={0}
union
select a.id::text,  a.id::text order_id
,id as acc_id, name as acc_name, parent_id::text,
(select b.name from cc_account_tree b where b.id = a.parent_id and a.comp_id=b.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
	,a.id
  from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
	) as a", selected_comp_id());

            DB.fun fu = define_db();
            dt = fu.Get_Data(q);
            return dt;
        }

        /// <summary>
        /// Throws if the company combo has no value or its value is not a whole number.
        /// </summary>
        private long selected_comp_id()
        {
            return long.Parse(ASPxComboBox1.Value.ToString());
        }

        /// <summary>
        /// acc_type "0" adds a cc_account_tree row numbered from its parent, and "1" adds a
        /// cc_customers row whose acc_no comes from get_acc_no_cc. Either way the parent becomes
        /// the grid's current parent.
        /// </summary>
        protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
        {
            if (e.NewValues["acc_type"].ToString().Equals("0"))
            {
                DB.fun fu = define_db();
                int acc_p_id = int.Parse(e.NewValues["parent_id"].ToString());
                // the group's number: the parent's followed by its children's count + 1, or by the first larger count that no
                // group of the company has as its number yet (past nine children it can be another parent's child's number),
                // counted under a lock so that groups added at once take numbers of their own
                String q1 = @"insert into cc_account_tree(id,name,parent_id,p,comp_id) values((select min(('"
                    +acc_p_id + @"'||k)::bigint) from (select count(*) c from cc_account_tree where comp_id=" +
                    selected_comp_id() + " and parent_id=" + acc_p_id + ") s, generate_series(s.c+1, s.c+1+(select count(*) from cc_account_tree where comp_id="
                    + selected_comp_id() + ")) k where ('" + acc_p_id + "'||k)::bigint not in (select id from cc_account_tree where comp_id=" + selected_comp_id()
                    + "))::integer,'" + Convert.ToString(e.NewValues["acc_name"]).Replace("'", "''") + "',"
                     +acc_p_id + ",1,'" + selected_comp_id() + "')";

                // The advisory lock runs first in the same transaction and is held until it ends,
                // so another insert taking it waits for this commit. Example: parent 12 with 3
                // children gets 124, or 125 if 124 is taken.
                fu.ExecuteTransaction("select pg_advisory_xact_lock(hashtext('cc_account_tree'))", q1);
                // Set before refresh_gv_datasource so the rebound grid lists the new row's
                // parent's children.
                Session["cc_parent_id"] = e.NewValues["parent_id"];
                refresh_gv_datasource();

                ASPxGridView1.DataBind();
                ASPxGridView1.CancelEdit();
                // Cancelling keeps the grid from running its data source's own insert after the
                // row was written above.
                e.Cancel = true;

            }
            else
                if (e.NewValues["acc_type"].ToString().Equals("1"))
                {
                    DB.fun fu = define_db();
                    int acc_p_id = int.Parse(e.NewValues["parent_id"].ToString());
                    // Only {0}, {4} and {5} appear in the text, so the three zeros fill indexes 1
                    // to 3 and the parent and company ids land at 4 and 5.
                    String q1 = string.Format(@"insert into cc_customers(name,acc_p_id,comp_id,acc_no) 
             values('{0}','{4}','{5}',(select get_acc_no_cc({4},{5})) )", 
                                                Convert.ToString(e.NewValues["acc_name"]).Replace("'", "''"), 0, 0, 0, acc_p_id, selected_comp_id());

                    fu.excute_query_update_del(q1);
                    Session["cc_parent_id"] = e.NewValues["parent_id"];

                    refresh_gv_datasource();

                    // Reloaded so later node expansions include the new account.
                    Session["Nodes"] = this.GetDataTable();

                    ASPxGridView1.CancelEdit();
                    e.Cancel = true;
                    
                }
            ASPxGridView1.JSProperties["cpParentValue"] = Session["cc_parent_id"];
            }
        /// <summary>
        /// Branches on the old acc_type. Tree rows are renamed only where admin is not 1; other
        /// rows are left unchanged without an error. Customer rows matched by id_no with id above 0
        /// get a new name and parent.
        /// </summary>
        protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            ASPxGridView1.DetailRows.CollapseAllRows();
            Int32 id = (Int32)e.Keys[0];
            if (e.OldValues["acc_type"].ToString().Equals("0"))
            {
                DB.fun fu = define_db();
                int acc_p_id = int.Parse(e.NewValues["parent_id"].ToString());
                String q1 = String.Format(@"update cc_account_tree set name='{0}' where id={1} and admin<>1
 and comp_id={2}", Convert.ToString(e.NewValues["acc_name"]).Replace("'", "''"), id, selected_comp_id());

                fu.excute_query_update_del(q1);
                Session["cc_parent_id"] = e.NewValues["parent_id"];

                refresh_gv_datasource();

                ASPxGridView1.DataBind();
                ASPxGridView1.CancelEdit();
                e.Cancel = true;
            }
            else
                if (e.OldValues["acc_type"].ToString().Equals("1"))
                {
                    DB.fun fu = define_db();
                    int acc_p_id = int.Parse(e.NewValues["parent_id"].ToString());
                    // Same filler pattern as the insert: the three zeros occupy indexes 1 to 3 so
                    // parent, key and company fill {4}, {5} and {6}.
                    String q1 = string.Format(@"update cc_customers set name='{0}'
            ,acc_p_id='{4}' where id_no={5} and id>0 and comp_id={6}", Convert.ToString(e.NewValues["acc_name"]).Replace("'", "''"), 0, 0, 0, acc_p_id, id, selected_comp_id());

                    fu.excute_query_update_del(q1);
                    Session["cc_parent_id"] = e.NewValues["parent_id"];
                    refresh_gv_datasource();
                    ASPxGridView1.DataBind();
                    ASPxGridView1.CancelEdit();
                    e.Cancel = true;


                }

            ASPxGridView1.JSProperties["cpParentValue"] = Session["cc_parent_id"];
        }

        /// <summary>
        /// Hides the detail button of rows whose key is absent from DoSelect's ids;
        /// ArrayList.Contains uses Equals, so the key and stored ids must share a boxed type.
        /// </summary>
        protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
        {
            // Relies on DoSelect having run during binding; with no list in the session the cast
            // gives null and the call throws.
            if (!((ArrayList)Session["SelectResult"]).Contains(e.KeyValue))
                e.ButtonState = GridViewDetailRowButtonState.Hidden;
        }

        protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
        {
            DoSelect();
        }

        /// <summary>
        /// Collects the company's cc_account_tree ids that have at least one customer or tree row
        /// as a child; the union drops duplicates.
        /// </summary>
        void DoSelect()
        {
            String q = String.Format(@"select  a.id from cc_account_tree a,cc_customers b 
        where a.id=b.acc_p_id and a.comp_id=b.comp_id  and b.comp_id={0}
        union select a.id from cc_account_tree a,cc_account_tree b where a.id=b.parent_id
 and a.comp_id=b.comp_id and a.comp_id={0}", selected_comp_id());
            DB.fun fu = define_db();
            ArrayList result = new ArrayList();
            DataTable dt = fu.Get_Data(q);
            foreach (DataRow row in dt.Rows)
                 result.Add( row["id"]);
            
            Session["SelectResult"] = result;
        }

        protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
        {
            if (e.Column.FieldName == "acc_name")
                e.Editor.Focus();

            ASPxTextBox eColor = e.Editor as ASPxTextBox;
            if (eColor == null) return;
            eColor.ClientSideEvents.KeyDown = "editor_KeyDown";
        }

        /// <summary>
        /// A non-empty parameter is read as a cc_account_tree name whose id becomes the grid's
        /// parent, and an unmatched name gives "-1". An empty parameter resets the parent to "0".
        /// </summary>
        protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
            if (e.Parameters.ToString().Length > 0)
            {
                DB.fun fun = define_db();
                string q =  string.Format(@"select id from cc_account_tree where name='{0}' and comp_id={1} ",  e.Parameters.ToString().Replace("'", "''"),
                    selected_comp_id()); 
                parent_id = fun.excute_query(q);
                if (parent_id == null)
                    parent_id = "-1";
                Session["cc_parent_id"] =parent_id;
            }
            else
                Session["cc_parent_id"] = "0";

            refresh_gv_datasource();
            ASPxGridView1.DataBind();

        }
        /// <summary>
        /// Copies the session parent into both select parameters, defaulting to "0"; it must run
        /// before DataBind so the select uses the new parent.
        /// </summary>
        private void refresh_gv_datasource()
        {
            if (Session["cc_parent_id"] == null)
                parent_id = "0";
            else
                parent_id = Session["cc_parent_id"].ToString();
            SqlDataSource1.SelectParameters["acc_p_id"].DefaultValue = parent_id;
            SqlDataSource1.SelectParameters["parent_id"].DefaultValue = parent_id;
        }
        /// <summary>
        /// Reloads the cached node table and rebuilds the tree only when the parameter is
        /// non-empty.
        /// </summary>
        protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
        {
            if (e.Parameter.Length > 0)
            {
                Session["Nodes"] = GetDataTable();
                // Drops the nodes already created so the expansions that follow read the reloaded
                // table.
                treeView.RefreshVirtualTree();
                treeView.DataBind();
                treeView.ExpandAll();
            }
        }
        protected void treeView_ExpandedChanging(object source, DevExpress.Web.TreeViewNodeCancelEventArgs e)
        {
        }
        /// <summary>
        /// Lists rows whose id, name and parent name joined together contain the typed text; a null
        /// filter counts as empty, and % or _ in it act as like wildcards.
        /// </summary>
        protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
        {
            DB.fun fun = define_db();
            string q = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from cc_account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from cc_customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from cc_account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
) as a where (a.acc_id::text||a.acc_name||a.acc_parent) like '%{1}%'", selected_comp_id(), (e.Filter ?? "").Replace("'", "''"));

            DataTable dt = fun.Get_Data(q);
            

            ASPxComboBox2.DataSource = dt;
            ASPxComboBox2.DataBind();


        }
        protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
        {
        }
        protected void FilterMinLengthSpinEdit_ValueChanged(object sender, EventArgs e)
        {
            ASPxComboBox2.FilterMinLength = (int)(sender as ASPxSpinEdit).Number;
        }

        private void populate_search_data() {

            DB.fun fun = define_db();
            string q = string.Format(@"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from cc_account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from cc_customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from cc_account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
) as a", selected_comp_id());

            DataTable dt = fun.Get_Data(q);

            ASPxComboBox2.DataSource = dt;
            ASPxComboBox2.DataBind();

        }
        /// <summary>
        /// A new grid row defaults to acc_type 1, a cc_customers row, under the session parent when
        /// one is set.
        /// </summary>
        protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
        {
            e.NewValues["acc_type"] =1;
            if (Session["cc_parent_id"] != null)
                e.NewValues["parent_id"] = Session["cc_parent_id"].ToString();
        }
    }
