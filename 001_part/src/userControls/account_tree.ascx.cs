/*
 * Edits a two-level account list in one grid: main accounts stored in account_tree and sub
 * accounts stored in customers, filtered by the company picked in ASPxComboBox1. The insert and
 * update handlers build SQL text, run it through the DB helper, rebind the grid and set e.Cancel
 * so the grid's own data source does not apply the change a second time. Each DataBinding refills
 * Session["SelectResult"] with the ids that have children, and DetailRowGetButtonVisibility reads
 * that list to hide expand buttons on leaf rows. CellEditorInitialize keeps the acc_no editor in a
 * field so that a "parent|kind" custom callback in the same request can fill it with a suggested
 * number.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Data;
using System.Collections;
using System.Data.OleDb;

public partial class userControls_account_tree : mohaseb.ControlBase
{
    /// <summary>
    /// Overwritten from the session on every request in Page_Load, so these defaults only last
    /// until the first session read.
    /// </summary>
    string comp_id = "0", user_id = "1";
    /// <summary>
    /// Null unless CellEditorInitialize ran for the acc_no column earlier in the same request;
    /// CustomCallback leaves the number untouched while it is null.
    /// </summary>
    ASPxTextBox acc_no_edit;
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();


        VerifyPermission(1);
        // Read on every request, including postbacks and callbacks, because page fields do not
        // survive between requests; a missing session key throws NullReferenceException here.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {
            reset_sessions_info();

                // New and Import show only when pageAdd is true and Edit only when pageEdit is
                // true; Delete is hidden on first load.
                VerifyPermission(1);
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")).ClientVisible = pageAdd;
					(ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import")).ClientVisible = pageAdd;
					(ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit")).ClientVisible = pageEdit;
					(ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = false;

            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // Binds the company list and selects its first entry, whose value then feeds the
            // customer inserts, updates and DoSelect.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;


            Page.Title = "دليل الحسابات";

        }
    }

    /// <summary>
    /// Doubles single quotes so the value fits inside a '...' SQL literal, e.g. O'Neil becomes
    /// O''Neil; null becomes an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    // A new main account's number: the parent's number followed by its children's count + 1, or by the first larger
    // count that no account has as its number yet (past nine children it can be another parent's child's number).
    internal static string new_account_id(int parent_id)
    {
        // Returns SQL text, not a number; the caller embeds it in an insert or a select. Example:
        // parent 12 with 3 children gives candidates 124, 125 and so on, and the smallest one not
        // already used as an id wins. The series has one more candidate than there are rows in the
        // table, so at least one candidate is always free.
        return "(select min(('" + parent_id + "'||k)::bigint) from (select count(*) c from account_tree where parent_id=" + parent_id + ") s,"
            + " generate_series(s.c+1, s.c+1+(select count(*) from account_tree)) k where ('" + parent_id + "'||k)::bigint not in (select id from account_tree))";
    }

    /// <summary>
    /// Builds one child level under reportsTo: customers of comp_id, shown with their id plus
    /// 1000000 (customer 5 shows as 1000005), and account_tree rows with the same parent. The union
    /// drops duplicate rows and orders the result by acc_id. Each call opens its own data source
    /// from the "connectionString" setting.
    /// </summary>
    public static DataView GetData(int reportsTo, object comp_id)
    {
        SqlDataSource SqlDataSource = new SqlDataSource();
        SqlDataSource.ConnectionString = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        SqlDataSource.ProviderName = ConfigurationManager.ConnectionStrings["connectionString"].ProviderName;

        SqlDataSource.SelectCommand = string.Format(@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id={1}

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", reportsTo, comp_id,reportsTo);
        return SqlDataSource.Select(DataSourceSelectArguments.Empty) as DataView;
    }




    /// <summary>
    /// acc_type "0" inserts a main account and "1" inserts a customer; any other value does nothing
    /// and leaves the grid's own insert running.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {

            DB.fun db = define_db();
            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());
            // The id comes from the new_account_id subquery inside this insert and is cast to
            // integer; p is always set to 1.
            string sql = "insert into account_tree(id,name,parent_id,p) values(" + new_account_id(parent_id) + "::integer,'" + sql_text(e.NewValues["acc_name"]) + "'," + parent_id + ",1)";

            // counted under a lock, so that accounts added at once take numbers of their own
            db.ExecuteTransaction("select pg_advisory_xact_lock(hashtext('account_tree'))", sql);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else if (e.NewValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();

            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());


            // The parent goes into acc_p_id, and the company comes from the combo box rather than
            // from the session comp_id.
            string sql = string.Format(@"insert into customers(name,gsm,address,email,acc_p_id,acc_no,comp_id,vat_no) 
             values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", sql_text(e.NewValues["acc_name"]),
            sql_text(e.NewValues["phone"]), sql_text(e.NewValues["address"]), sql_text(e.NewValues["email"]), sql_text(e.NewValues["parent_id"]), sql_text(e.NewValues["acc_no"]), sql_text(ASPxComboBox1.Value), sql_text(e.NewValues["vat_no"]));

            db.excute_query_update_del(sql);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
    }
    /// <summary>
    /// Detail rows are collapsed first. The branch is chosen by the old acc_type, so editing cannot
    /// move a row between the two tables.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();

        // The cast requires the grid key to be a boxed int; any other key type throws
        // InvalidCastException.
        int acc_id = (int)e.Keys[0];
        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());

            // Only the name of a main account changes, and rows with admin = 1 are left as they
            // are.
            string sql = string.Format("update account_tree set name='{0}' where id={1} and admin<>1", sql_text(e.NewValues["acc_name"]), acc_id);
            db.excute_query_update_del(sql);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else if (e.OldValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun db = define_db();

            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());


            object[] param= { sql_text(e.NewValues["acc_name"]),
            sql_text(e.NewValues["phone"]), sql_text(e.NewValues["address"]), sql_text(e.NewValues["email"]), sql_text(e.NewValues["parent_id"]),acc_id,sql_text(e.NewValues["acc_no"]),
            sql_text(e.NewValues["vat_no"]), sql_text(ASPxComboBox1.Value) };

            // The placeholders do not follow array order: {5} is acc_id matched against id_no, {6}
            // is acc_no, {7} is vat_no and {8} is the company. Only rows with id > 0 are updated.
            string sql = string.Format(@"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}',acc_no='{6}',vat_no='{7}' where id_no={5} and id>0 and comp_id='{8}'", param);

            db.excute_query_update_del(sql);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
    }


    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {

        // Throws if DoSelect has not yet stored SelectResult in this session; rows whose key is
        // missing from the list get no expand button.
        if (!((ArrayList)Session["SelectResult"]).Contains(e.KeyValue))
            e.ButtonState = GridViewDetailRowButtonState.Hidden;
    }



    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        DoSelect();
    }
    private void DoSelect()
    {
        // Collects the ids of accounts that have customers in the selected company or have child
        // accounts; union drops any id that appears in both.
        string sql = string.Format(@"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id='{0}'
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id", sql_text(ASPxComboBox1.Value));

        DB.fun db = define_db();
        ArrayList Selectedkeys = new ArrayList();
        DataTable dt = db.Get_Data(sql);
        foreach (DataRow dtRow in dt.Rows)
            Selectedkeys.Add(dtRow["id"]);
        Session["SelectResult"] = Selectedkeys;
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        // Focuses the name editor whenever the edit form opens, and keeps the acc_no editor so a
        // later callback in the same request can fill it.
        if (e.Column.FieldName == "acc_name")
            e.Editor.Focus();

        if (e.Column.FieldName == "acc_no")
            acc_no_edit = e.Editor as ASPxTextBox;

    }
    /// <summary>
    /// "0" rebinds and collapses detail rows. "-1" moves the selected company into SqlDataSource1
    /// and clears the focused row. "parent|kind" suggests an account number.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters == "0")
        {

            ASPxGridView1.DataBind();
            ASPxGridView1.DetailRows.CollapseAllRows();

        }
        else if (e.Parameters == "-1")
        {

            SqlDataSource1.SelectParameters["comp_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.FocusedRowIndex = -1;
        }
        else if (e.Parameters.Contains("|"))
        {
            string[] arr_values = e.Parameters.Split('|');
            if (acc_no_edit != null)
            {
                ASPxGridView1.DataBind();

                int parent_acc;
                // Works only with exactly two parts and an integer parent. For example, "12|0"
                // asks new_account_id for the next main number under 12, and "12|1" asks
                // get_acc_no with the session company.
                if (arr_values.Length == 2 && int.TryParse(arr_values[0], out parent_acc))
                {
                DB.fun db = define_db();
                    string sql_query = "";
                    if (arr_values[1]=="0")
                        sql_query= "select " + new_account_id(parent_acc);
                    else
                    sql_query = "select get_acc_no(" + arr_values[0] + "," + comp_id + ")";



                    // The single value returned by the query becomes the editor's text.
                    acc_no_edit.Text = db.excute_query(sql_query);

            }

        }


    }
    }



    /// <summary>
    /// PDF goes through the DB helper, XLS and XLSX go straight to the exporter, and Import leaves
    /// for the account import page.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, ASPxGridViewToolbarItemClickEventArgs e)
    {
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun db = new DB.fun();

                db.export_pdf(this, Exporter, "دليل الحسابات");


                break;

            case "ExportToXLS":

                Exporter.WriteXlsToResponse("دليل الحسابات");

                break;

            case "ExportToXLSX":

                Exporter.WriteXlsxToResponse("دليل الحسابات");

                break;

            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
        }

    }
    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {

    }


    /// <summary>
    /// Delete ends up hidden in every branch. The method returns before rebinding when the focused
    /// row yields no acc_type value.
    /// </summary>
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
        if (ASPxGridView1.FocusedRowIndex == -1)
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = false;
        var acc_type = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "acc_type" });
        if (acc_type == null) return;

        if (acc_type.ToString().Equals("0"))
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = false;
        else
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = false;

        ASPxGridView1.DataBind();
    }
}
