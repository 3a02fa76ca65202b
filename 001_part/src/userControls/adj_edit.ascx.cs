/*
 * Edits an inventory adjustment document by staging its item rows in items_temp, keyed by the
 * session id and user, and copying them into bills and bill_transactions only when the document is
 * saved. On first load the control either copies an opened document's bill_transactions rows into
 * the staging table or clears the staging table and proposes the next document number. Grid edits
 * arrive through the batch update handler and touch only the staging rows. Button actions arrive
 * as string codes on the callback panel. The hidden field hf_opt "cbVal" holds 1 for a new
 * document and 2 for an opened one, and bill_save and bill_delete branch on it. The comp_id,
 * user_id and br_id fields must be filled by get_user_info before any SQL is built, and
 * item_qty_thread recomputes item balances after each change to the staged rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Web.Internal;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using mohaseb;






public partial class userControls_adj_edit : mohaseb.ControlBase
{
    /// <summary>
    /// These defaults are replaced from Session by get_user_info. Every SQL builder below reads
    /// these fields, so each request path that builds SQL calls get_user_info first.
    /// </summary>
    string comp_id = "0", user_id = "1", br_id = "0";

    /// <summary>
    /// Format string whose {0} must be filled with the company id through string.Format. It keeps
    /// only customers whose parent account id, read as text, does not start with 211, and the outer
    /// select exposes the aliased columns id, acc_id, doc_ref_no, acc_parent and phone.
    /// </summary>
    private string sql_search = "\r\n        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone\r\n        from(\r\n        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,\r\n                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,\r\n        a.email,a.address address\r\n                from customers a\r\n                where a.comp_id={0} and a.acc_p_id::text not like '211%'\r\n      \r\n        ) as a";

    /// <summary>
    /// Copies the company, user and branch ids from Session into the fields. A missing key makes
    /// ToString throw a NullReferenceException.
    /// </summary>
    void get_user_info()
    {
        // The base class refreshes the session values before they are read.
        base.reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// On every request this reloads the user info and checks the page permission. Only the first
    /// GET decides whether an opened or a new document is shown.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();

        VerifyPermission((int)mohaseb.permissions.Page_Adj);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission((int)mohaseb.permissions.Page_Adj);
            // When an id query string is present, adj_tr_id is blanked, so the check below takes
            // the new-document branch.
            if (Request.QueryString["id"] != null)
            {
                Session["adj_tr_id"] = "";
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
            }
            // An opened document: its saved rows are copied into the staging table, and the form
            // is bound to it through SqlDataSource1.
            if (Session["adj_tr_id"] != null && Session["adj_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["adj_tr_id"].ToString();

                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);

                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["adj_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();

                ASPxFormLayout1.DataBind();

                // With false the field values are kept and hide_controls sets cbVal to 2, which
                // marks the document as opened.
                reset_fields(false);
            }
            else
            {
                // New document: the staging rows are cleared, and reset_fields(true) proposes the
                // next document number.
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            // Runs after the staging table has been filled or cleared, so the balances are
            // computed from its current rows.
            item_qty_thread();

            // The date columns are shown only when system setting "25" is "1". Adjustment types 2
            // and 4 show e_date and types 1 and 3 show item_date. Nothing here hides a column
            // again.
            if (get_sys_conf("25") == "1")
            {//check if expire item


                if (ASPxRadioButtonList2.Value != null && (ASPxRadioButtonList2.Value.ToString() == "2" || ASPxRadioButtonList2.Value.ToString() == "4"))
                {
                    ASPxGridView1.Columns["e_date"].Visible = true;
                }
                else if (ASPxRadioButtonList2.Value != null && (ASPxRadioButtonList2.Value.ToString() == "1" || ASPxRadioButtonList2.Value.ToString() == "3"))
                    ASPxGridView1.Columns["item_date"].Visible = true;


            }

        }


    }

    /// <summary>
    /// This is set in Init on every request, so the unit combo column has its data source before
    /// the grid loads posted values.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {

        (ASPxGridView1.Columns["unit_id"] as GridViewDataComboBoxColumn).PropertiesComboBox.DataSource = SqlDataSource_units;
    }
    void item_qty_thread()
    {
        // The lambda stores any exception from the worker thread in error, so it can be rethrown
        // after Join on the request thread with its original stack.
        Exception error = null;
        var threadStart = new ThreadStart(() => { try { update_item_qty(); } catch (Exception ex) { error = ex; } });
        var thread = new Thread(threadStart);
        thread.Start();
        thread.Join(); // the thread reads Session and the controls, which are gone once the request has ended
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw(); // fails the request, not the process



    }
    /// <summary>
    /// Rebuilds the item calculation data and then the balances for the opened document, or for
    /// bill id 0 when no document is opened. The result goes to Session["item_balance"].
    /// </summary>
    void update_item_qty()
    {
        DB.fun db = define_db();

        db.recreate_items_calc();
        int bil_id = 0;
        bool update_bill_temps = false;
        // An empty or missing adj_tr_id leaves bil_id at 0. A non-numeric value makes int.Parse
        // throw.
        if (Session["adj_tr_id"] != null && Session["adj_tr_id"].ToString()!="") bil_id = int.Parse(Session["adj_tr_id"].ToString());

       // The branch comes from br_name.Value through int.Parse, so an empty branch selector throws
       // here. The last argument passes whether expiry checking (setting "25") is on.
       Session["item_balance"] = db.update_item_qty_balance(bil_id, 0, int.Parse((br_name.Value).ToString()), 1, false, update_bill_temps, Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");


    }

    /// <summary>
    /// show_edit is true for an opened document. Button visibility then follows the page
    /// permissions, and hf_opt "cbVal" records the mode that bill_save and bill_delete read later.
    /// </summary>
    public void hide_controls(bool show_edit)
    {
        // These first visibility values are always overwritten by the permission branch below.
        // Only UseSubmitBehavior = false keeps the buttons from posting the form.
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = show_edit;
        btn_print.ClientVisible = show_edit;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (show_edit) remarks.Focus();
        if (show_edit)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible = pageAdd;
        // 1 marks a new document and 2 an opened one. bill_save updates the bills row only when
        // the value is 2.
        if (!show_edit)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal. For example it's
    /// becomes it''s, and null becomes an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Returns the value as canonical integer text, or null when it does not parse.
    /// NumberStyles.Integer allows a sign and surrounding spaces, so " 42" gives "42", while "4.2"
    /// or "" give null. Callers treat null as a rejection.
    /// </summary>
    private static string sql_int(object value)
    {
        long n;
        if (long.TryParse(Convert.ToString(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
            return n.ToString(CultureInfo.InvariantCulture);
        return null;
    }

    /// <summary>
    /// Clears this session's staged rows for which check_user(user_id, current user) holds, so a
    /// new or reloaded document starts from an empty grid.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        string sql = string.Format("delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id,Session["session_id"]);
        db.excute_query_update_del(sql);

    }
    /// <summary>
    /// Only builds the SQL. It fills tr_p_temps remarks for this user, session and p_id equal to
    /// tr_id only where remarks are still empty, so text already stored is never replaced.
    /// </summary>
    private string update_p_remarks()
    {
        return string.Format(@"update tr_p_temps set remarks='" + sql_text(remarks.Text) + @"' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + "' ",user_id,Session["session_id"]);
    }
    /// <summary>
    /// Loads a saved document into staging. The price column receives cost_price + sls_u_price from
    /// bill_transactions, and the rows are stamped with this session and user so the grid's data
    /// source picks them up.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun db = define_db();
        string sql1 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

        // A tr_id that is not an integer becomes the SQL literal null, and bill_id=null matches no
        // row, so the staging table stays empty.
        string sql2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  ", sql_int(tr_id_) ?? "null", comp_id_, session_id,user_id_);
        // The delete and the copy are handed to ExecuteTransaction together, so the staging rows
        // are replaced in one call.
        db.ExecuteTransaction(new string[] { sql1, sql2 });

        db.insert_log("query=" + sql1 + "\n" + sql2);

    }
    /// <summary>
    /// With isNew true the session document id and the staged rows are cleared and the fields are
    /// blanked. An existing date and branch choice are kept, and only an empty one gets today's
    /// date or the user's branch.
    /// </summary>
    private void reset_fields(bool isNew)
    {

        if (isNew)
        {
            Session["adj_tr_id"] = "";
            reset_table();

        }

        // An opened document (isNew false) gets the edit buttons and cbVal 2. A new one gets the
        // add button and cbVal 1.
        hide_controls(!isNew);

        DB.fun db = define_db();

        h_comp_id.Text = comp_id;

        if (isNew)
        {
            
            date_.Value = (date_.Value == null ? System.DateTime.Now.Date : date_.Value);

            amount.Text = "";
            remarks.Text = "";
            tr_id.Text = "";
            br_name.Value = (br_name.Value == null ? br_id : br_name.Value);
        }
        if (doc_ref_no.Text.ToString().Length == 0) doc_ref_no.Focus();
        // The adjustment type is set only when the radio list is empty. A "t" query value is used
        // as-is and must parse as an int, otherwise 1 is used and tr_type is reset to the
        // adjustment type.
        if (ASPxRadioButtonList2.Value == null)
            if (Request.QueryString["t"] != null)
            {
                ASPxRadioButtonList2.Value = int.Parse(Request.QueryString["t"]);
                update_title();
            }
            else
            {
                ASPxRadioButtonList2.Value = 1;
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
            }
        // Only a new document gets a proposed number. An opened one keeps the number bound from
        // its bills row.
        if (isNew) set_doc_no(isNew);
    }
    /// <summary>
    /// Proposes max(bill_no2)+1 over this company's bills of the current tr_type. For example,
    /// stored numbers 7 and 12 give 13, and no bills at all give a null or empty result, which
    /// becomes "1".
    /// </summary>
    private void set_doc_no(bool force_update)
    {

        DB.fun db = define_db();

        string res = db.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}", comp_id, Session["tr_type"].ToString()));
        doc_ref_no.Text = (res == null || res.Length == 0 ? "1" : res);
        // tr_id is overwritten only when it is empty or force_update is set, so an opened
        // document's id survives a plain refresh.
        if (tr_id.Text.Length == 0 || force_update) tr_id.Text = (res == null || res.Length == 0 ? "1" : res);



    }
    /// <summary>
    /// Stages one grid row. It returns 0 without touching the database when a required value is
    /// missing or item_id is not an integer.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;
        DB.fun db = define_db();
        string[] my_info = new string[31];
        my_info[0] = sql_int(NewValues["item_id"]);
        if (my_info[0] == null) return 0;
        // unit_id holds a unit name, because the SQL resolves it with select id from units where
        // name=..., and the same name feeds the unit factor and price lookups.
        my_info[1] = sql_text(NewValues["unit_id"]);
        // Quantity and price are stored as absolute values, so "-5" becomes "5". double.Parse uses
        // the current culture and throws on text that is not numeric.
        my_info[2] = Math.Abs(double.Parse(NewValues["qty"].ToString())).ToString();//qty
        my_info[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString())).ToString();//item_price
        my_info[4] = sql_text(NewValues["remark"]);//remark
        my_info[7] = comp_id;
        my_info[10] = user_id;
        my_info[11] = Session["session_id"].ToString();
        my_info[12] = "0";//isNew

        // Adjustment types 2 and 4 take the date from e_date and types 1 and 3 from item_date.
        // Either date becomes date('yyyy-MM-dd'), or SQL null when it is blank.
        if (ASPxRadioButtonList2.Value.ToString() == "2" || ASPxRadioButtonList2.Value.ToString() == "4")
            my_info[13] = (NewValues["e_date"] != null && NewValues["e_date"].ToString().Length != 0 ? "date('" + Convert.ToDateTime(NewValues["e_date"]).ToString("yyyy-MM-dd") + "')" : "null");
        else if (ASPxRadioButtonList2.Value.ToString() == "1" || ASPxRadioButtonList2.Value.ToString() == "3")
            my_info[13] = (NewValues["item_date"] != null && NewValues["item_date"].ToString().Length != 0 ? "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')" : "null");
        // The indexes in my_info match the placeholders: {0} item, {1} unit name, {2} quantity
        // (written to qty, qty_t and qty_pr), {3} entered price passed to get_item_base_price, {4}
        // remark, {10} user, {11} session, {12} currency 0 and {13} date.
        string sql = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,e_date,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{13},
{10},'{11}')", my_info);

        return db.excute_query_update_del(sql);
    }

    /// <summary>
    /// Like insert_row, but {16} carries the grid key, which is matched against no_, and {17} the
    /// date. The match is also limited to this session and user.
    /// </summary>
    int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {

        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;
        DB.fun db = define_db();
        string[] my_info = new string[40];
        my_info[0] = sql_int(NewValues["item_id"]);
        if (my_info[0] == null) return 0;
        my_info[1] = sql_text(NewValues["unit_id"]);
        my_info[2] = Math.Abs(double.Parse(NewValues["qty"].ToString())).ToString();//qty
        my_info[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString())).ToString();//item_price
        my_info[4] = sql_text(NewValues["remark"]);//remark
        my_info[7] = comp_id;
        my_info[10] = user_id;
        my_info[11] = Session["session_id"].ToString();
        my_info[12] = "0";//isNew
        my_info[16] = sql_text(Keys["id"]);

        if (ASPxRadioButtonList2.Value.ToString() == "2" || ASPxRadioButtonList2.Value.ToString() == "4")
            my_info[17] = (NewValues["e_date"] != null && NewValues["e_date"].ToString().Length != 0 ? "date('" + Convert.ToDateTime(NewValues["e_date"]).ToString("yyyy-MM-dd") + "')" : "null");
        else if (ASPxRadioButtonList2.Value.ToString() == "1" || ASPxRadioButtonList2.Value.ToString() == "3")
            my_info[17] = (NewValues["item_date"] != null && NewValues["item_date"].ToString().Length != 0 ? "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')" : "null");

        string sql = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12}
,e_date={17}
,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", my_info);
        string tr_p_sql = update_p_remarks();
        int x = db.excute_query_update_del(sql);
        // The document remarks are copied into tr_p_temps only when at least one staged row was
        // updated.
        if (x > 0) db.excute_query_update_del(tr_p_sql);
        return x;
    }


    /// <summary>
    /// Deletes one staged row by its no_ key, limited to this session and user. NewValues is not
    /// read, and a missing key returns 0.
    /// </summary>
    int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null) return 0;

        DB.fun db = define_db();

        string[] my_info = new string[13];


        my_info[10] = user_id;//user_id
        my_info[11] = Session["session_id"].ToString();//session_id
        my_info[12] = sql_text(Keys["id"]);//old_id



        string sql = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", my_info);

        return db.excute_query_update_del(sql);
    }


    void refresh_gv()
    {

        ASPxGridView1.DataBind();
    }
    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {
    }


    public void ListnerMethod(string message
        )
    {
        btn_add.Text = "focus";

    }
    /// <summary>
    /// Depth-first search: it tries parent.FindControl first, then recurses into each child in
    /// order and returns the first match. It returns null when nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control found = parent.FindControl(id);

        if (found == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                found = FindControlDeep(parent.Controls[i], id);
                if (found != null)
                {
                    break;
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Opens the add-account popup inside the nested add_account control, prefilled with the typed
    /// name and the company id in hf_comp_id "cpVal". The control path is fixed, so a missing
    /// control along it ends in a NullReferenceException.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;

        ASPxCallbackPanel ASPxCallbackPanel2 = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel pnl = pp.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = pnl.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = pnl.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = pnl.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);


        pp.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Same popup steps as add_account_screen, run on the add_item control. It is called when a
    /// typed item is not found.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;

        ASPxCallbackPanel ASPxCallbackPanel2 = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel pnl = pp.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = pnl.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = pnl.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = pnl.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);


        pp.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }
   
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {

        refresh_gv();
    }
  
    /// <summary>
    /// A null tr_type or "1" selects the first caption pair. Any other value resets tr_type to the
    /// adjustment type and selects the second pair.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
        {
            Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";

            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";
        }

    }
    private void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db();
    }
    /// <summary>
    /// Saves the staged rows as a document. It redirects when check_lisence fails and does nothing
    /// for an empty grid. The vals indexes line up with the placeholders of the SQL strings below,
    /// and vals[18] (the branch) must be an integer, otherwise the client gets cp_error.
    /// </summary>
    private void bill_save()
    {
        DB.fun db = define_db();
        if (!db.check_lisence()) { DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx"); return; }

        if (ASPxGridView1.VisibleRowCount == 0) return;
        
        bool isNew = (this.hf_opt.Get("cbVal").ToString() == "1");
        string[] vals = new string[30];
        vals[0] = tr_id.Text;
        vals[1] = GetTotalSummaryValue_total().ToString();
        vals[2] = sql_text(remarks.Text);
        vals[3] = sql_text(doc_ref_no.Text);
        vals[4] = sql_text(date_.Text);
        vals[6] = (int.Parse(ASPxRadioButtonList2.Value.ToString())).ToString();
        vals[8] = Session["session_id"].ToString();
        vals[9] = user_id;
        vals[10] = comp_id;
        vals[11] = user_id;
        vals[12] = Session["tr_type"].ToString();
        // vals[13] holds the absolute tax sum (C2_Sum). vals[1] holds the net total from
        // GetTotalSummaryValue_total.
        vals[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString())).ToString();


        vals[17] = "0";//curr_id
        vals[18] = sql_int(br_name.Value);//br_id
        vals[20] = "0";
        int res = 0;
        if (vals[18] == null)
        {
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;
            return;
        }
        // Mode 2 with a session document id updates that bills row in place, deletes its old
        // transactions and re-inserts them from staging.
        if (this.hf_opt.Get("cbVal").ToString() == "2" && Session["adj_tr_id"] != null && (Session["adj_tr_id"].ToString() != "" ))
        {
            vals[21] = sql_int(Session["adj_tr_id"]);
            if (vals[21] == null)
            {
                ASPxCallbackPanel1.JSProperties["cp_error"] = true;
                return;
            }
            string sql = string.Format(@"update bills set date_=date('{4}')
,amount={1},tran_status=2,adj_id={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
bill_no={20} ,user_id={9},comp_id={10}
where id={21}", vals);
            string sql2 = string.Format(@"delete from bill_transactions where bill_id={21}", vals);
            string sql3 = "";

            // Transactions are re-inserted only when Session tr_type is "4". For other types sql3
            // stays empty.
            if (Session["tr_type"].ToString() == "4")
                sql3 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", vals);


            // Without edit permission nothing runs, res stays 0 and the client receives cp_error.
            if (pageEdit)
                res = db.ExecuteTransaction(new string[] { sql
                    , sql2 
                    ,sql3
                    });
        }
        else
        {
            // A new document requires add permission. Otherwise the user is sent to the login
            // page.
            if (!pageAdd)
            {
                redirect_login();

                return;
            }

            // The bills id comes from next_id('bills') and not from tr_id.Text, which only shows
            // the proposed document number.
            vals[21] = db.excute_query("select next_id('bills')");
            string sql = string.Format(@"insert into bills(id,tr_type,date_,amount,tran_status,
adj_id,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id,r_user_id) 
values({21},{12},date('{4}'),{1}
,'2',{6},0,'{3}','{2}',{17},{18},
{20},{10},{11},{11})", vals);
            string sql2 = "";

            if (Session["tr_type"].ToString() == "4")
                sql2 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", vals);
            

            res = db.ExecuteTransaction(new string[] { sql, sql2});

        }
        // After a successful save the form is reset to a new document, so the staging rows are
        // cleared, a new number is proposed and the balances are recomputed.
        if (res > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
            item_qty_thread();
        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // The redirect to prevPage runs whether or not the save succeeded.
        if (Context.Items["prevPage"] != null) DevExpress.Web.ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }

    private void bill_delete()
    {

        DB.fun db = define_db();
         if (!db.check_lisence()) { DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx"); return; }

        // a new document's number box holds the next document number, not a saved one: only an opened document (opt 2) is deleted
        if (ASPxGridView1.VisibleRowCount == 0 || hf_opt.Get("cbVal").ToString() != "2") return;

        // Without delete permission the user is sent to the login page.
        if (!pageDelete)
        {
            redirect_login();

            return;
        }

        string[] vals = new string[11];
        vals[0] = sql_int(tr_id.Text);
        if (vals[0] == null) return;
        vals[1] = GetTotalSummaryValue().ToString();
        vals[2] = remarks.Text;
        vals[3] = doc_ref_no.Text;
        vals[4] = date_.Text;
        vals[5] = "-3";
        vals[6] = Session["tr_type"].ToString();
        vals[8] = Session["session_id"].ToString();
        vals[9] = user_id;
        vals[10] = comp_id;

        // The transaction delete uses ? parameters in the order id, company, tr_type, user, and it
        // touches only bills that pass the same company, type and check_user test as the bills
        // delete below.
        object[] sql2 = { @"delete from bill_transactions 
where bill_id in (select id from bills where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", vals[0], vals[10], vals[6], vals[9] };
        string sql = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", vals);

        // The parameterized transaction delete and the formatted bills delete go to execute_params
        // together. Only a positive result resets the form.
        int res = db.execute_params(sql2, new object[] { sql });

        if (res > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }


    private void restore_fund_name()
    {
        if (hf.Contains("cbVal"))
        {
            object fund_name_id = hf.Get("cbVal");


        }
    }
    /// <summary>
    /// Dispatches on the callback parameter. "-200" shows the edit buttons, "-300" refreshes the
    /// fields, "-400" switches the date columns, "1" saves, "-1" deletes, "2" to "4" update the
    /// total, "5" goes to printing and "7" recomputes balances. Any other non-numeric text is
    /// treated as an item name. Other numbers do nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {

        restore_fund_name();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
                return;


            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;


            }
            else if (e.Parameter.ToString() == "-400")
            {

                // Unlike Page_Load, this hides the date column that does not apply to the
                // adjustment type. It does so only when expiry checking is on.
                if (!(get_sys_conf("25") == "1"))//not check expire dt
                {
                    return;
                }
                if (ASPxRadioButtonList2.Value != null && (ASPxRadioButtonList2.Value.ToString() == "2" || ASPxRadioButtonList2.Value.ToString() == "4"))
                {
                    ASPxGridView1.Columns["e_date"].Visible = true;
                    ASPxGridView1.Columns["item_date"].Visible = false;
                }
                else if (ASPxRadioButtonList2.Value != null && (ASPxRadioButtonList2.Value.ToString() == "1" || ASPxRadioButtonList2.Value.ToString() == "3"))
                {
                    ASPxGridView1.Columns["item_date"].Visible = true;
                    ASPxGridView1.Columns["e_date"].Visible = false;
                }

                return;


            }
            else if (e.Parameter.ToString().Equals("1"))
            {
                bill_save();
            }
            else if (e.Parameter.ToString().Equals("-1"))
            {
                bill_delete();
            }
            else if (e.Parameter.ToString().Equals("2"))
            {
                update_doc_total(false);
            }

            else if (e.Parameter.ToString().Equals("3"))
            {
                if (hf.Get("cbVal") == null)
                {
                    return;
                }

                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("4"))
            {
                
                bool isNew = (ASPxRadioButtonList2.Value.ToString() == "1");
                // set_doc_no(true) also overwrites tr_id with the proposed number.
                set_doc_no(true);
                update_doc_total(true);
            }
            else if (e.Parameter.ToString().Equals("5"))
            {
                // The print page reads the document id from Session, so it is stored before the
                // client is told through cp_redirect to navigate.
                Session["adj_tr_id"] = tr_id.Text;
                Session["tr_type"] = (int)mohaseb.tran_type.inv_adj;
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_adj.aspx";
            }
            else if (e.Parameter.ToString().Equals("7"))
            {
                item_qty_thread();
            }
            else if (!is_number(e.Parameter.ToString()))
            {

                // A typed item name that check_item_exist reports as 0 for this company opens the
                // add-item popup prefilled with that text.
                if (check_item_exist(e.Parameter.ToString(),comp_id) == 0) add_item_screen(e.Parameter.ToString());
            }
        }
    }

    protected void account_money_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {
    }

    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    /// <summary>
    /// Applies the grid's whole batch to the staging table and sets e.Handled, so the grid does not
    /// write to its data source itself. get_user_info runs first because the id fields hold their
    /// defaults on a callback.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();

        restore_fund_name();
        DB.fun db = define_db();

        ASPxGridView grid = sender as ASPxGridView;

        foreach (var args in e.DeleteValues)
            delete_row(args.Values, args.Keys);


        // Deletions have already been applied at this point. A batch flagged by RowValidating
        // (cpHasErrors) skips only the inserts and updates.
        if (grid.JSProperties.ContainsKey("cpHasErrors") && (bool)grid.JSProperties["cpHasErrors"]) { e.Handled = true; return; }

        foreach (var args in e.InsertValues)
            insert_row(args.NewValues);

        foreach (var args in e.UpdateValues)
            update_row(args.NewValues, args.Keys);

        e.Handled = true;
        // Balances are recomputed once after the whole batch, not per row.
        item_qty_thread();
    }
  
    protected void OnInit_unit(object sender, EventArgs e)
    {
   
    }
    /// <summary>
    /// Values that are not integers are ignored. Otherwise the combo box rebinds, so its data
    /// source can supply the requested item.
    /// </summary>
    protected void OnItemRequestedByValue(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e)
    {
        int id_value;
        if (e.Value == null || !Int32.TryParse(e.Value.ToString(), out id_value))
            return;

        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }

    /// <summary>
    /// Serves the unit combo box in two modes. A numeric h_item_id loads that item's units. A
    /// "-1|item|unit" string in hf "cpVal" returns a price in cpPrice and a quantity in cpQty to
    /// the client.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, DevExpress.Web.ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;

        int item_id = GetCurrentCountry();
        string param = GetCurrentParam();
        if (item_id != -1)
        {
            // The item id is used once and then replaced by "-1", so the next request falls back
            // to the cpVal mode.
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
             
        }
        else if (param.Length > 0 && param.Contains("|"))
        {
            var param_values = param.Split(new char[] { '|' });
            // For example, "-1|15|box" splits into "-1", "15" and "box". The second and third
            // parts become the first and last arguments of get_item_price, and cpQty is always 10.
            if (param_values[0] == "-1" && param_values.Length > 2)//set item units
            {
                DB.fun db = define_db();
                Session["r_tr_id"] = "0";
                double price_ = db.get_item_price(param_values[1],
                    "0", int.Parse(Session["tr_type"].ToString()), false,
                   Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()),
                    param_values[2]);
                double qty_ = 10;

                comboBox.JSProperties["cpPrice"] = price_;
                comboBox.JSProperties["cpQty"] = qty_;
            }
        }


    }
    /// <summary>
    /// Returns h_item_id "cbVal" as an int when is_number accepts it, else -1. -1 also means no
    /// item was requested.
    /// </summary>
    int GetCurrentCountry()
    {
        object id = null;
        if (h_item_id.TryGet("cbVal", out id))
        {
            if (is_number(id.ToString()))
                return System.Convert.ToInt32(id);
            else
                return -1;
        }
        else
        {
            return -1;
        }
    }
    /// <summary>
    /// Returns hf "cpVal" as text, or "" when it is absent.
    /// </summary>
    string GetCurrentParam()
    {
        object param = null;
        if (hf.TryGet("cpVal", out param))
            return param.ToString();
        else
        {
            return "";
        }
    }
  
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {

        e.NewValues["br_id"] = br_id;
    }
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);

    }
    /// <summary>
    /// Marks each missing required column with "*Required" and stops there. A non-numeric item_id
    /// is then reported as not found, and cpHasErrors (read by the batch update), cpAddAccount and
    /// cpCusName are set for the client.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {

        DB.fun db = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");

        bool is_all_required = true;
        foreach (GridViewColumn col in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = col as GridViewDataColumn;
            if (dataColumn == null || !col_names.Contains(dataColumn.FieldName)) continue;
            if (e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                is_all_required = false;
            }
        }
        if (!is_all_required) return;

        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null) return;

        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }
    }





    /// <summary>
    /// Keeps the first error recorded for a column, so later checks cannot replace it.
    /// </summary>
    private void AddError(Dictionary<DevExpress.Web.GridViewColumn, string> errors, DevExpress.Web.GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    /// <summary>
    /// Refilled on every validation call with the required field names.
    /// </summary>
    private List<string> col_names = new List<string>();
  
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }
   
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {

    }
   
    /// <summary>
    /// Net = adjusted C1 + |C2| - round(C3). For example C1=100, C2=15, C3=4.6 gives 100+15-5=110.
    /// C2=-15 gives 100-15+15-5=95, so a negative C2 cancels out.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] vals = new string[3];
        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();

   
            // The sums are round-tripped through ToString and double.Parse, both of which use the
            // current culture.
            return (double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1])) : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1])) - Math.Round(double.Parse(vals[2]));
    }
    /// <summary>
    /// Builds the label text with total, tax and discount lines. A line is left out when its sum's
    /// text is exactly "0", while the net line always appears and uses the same formula as
    /// GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object t = Resources.Resource.total;
        string[] vals = new string[3];
        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();

        if (vals[0] != "0") t += "= " + (double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1])) : double.Parse(vals[0]));
        if (vals[1] != "0") t += "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(vals[1]));
        if (vals[2] != "0") t += "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(vals[2]));
        t += "\n" + Resources.Resource.net + "  =  " + ((double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1])) : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1])) - Math.Round(double.Parse(vals[2])));
        return t;
    }
    /// <summary>
    /// Each of the three sum helpers finds its grid summary by Tag, and First throws when the tag
    /// is missing. C1 and C3 are returned as absolute values and C2 keeps its sign.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem summary =
            ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");

        return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(summary).ToString()));
    }
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem summary =
           ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return Double.Parse(ASPxGridView1.GetTotalSummaryValue(summary).ToString());
    }
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem summary =
          ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(Double.Parse(ASPxGridView1.GetTotalSummaryValue(summary).ToString()));
    }

    protected void btnAdd_Load(object sender, EventArgs e)
    {
        // Make the button "Add" visible when no row is being inserted
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }
    protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {
       

    }
    
    protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {

        bool isNewRowEditing = ASPxGridView1.IsNewRowEditing;

    }
    /// <summary>
    /// The amount must equal the computed total's text exactly. For example, a total of 110 is
    /// written as "110", so a typed "110.0" is rejected and the error shows "*110".
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string sum_val = GetTotalSummaryValue_total().ToString();
        if (sum_val.Length == 0)
        {
            e.IsValid = true; return;
        }
        if (!amount.Text.Equals(sum_val))
        {
            e.IsValid = false;
            e.ErrorText = "*" + sum_val;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0) amount.Text = sum_val;
        }
    }
    protected void amount_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {
    }
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// The fund_name item shows its bound value as hyperlink text with an empty NavigateUrl.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink htx = e.LayoutItem.GetNestedControl() as ASPxHyperLink;

            htx.Text = e.NestedControlValue.ToString();
            htx.NavigateUrl = "";
        }
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
    }
    /// <summary>
    /// Price, quantity and row total cells are shown through format_number. Other columns keep the
    /// grid's default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" ||
           e.Column.FieldName == "item_total" )
            e.DisplayText = format_number(e.Value);
      
       
    }
}
