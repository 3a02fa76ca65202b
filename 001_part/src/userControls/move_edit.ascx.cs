/*
 * Provides the edit form for a stock transfer document between branches, which Session["tr_type"]
 * keeps at 3. Grid edits go only to a scratch table, items_temp, keyed by session and user. Saving
 * copies those rows into bills and bill_transactions in one transaction. Page_Load either loads a
 * saved document's lines into the scratch table (when Session["move_tr_id"] holds an id) or clears
 * it and prepares the next document number. Later work arrives through
 * ASPxCallbackPanel1_Callback, whose parameter codes pick save, delete, print or branch change.
 * The hidden field value hf_opt "cbVal" ("1" new, "2" opened) tells save and delete which mode the
 * form is in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.Data;
using DevExpress.Data;
using DevExpress.Web;


public partial class userControls_move_edit : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults only; get_user_info overwrites all three from Session at the start of every
    /// request.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// Calls the base reset_sessions_info before reading, so the three Session keys must be set by
    /// then; a missing key makes ToString throw.
    /// </summary>
    void get_user_info()
    {

        base.reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();


    }
    /// <summary>
    /// The user fields and the permission check run on every request, callbacks included, so each
    /// handler below can rely on comp_id, user_id and br_id.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        get_user_info();
        
        VerifyPermission(6);

        if (!IsPostBack)
        {
            get_user_info();

            VerifyPermission(6);

            // Any request carrying an id query value clears move_tr_id, so the branch below opens
            // a blank new document.
            if (Request.QueryString["id"] != null)
            {
                Session["move_tr_id"] = "";
                Session["tr_type"] = 3;
            }

            // A non-empty move_tr_id means an existing document is opened. Its lines are copied
            // into items_temp before the form binds, so the grid reads them.
            if (Session["move_tr_id"] != null && Session["move_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["move_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(),comp_id,user_id,tr_id.Text);

                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["move_tr_id"].ToString()
                    ;
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                // With false, hide_controls(true) sets cbVal to "2", so a later save updates this
                // document instead of inserting one.
                reset_fields(false);
            }
            else
            {
                // New document: the scratch rows are cleared, and reset_fields(true) sets cbVal
                // "1" and fills the next document number.
                Session["tr_type"] = 3;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            // Runs after br_name is bound, because update_item_qty parses br_name.Value as the
            // branch id.
            item_qty_thread();
            Page.Title = "تحويل مخزني";

            // System setting "25" equal to "1" shows the item_date column; the same flag is passed
            // to the balance calculation.
            if(get_sys_conf("25") == "1") ASPxGridView1.Columns["item_date"].Visible = true;

        }
    }

    /// <summary>
    /// Runs update_item_qty on a worker thread, but Join blocks the request until the thread ends,
    /// so the work stays synchronous. Any exception is kept and rethrown here with its original
    /// stack trace.
    /// </summary>
    void item_qty_thread()
    {
        Exception error = null;
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(() => { try { update_item_qty(); } catch (Exception ex) { error = ex; } });

        System.Threading.Thread childThread = new System.Threading.Thread(childref);

        childThread.Start();
        childThread.Join(); // the thread reads Session and the controls, which are gone once the request has ended
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw(); // fails the request, not the process
    }

    /// <summary>
    /// Uses bill id 0 for a new document, otherwise the opened document's id. The result goes to
    /// Session["item_balance"]. br_name must hold an integer, or int.Parse throws.
    /// </summary>
    void update_item_qty()
    {
        DB.fun d = define_db();

        int tr_id_ = 0;

        bool sub_store = false;

        if (Session["move_tr_id"] != null && Session["move_tr_id"].ToString() != "")
            tr_id_ = int.Parse(Session["move_tr_id"].ToString());

        Session["item_balance"] = d.update_item_qty_balance(tr_id_, 0, int.Parse(br_name.Value.ToString()), 1, false, sub_store
            , Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");
    }
    /// <summary>
    /// b is true when an existing document is open. In that case the edit, delete and print buttons
    /// follow the page permission flags; otherwise only add is shown, by pageAdd. cbVal records the
    /// mode that bill_save and bill_delete read.
    /// </summary>
    public void hide_controls(bool b)
    {

        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;

        // With submit behaviour off, a click does not post the form on its own; the buttons act
        // through client script and callbacks.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;

        if (b)
            remarks.Focus();

        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;

        }
        else
            btn_add.ClientVisible = pageAdd;


        if (!b)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");

    }
    /// <summary>
    /// Clears this session's scratch rows, limited by the check_user database function applied to
    /// the current user.
    /// </summary>
    void reset_table()
    {

        DB.fun d = define_db();

        string del_q = string.Format("delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        d.excute_query_update_del(del_q);



    }
    /// <summary>
    /// Rebuilds the scratch table from a saved document's lines. The parameters are bound in order
    /// to the ? marks (tr_id_, then comp_id_), so a bill from another company copies nothing. The
    /// scratch price column receives cost_price plus sls_u_price.
    /// </summary>
    void get_temp_TRS(string session_id,string comp_id_,string user_id_,string tr_id_)
    {

        reset_table();
        
        DB.fun d = define_db();

        // Validates the id as a number; text such as "12a" throws FormatException here before any
        // SQL runs.
        tr_id_ = sql_number(tr_id_);

        string del_q = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

        string q = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,'{2}','{3}'
             from bill_transactions 
where bill_id in (select id from bills where id=?::numeric and comp_id=?::int)  ", tr_id_, comp_id_, session_id, user_id_);

        // Each array is one statement: its first element is the SQL, and the rest are the values
        // for its ? marks, in order.
        d.execute_params(new object[] { del_q }, new object[] { q, tr_id_, comp_id_ });

        d.insert_log("query=" + del_q + "\n" + q);

    }
    /// <summary>
    /// isNew true starts a blank document: it clears move_tr_id and the scratch rows, resets the
    /// fields and takes a new number. False keeps the bound values and only switches the buttons to
    /// edit mode.
    /// </summary>
    void reset_fields(bool isNew)
    {

        if (isNew)
        {

            Session["move_tr_id"] = "";
            reset_table();
        }



        hide_controls(!isNew);
        DB.fun d = define_db();
        h_comp_id.Text = comp_id;

        if (isNew)
        {
            // An existing date is kept, so after a save the next new document starts on the same
            // date.
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            amount.Text = "";
            tr_id.Text = "";
            remarks.Text = "";


            // Same rule for the source branch, which otherwise defaults to the user's own branch.
            br_name.Value = br_name.Value == null ? br_id : br_name.Value;

            if (to_br_name.Items.Count > 0)
                to_br_name.SelectedIndex = 0;


        }



        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        Session["tr_type"] = 3;
        // Only new documents get a fresh number; an opened document keeps its own.
        if (isNew)
            set_doc_no(isNew);


    }

    /// <summary>
    /// Next number is the company's highest bill_no2 for this type plus one. For example, a highest
    /// value of 41 gives "42". An empty result, when no bills exist, gives "1". force_update also
    /// overwrites tr_id. For a new document, tr_id therefore holds this number, not a bills id.
    /// </summary>
    void set_doc_no(bool force_update)
    {

        DB.fun d = define_db();

        string doc_no_new = d.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}"
            , comp_id, Session["tr_type"].ToString()));

        doc_ref_no.Text = doc_no_new == null || doc_no_new.Length == 0 ? "1" : doc_no_new;
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = doc_no_new == null || doc_no_new.Length == 0 ? "1" : doc_no_new;


    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal: O'Neil becomes
    /// O''Neil. Null stays null, which string.Format renders as empty text.
    /// </summary>
    static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Only checks the text: it parses as an invariant decimal with an optional sign and point
    /// ("-3.5" passes, "1,000" throws FormatException). The original string is returned unchanged.
    /// Empty text passes through as is.
    /// </summary>
    static string sql_number(object value)
    {
        if (value == null)
            return null;
        string s = value.ToString();
        if (s.Length == 0)
            return s;
        decimal.Parse(s, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
            System.Globalization.CultureInfo.InvariantCulture);
        return s;
    }

    /// <summary>
    /// Returns 0 without writing when item, unit or quantity is missing; otherwise it returns the
    /// affected-row count. The unit column carries a unit name, resolved to its id through
    /// units.name. Item type, unit factor and base unit come from subqueries. Slots of the array
    /// not assigned are null and format as empty text.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null)
            return 0;
        DB.fun d = define_db();

        object[] objs = new object[16];

        objs[0] = sql_number(NewValues["item_id"]);
        objs[1] = sql_text(NewValues["unit_id"]);
        // Negative input is stored positive: -5 becomes 5, and the same value goes into qty, qty_t
        // and qty_pr.
        objs[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));

        objs[4] = sql_text(NewValues["remark"]);
        
        objs[7] = comp_id;
        objs[10] = user_id;
        objs[11] = Session["session_id"];
        objs[12] = 0;
        // Produces either the SQL keyword null or date('yyyy-MM-dd'), so the placeholder {13} is
        // left unquoted in the statement.
        objs[13] = NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0 ? "null"
            : "date('"+Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd")+"')";


        string q = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,e_date,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}'

,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{13},
{10},'{11}')", objs);

        return d.excute_query_update_del(q);
    }




    /// <summary>
    /// Same field mapping as insert_row. The row is matched by no_ equal to the grid key id, and
    /// only within this session and user, so one user's scratch rows cannot be changed from another
    /// session.
    /// </summary>
    int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null)
            return 0;
      
        DB.fun d = define_db();

        object[] objs = new object[18];

        objs[0] = sql_number(NewValues["item_id"]);
        objs[1] = sql_text(NewValues["unit_id"]);
        objs[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        objs[4] = sql_text(NewValues["remark"]);
        
        objs[7] = comp_id;
        objs[10] = user_id;
        objs[11] = Session["session_id"];
        objs[12] = 0;
        objs[16] = sql_text(Keys["id"]);
        objs[17] = NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0 ? "null"
            : "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')";
        string q = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),
unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},

remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12}
,e_date={17}
,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", objs);

        return d.excute_query_update_del(q);
    }
    



    /// <summary>
    /// Removes one scratch row by no_, restricted to this session and user; returns 0 when the grid
    /// supplies no key.
    /// </summary>
    int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {

        if (Keys["id"] == null)
            return 0;
       

        DB.fun d = define_db();

        object[] objs = new object[13];

     
      
        objs[10] = user_id;
        objs[11] = Session["session_id"];
        objs[12] = sql_text(NewValues["id"]);


        string del_q = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", objs);

        return d.excute_query_update_del(del_q);



    }



    void refresh_gv()
    {
        ASPxGridView1.DataBind();

    }
    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {



    }
    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";


    }
    /// <summary>
    /// Depth-first search: tries parent.FindControl first, then recurses into each child in order.
    /// It returns the first match, or null when nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control ctrl = parent.FindControl(id);
        if (ctrl == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                ctrl = FindControlDeep(parent.Controls[i], id);
                if (ctrl != null)
                {
                    break;
                }
            }
        }
        return ctrl;
    }
    /// <summary>
    /// Query template whose {0} is the company id; it lists customers whose parent account id does
    /// not start with 211, together with the parent account's name.
    /// </summary>
    string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";




    /// <summary>
    /// Opens the add popup inside the add_account control, prefilled with the typed name. It passes
    /// the company id through that popup's hidden field "cpVal". Empty text does nothing. The
    /// control path callback panel &gt; popup &gt; panel must exist, or the casts yield null and
    /// the next call throws.
    /// </summary>
    void add_account_screen(string doc_ref_no_add)
    {

        if (doc_ref_no_add.Length == 0)
            return;


        ASPxCallbackPanel c1 = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = c1.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = popup.FindControl("ASPxPanel1") as ASPxPanel;


        ASPxTextBox doc_ref_no_t = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_a = p.FindControl("acc_parent_add") as ASPxComboBox;


        ASPxHiddenField hf_comp_id = p.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);


        popup.ShowOnPageLoad = true;
        doc_ref_no_t.Text = doc_ref_no_add;

        acc_parent_a.Focus();


    }
    /// <summary>
    /// Same popup flow on the add_item control; the callback calls it when typed text matches no
    /// existing item.
    /// </summary>
    void add_item_screen(string doc_ref_no_add)
    {

        if (doc_ref_no_add.Length == 0)
            return;


        ASPxCallbackPanel c1 = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = c1.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = popup.FindControl("ASPxPanel1") as ASPxPanel;


        ASPxTextBox doc_ref_no_t = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_a = p.FindControl("acc_parent_add") as ASPxComboBox;


        ASPxHiddenField hf_comp_id = p.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);


        popup.ShowOnPageLoad = true;
        doc_ref_no_t.Text = doc_ref_no_add;

        acc_parent_a.Focus();


    }
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }

    /// <summary>
    /// A missing or "1" type switches the captions to the sale wording; any other type is forced
    /// back to 3.
    /// </summary>
    void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1") // فاتورة مبيعات
        {
            this.ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            this.ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";

        }
        else
        {
            Session["tr_type"] = 3;
        }
    }


    void update_doc_total(bool new_p_id)
    {
        DB.fun d = define_db();

    }
    /// <summary>
    /// Saves the open document. It exits without writing when the licence check fails (redirecting)
    /// or the grid has no rows. cbVal "2" plus a stored move_tr_id means update; anything else
    /// inserts a new bill. Both paths run as one transaction, and their line rows are copied from
    /// this session's scratch table.
    /// </summary>
    void bill_save()
    {


        DB.fun d = define_db();
        if(!d.check_lisence())
        {

            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");

            return;
        }


        if (ASPxGridView1.VisibleRowCount==0)
            return ;

      
        int opt_ = hf_opt.Get("cbVal").ToString()=="1"?0:1; // add or eidt

        object[] objs = new object[30];
        objs[0] = tr_id.Text;
        // Amount is the absolute C1_Sum; slot 13 holds the absolute C2_Sum. Currency (17) and
        // bill_no (20) are fixed at 0.
        objs[1] = GetTotalSummaryValue1();
        objs[2] = sql_text(remarks.Text);
        objs[3] = sql_text(doc_ref_no.Text);
        objs[4] = sql_text(date_.Text);
        objs[6] = sql_number(to_br_name.Value);

        objs[8] = Session["session_id"];
        objs[9] = user_id;
        objs[10] = comp_id;
        objs[11] = user_id;
        objs[12] = Session["tr_type"];
        objs[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        objs[17] = 0;
        objs[18] = sql_number(br_name.Value);

        objs[20] = 0;
        int ret = 0;
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["move_tr_id"] != null && Session["move_tr_id"].ToString() != "")
        {
            //save editting.
            objs[21] = sql_number(Session["move_tr_id"]);
            
            // Edit rewrites the header, deletes every old line of the bill and re-inserts the
            // scratch rows, so the saved lines end up exactly matching the grid.
            string upq = string.Format(@"update bills set date_=date('{4}')
,amount={1},tran_status=2,to_br_id={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
bill_no={20} ,user_id={11}
where id={21}", objs);

            string del_tran_q = string.Format(@"delete from bill_transactions where bill_id={21}",objs);
           
            string reinsert_tran = "";
            if (Session["tr_type"].ToString() == "3")
                reinsert_tran = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", objs);

            // Without edit permission nothing runs, ret stays 0 and the client receives cp_error.
            if (pageEdit)
                ret = d.ExecuteTransaction(new string[] { upq, del_tran_q , reinsert_tran
                   });

        }
        else// save add
        {
            if (!pageAdd)
            {
                redirect_login();
                return;
            }

            // The id is reserved before the insert, so the header and its copied lines share the
            // same bill id.
            objs[21] = d.excute_query("select next_id('bills')");

            string ins_q =
            string.Format(@"insert into bills(id,tr_type,date_,amount,tran_status,
to_br_id,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) 
values({21},{12},date('{4}'),{1}
,'2',{6},0,'{3}','{2}',{17},{18},
{20},{10},{11})", objs);

            string reinsert_tran ="";
            if (Session["tr_type"].ToString() == "3" )
                reinsert_tran = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", objs);

            ret = d.ExecuteTransaction(new string[] { ins_q, reinsert_tran
                });
        }



        if (ret > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;

            tr_id.Text = "";
            // After a successful save the form starts a new document: scratch rows are cleared, a
            // new number is taken, and balances are recomputed because stock has moved.
            reset_fields(true);
            refresh_gv();
            get_user_info();
            item_qty_thread();


        }
        else
        {
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;
        }
        // A previous page stored in Context.Items sends the client back there after the save,
        // whether or not it succeeded.
        if (Context.Items["prevPage"] != null)
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());



    }


    /// <summary>
    /// Deletes the opened document. It requires a valid licence, at least one grid row, opened mode
    /// and delete permission.
    /// </summary>
    void bill_delete()
    {

        DB.fun d = define_db();
        if (!d.check_lisence())
        {

            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");

            return;
        }


        // a new document's number box holds the next document number, not a saved one: only an opened document (opt 2) is deleted
        if (ASPxGridView1.VisibleRowCount == 0 || hf_opt.Get("cbVal").ToString() != "2")
            return;
        if (!pageDelete)
        {
            redirect_login();
            return;
        }



        object[] objs = new object[11];
        
        // tr_id must be numeric here, or sql_number throws before anything is deleted.
        objs[0] = sql_number(tr_id.Text);
        objs[1] = GetTotalSummaryValue();
        objs[2] = remarks.Text;
        objs[3] = doc_ref_no.Text;
        objs[4] =  date_.Text;
        objs[5] = "-3";
        objs[6] =  Session["tr_type"];
        objs[8] = Session["session_id"];
        objs[9] = user_id;
        objs[10] = comp_id;




        // Lines go first: their statement finds the bill through the header row, which the second
        // statement then deletes. Both bind id, company, type and user in that order.
        string del_tran_q = @"delete from bill_transactions 
where bill_id in (select id from bills where id=?::numeric and comp_id=?::int  and tr_type=?::int and check_user(r_user_id,?::int))
";
        string del_q = @"delete from bills 
where id=?::numeric and comp_id=?::int  and tr_type=?::int and check_user(r_user_id,?::int)
";

        int ret =
        d.execute_params(new object[] { del_tran_q, objs[0], objs[10], objs[6], objs[9] }, new object[] { del_q, objs[0], objs[10], objs[6], objs[9]
        });

      
        // On success the form resets to a new, empty document.
        if (ret > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
   

    }
    void restore_fund_name()
    {
        if (hf.Contains("cbVal"))
            hf.Get("cbVal");

    }
    /// <summary>
    /// Dispatches the client's callback codes: -200 edit mode, -300 refresh fields, 1 save, -1
    /// delete, 2 and 3 totals, 4 new number, 5 print, 7 branch change. Any other text is treated as
    /// a typed item name.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {

        restore_fund_name();



        if (e.Parameter.Length > 0)
        {


            if (e.Parameter.ToString().Equals("-200")) //hide
            {

                hide_controls(true);

                return;
            }
            else if (e.Parameter.ToString().Equals("-300")) //reset fields
            {


              
                reset_fields(false);
                return;

            }
            else if (e.Parameter.ToString().Equals("1"))// btn saving
            {

                bill_save();


                return;

            }
            else if (e.Parameter.ToString().Equals("-1")) // btn deleting
            {




              
                bill_delete();



                return;
            }
            else if (e.Parameter.ToString().Equals("2")) // customer name changed
            {


             

                update_doc_total(false);
                return;

            }
            else if (e.Parameter.ToString().Equals("3")) // cashing changed
            {

                // Code 3 does nothing more when the hf field holds no cbVal.
                if (hf.Get("cbVal") == null)
                {
                    return;

                }


                update_doc_total(false);
                return;

            }
            else if (e.Parameter.ToString().Equals("4")) // add new clicked
            {

           
                set_doc_no(true);
            
                update_doc_total(true);
                return;

            }
            else if (e.Parameter.ToString().Equals("5")) // Print Request
            {


                // The print page reads the document from Session. The client sees cp_redirect and
                // navigates to the given url.
                Session["move_tr_id"] = tr_id.Text;
                Session["tr_type"] = 3;
                
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_move.aspx";
 
                return;

            }else if (e.Parameter.ToString().Equals("7"))//br
            {
                // The destination list is rebound and its first entry chosen. Balances are then
                // recomputed for the newly selected branch.
                to_br_name.DataBind();
                if (to_br_name.Items.Count > 0)
                    to_br_name.SelectedIndex = 0;

                item_qty_thread();

                return;
            }
            else
            {

                // Non-numeric text that matches no item in the company opens the add-item popup
                // with that text prefilled.
                if (!is_number(e.Parameter.ToString()) && check_item_exist(e.Parameter.ToString(), comp_id) == 0 )
                {

                    add_item_screen(e.Parameter.ToString());

                }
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
    /// Deletes are applied first. Inserts and updates are skipped when RowValidating has flagged an
    /// error; in that case the deletes already done stay done. Handled true tells the grid that
    /// this handler has stored the changes.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        restore_fund_name();

        DB.fun d = define_db();

        DevExpress.Web.ASPxGridView gridView = sender as DevExpress.Web.ASPxGridView;

        foreach (DevExpress.Web.Data.ASPxDataDeleteValues args in e.DeleteValues)
            delete_row(args.Values, args.Keys);

        // cpHasErrors is set by RowValidating when an item was typed as text instead of chosen.
        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }
        foreach (DevExpress.Web.Data.ASPxDataInsertValues args in e.InsertValues)
            insert_row(args.NewValues);


        foreach (DevExpress.Web.Data.ASPxDataUpdateValues args in e.UpdateValues)
            update_row(args.NewValues, args.Keys);

        e.Handled = true;
        get_user_info();
    }


   

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {



       
    }


    protected void OnInit_unit(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Only integer values trigger a rebind of the combo; null or other text is ignored.
    /// </summary>
    protected void OnItemRequestedByValue(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e)
    {

        int val;

        if (e.Value == null || !int.TryParse(e.Value.ToString(), out val ))
            return;

        ASPxComboBox comboBox = source as ASPxComboBox;

        comboBox.DataBind();



    }
    /// <summary>
    /// Serves the unit combo in two modes. When h_item_id cbVal holds an item id, it binds that
    /// item's units and resets cbVal to -1, so the next request is not read as a unit lookup.
    /// Otherwise an hf cpVal of the form "-1|item|x" with three or more parts fetches the item
    /// price. For example, "-1|57|3" calls get_item_price("57", …, "3"). The price and a fixed
    /// quantity of 10 go to the client.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, DevExpress.Web.ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;

        int currentCountry = GetCurrentCountry();
        string param = GetCurrentParam();

        if (currentCountry != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = currentCountry.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
        }

        else
        {
            if (param.Length > 0 && param.Contains("|"))
            {
                string[] item_array = param.Split('|');

                if (item_array[0] == "-1" && item_array.Length > 2)//   NEW:
                {

                    DB.fun d = define_db();

                    Session["r_tr_id"] = "0";
                    double price_ = d.get_item_price(item_array[1], "0", int.Parse(Session["tr_type"].ToString()), false,
                        Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), item_array[2]);
                    double qty_ = 10.0;
                    comboBox.JSProperties["cpPrice"] = price_;
                    comboBox.JSProperties["cpQty"] = qty_;

                }
            }

        }

    }
    /// <summary>
    /// Returns the numeric cbVal from h_item_id, or -1 when it is absent or not a number.
    /// </summary>
    private int GetCurrentCountry()
    {
        object val = null;
        if (h_item_id.TryGet("cbVal", out val))
        {

            if (is_number(val.ToString()))
                return Convert.ToInt32(val);
            else
                return -1;

        }
        else
            return -1;
    }
    /// <summary>
    /// Returns hf cpVal as text, or empty when unset.
    /// </summary>
    private string GetCurrentParam()
    {
        object val = null;
        if (hf.TryGet("cpVal", out val))
            return val.ToString();
        else
            return "";
    }
    /// <summary>
    /// New grid rows start with the user's branch.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["br_id"] = br_id;
    }



    /// <summary>
    /// Writes the edited row straight to the scratch table.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);

    }
    /// <summary>
    /// Marks each empty item, unit or quantity cell with "*Required". An item id that is not a
    /// number means the user typed a name, so the flags cpHasErrors, cpAddAccount and cpCusName
    /// tell the client to offer adding it.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {

        DB.fun d = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        bool ok = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;
            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                ok = false;
            }
        }


        if (!ok)
            return;
        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
            return;


        if (!is_number(e.NewValues["item_id"].ToString()) )
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();



        }

       





    }
    /// <summary>
    /// Keeps only the first error per column.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        delete_row(e.Values,e.Keys);
        
    }




    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Net = base + |tax| − round(discount), where base is C1 minus |tax| when the C2 sum is
    /// negative. Example: C1 100, C2 −15, C3 4.6 gives 85 + 15 − 5 = 95; with C2 15 it gives 100 +
    /// 15 − 5 = 110.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] vals = new string[3];

        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();

        return (double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))
            : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1]))- Math.Round(double.Parse(vals[2]));
    }

    /// <summary>
    /// Builds a multi-line text made of a total line, tax and discount lines when their sum text is
    /// not "0", and a net line using the same formula as GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object result = Resources.Resource.total;

        string[] vals = new string[3];

        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();


        if (vals[0] != "0")
            result = result + "= " + (double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))
                : double.Parse(vals[0]));

        if (vals[1] != "0")
            result = result + "\n"+Resources.Resource.tax+"=   " + Math.Abs(double.Parse(vals[1]));
        if (vals[2] != "0")
            result = result + "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(vals[2]));


        result = result + "\n" + Resources.Resource.net + "  =  " + ((double.Parse(vals[1]) < 0 ? double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))
    : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1])) - Math.Round(double.Parse(vals[2])));
            return result;
    }

    /// <summary>
    /// Each summary is found by its Tag; First throws InvalidOperationException if no summary
    /// carries the tag. C1 and C3 are taken as absolute values, while C2 keeps its sign because the
    /// net formula depends on it.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C1_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }

    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C2_Sum");

        return double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString());
    }

    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C3_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }

    protected void btnAdd_Load(object sender, EventArgs e)
    {
        (sender as DevExpress.Web.ASPxButton).Visible = !ASPxGridView1.IsEditing;
    }

    protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {

      

    }

    protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {
    }




    /// <summary>
    /// The amount box must equal the summary text exactly; on a mismatch the error text shows the
    /// expected value.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string amount_total = GetTotalSummaryValue().ToString();
        if (amount_total.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(amount_total))
        {

            e.IsValid = false;
            e.ErrorText = "*" + amount_total;
            return;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = amount_total;

        }
    }
    protected void amount_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {

    }

    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// The fund_name link shows the bound value with an empty target, so it does not navigate.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {

            ASPxHyperLink hyperLink = e.LayoutItem.GetNestedControl() as ASPxHyperLink;

            hyperLink.Text = e.NestedControlValue.ToString();
            hyperLink.NavigateUrl = "";

        }
    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
    /// <summary>
    /// Price, quantity and total cells are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {




        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);

    }

    /// <summary>
    /// Names of the required grid fields, refilled on each RowValidating call.
    /// </summary>
    List<string> col_names = new List<string>();
}
