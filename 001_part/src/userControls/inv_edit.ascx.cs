/*
 * Edits one sell invoice whose item lines are staged per session in items_temp before being
 * written to bills2 and bill_transactions2. On first load, an opened invoice (Session inv_tr_id
 * set) has its saved lines copied into staging; otherwise staging is cleared and a fresh document
 * number is filled in. Grid batch edits insert, update and delete staged rows matched by
 * session_id and user_id, and the callback panel dispatches save, delete, numbering and navigation
 * commands by a string parameter. Hidden field hf_opt "cbVal" carries the mode between requests,
 * "1" for a new document and "2" for an opened one. Item balances are recomputed into Session
 * item_balance after loads, batch edits and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Collections.Specialized;
using DevExpress.Data;
using DevExpress.Web.Bootstrap;
using mohaseb;

public partial class userControls_inv_edit : ControlBase
{
    /// <summary>
    /// Defaults that get_user_info replaces with Session values; comp_id and user_id are formatted
    /// unquoted into several SQL statements below, so they must hold numeric text.
    /// </summary>
    private string comp_id="0";
    private string user_id="1";
    private string br_id = "0";
    ///////////
    private string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";
    //////////
    List<string> col_names = new List<string>();
    /// <summary>
    /// Every handler that formats comp_id, user_id or br_id into SQL calls this first; a missing
    /// Session key throws NullReferenceException on ToString.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. ab'c becomes
    /// ab''c; null becomes an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Emits the value only when it parses as a 64-bit integer, otherwise the bare word null, so
    /// the result is spliced unquoted: "12" gives 12, while "12a", "1.5" or null give null.
    /// </summary>
    private static string sql_number(object value)
    {
        long number;
        return value != null && long.TryParse(value.ToString(), out number) ? number.ToString() : "null";
    }
   
    /// <summary>
    /// Permission is checked on every request, postbacks and callbacks included; the first-load
    /// block below repeats the same two calls.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission((int)usersPermission.invoice);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission((int)usersPermission.invoice);
            // An id in the query string starts a new sell invoice: clearing inv_tr_id sends
            // control to the else branch below.
            if (Request.QueryString["id"] != null)
            {
                Session["inv_tr_id"] = "";
                Session["tr_type"] = (int)tr_type.sell;
            }

            // Opened invoice: its saved lines are copied into staging for this session, the form
            // binds with tr_id and tr_type as select parameters, and reset_fields(false) puts the
            // controls in edit mode with cbVal "2".
            if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["inv_tr_id"].ToString();
                // Session session_id must already be set; it scopes every staged row this control
                // reads or writes.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["inv_tr_id"].ToString();
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();

                ASPxFormLayout1.DataBind();

                reset_fields(false);
            }
            else
            {
                // New invoice: staging rows are removed, the form binds empty, and
                // reset_fields(true) assigns the next document number.
                Session["tr_type"] = (int)tr_type.sell;
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            // Runs after the form is bound because update_item_qty reads br_name.Value.
            item_qty_thread();
            // System setting "25" equal to "1" shows the item date column; the same flag is passed
            // to the balance update.
            if (get_sys_conf("25")== "1")
                ASPxGridView1.Columns["item_date"].Visible = true;
        }
       
    }

    /// <summary>
    /// Set at init so the unit column's combo box has its data source before the grid binds or
    /// restores state later in the page cycle.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
      
        ((GridViewDataComboBoxColumn)ASPxGridView1.Columns["unit_id"]).PropertiesComboBox.DataSource = SqlDataSource_units;
    }
    /// <summary>
    /// The thread is joined at once, so the request waits exactly as with a direct call; an
    /// exception raised on the thread is captured and rethrown on the request thread with its
    /// original stack trace.
    /// </summary>
    private void item_qty_thread()
    {
        //Creates and starts a new thread that does NOT share the same stack space as the current thread.
        Exception error = null;
        System.Threading.ThreadStart job = new System.Threading.ThreadStart(() => { try { update_item_qty(); } catch (Exception ex) { error = ex; } });
        System.Threading.Thread thread = new System.Threading.Thread(job);
        thread.Start();
        thread.Join(); // the thread reads Session and the controls, which are gone once the request has ended
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw(); // fails the request, not the process
    }
    /// <summary>
    /// tr_id is 0 for a new document, otherwise the opened bill's id; br_name.Value must hold an
    /// integer or int.Parse throws. The returned value replaces Session item_balance.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        int tr_id = 0;
        bool include_provided_store=false;
        if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "")
        {
            tr_id = int.Parse(Session["inv_tr_id"].ToString());
        }

     
        Session["item_balance"] =
            db.update_item_qty_balance(tr_id, 0, int.Parse(br_name.Value.ToString()), 1, false, include_provided_store, Session["user_id"].ToString(),
            Session["session_id"].ToString(),(get_sys_conf("25")== "1"));
    }
    /// <summary>
    /// b true means an opened document, b false a new one; the button visibility set first is
    /// overridden by the page permission flags below.
    /// </summary>
    public void hide_controls(bool b)
    {
       
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;

        // Keeps the buttons from acting as form submit buttons so they only trigger their
        // client-side handlers.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (b)
        {
            remarks.Focus();
        }
        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete .ClientVisible=pageDelete ;
            btn_print .ClientVisible = pageView ;
        }
        else
            btn_add.ClientVisible = pageAdd;
        // Mode read by bill_save and bill_delete: "1" inserts a new bill, "2" updates or deletes
        // the opened one.
        if (!b)
        {
            hf_opt.Set("cbVal", "1");
        }
        else
        {
            hf_opt.Set("cbVal", "2");
        }
    }
   
    /// <summary>
    /// Removes this session's staged rows for which check_user accepts the current user; rows
    /// staged by other sessions stay.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        string sql = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ",user_id,Session["session_id"]);
                      
        db.excute_query_update_del(sql);
    }
    /// <summary>
    /// Clears staging, then in one transaction deletes again and copies the bill's lines into
    /// items_temp stamped with this session and user; comp_id_ is formatted but no placeholder uses
    /// it.
    /// </summary>
    private void get_temp_TRS(string session_id, string  comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun db = define_db( );
        string sql = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);
        // The staged price is cost_price plus sls_u_price of the saved line; a tr_id_ that is not
        // an integer becomes bill_id=null, which matches no rows.
        string sql2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,e_date,'{2}','{3}'
             from bill_transactions2 
where bill_id={0}  ", sql_number(tr_id_), comp_id_,session_id,user_id_);
        // Both statements go to ExecuteTransaction together, so the delete and the copy are
        // applied as one unit.
        string[] queries = { sql, sql2 };
        db.ExecuteTransaction(queries);
        // Logs the exact SQL text that was run.
        db.insert_log("query=" + sql + "\n" + sql2);
    }
    /// <summary>
    /// isNew clears inv_tr_id and staging, clears remarks and tr_id, and fills number boxes via
    /// set_doc_no(true); isNew false keeps bound values. Both paths reset tr_type to sell and set
    /// button state through hide_controls(!isNew).
    /// </summary>
    private void reset_fields(bool isNew)
    {
      
        if (isNew)
        {
            Session["inv_tr_id"] = "";
            reset_table();
        }
       
        hide_controls(!isNew);
        DB.fun db = define_db( );
        h_comp_id.Text = comp_id;

        if (isNew)
        {
            // Keeps a date already chosen; only an empty picker gets today's date.
            date_.Value = (date_.Value == null)? System.DateTime.Now.Date:date_.Value;
            remarks.Text = "";
           
            tr_id.Text = "";
            // An unset branch defaults to the user's Session branch.
            br_name.Value = (br_name.Value == null) ? br_id : br_name.Value;
        }

        // Focus goes to the reference number only when it is empty.
        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();
       
        Session["tr_type"] = (int)tr_type.sell;
        if (isNew)
        set_doc_no(isNew);


       
    }
    /// <summary>
    /// Next number is one above the highest bill_no2 among this company's bills of the current
    /// tr_type, empty bill_no2 counted as 0; highest 41 gives 42, and a null or empty result gives
    /// "1". tr_id.Text takes the same value when empty or when forced.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db = define_db( );
        string doc_no_ = db.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1 "
        +" from bills2 where comp_id={0} and tr_type={1}" ,comp_id, Session["tr_type"].ToString() ));
        doc_ref_no.Text = (doc_no_ == null || doc_no_.Length == 0) ? "1" : doc_no_;
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = (doc_no_ == null || doc_no_.Length == 0) ? "1" : doc_no_;
    }
    /// <summary>
    /// Returns 0 without touching the database when item, unit or quantity is missing. The grid's
    /// unit_id holds a unit name, resolved to an id through units.name; item type and base unit
    /// come from items and u_val from unit_item for that item and unit.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null)
            return 0;
       
        DB.fun db = define_db();
        // Placeholder map: 0 item, 1 unit name, 2 absolute quantity (-3 becomes 3), 4 remark, 10
        // user, 11 session, 12 currency 0, 13 e_date as date('yyyy-MM-dd') or null; null slots are
        // not referenced. double.Parse throws on non-numeric quantity.
        object[] objs = new object[] {
           
            sql_number(NewValues["item_id"]), sql_text(NewValues["unit_id"]),Math.Abs(double.Parse( NewValues["qty"].ToString() )),//2
            null, sql_text(NewValues["remark"]),null,//5 
            null,comp_id,null,null,//9
            user_id,Session["session_id"],0,
            (NewValues["item_date"]!=null&& NewValues["item_date"].ToString().Length>0)?
                "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')":"null",
            null,null
        };
        // The absolute quantity fills qty, qty_t and qty_pr alike.
        string sql = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,e_date,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}'

,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{13},
{10},'{11}')", objs);
        
        int result = db.excute_query_update_del(sql);

        // Rebinds only when a row was written, so the grid reflects the new staged row.
        if (result > 0)
            refresh_gv();
        return result;
    }

    //////////////
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        // Same guard as insert_row: missing item, unit or quantity returns 0.
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null)
            return 0;
        DB.fun db = define_db();
        // Same slots as insert_row plus 16 for the row key and 17 for e_date.
        object[] objs = new object[] {

            sql_number(NewValues["item_id"]), sql_text(NewValues["unit_id"]),Math.Abs( double.Parse(NewValues["qty"].ToString())),//2
            null, sql_text(NewValues["remark"]),null,//5 
            null,comp_id,null,null,//9
            user_id,Session["session_id"],0,
            null,null,null,//15
            sql_text(Keys["id"]),
            (NewValues["item_date"]!=null&& NewValues["item_date"].ToString().Length>0)?
                "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')":"null"
        };
        // The row is matched by no_ together with this session and user, so a key from another
        // session updates nothing and the result is 0.
        string sql = string.Format(@"update items_temp set item_id='{0}',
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
       
        int result = db.excute_query_update_del(sql);
     
        if (result > 0)
            refresh_gv();
        return result;
    }

    /// <summary>
    /// Deletes one staged row by no_ within this session and user, returning the affected count; it
    /// does not rebind the grid itself, unlike insert_row and update_row.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;
        DB.fun db = define_db();
        object[] objs = new object[] {
            null,null,null,null,null,null,null,null,null,null,
            user_id, Session["session_id"],sql_text(Keys["id"])// 10,11,12
        };
        string sql = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", objs);
      
        return db.excute_query_update_del(sql);
    }
    private void refresh_gv()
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
    /// Depth-first search: parent.FindControl first, then each child in order recursively; returns
    /// the first match, or null when no descendant has the id.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control control = parent.FindControl(id);
        if (control == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                control = FindControlDeep(parent.Controls[i], id);
                if (control != null)
                {
                    break;
                }
            }
        }
        return control;
    }
    /// <summary>
    /// Walks a fixed chain of nested controls inside add_account; a missing control gives
    /// NullReferenceException. The popup opens on page load with the typed name prefilled, comp_id
    /// stored in hidden field cpVal, and focus on the parent combo.
    /// </summary>
    private void add_account_screen(string doc_ref_no_add)
    {
        // An empty name opens nothing.
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel panel = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;

        ASPxPopupControl panal2 = panel.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel panal3 = panal2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = panal3.FindControl("acc_name_add") as ASPxTextBox;

        ASPxComboBox acc_parent_add = panal3.FindControl("acc_parent_add") as ASPxComboBox;


        ASPxHiddenField hf_comp_id = panal3.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        panal2.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
       
        acc_parent_add.Focus();
    }
    /// <summary>
    /// Same popup setup inside add_item; the callback uses it when the typed item text matches no
    /// existing item.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel panel = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;

        ASPxPopupControl panal2 = panel.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel panal3 = panal2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add = panal3.FindControl("acc_name_add") as ASPxTextBox;

        ASPxComboBox acc_parent_add = panal3.FindControl("acc_parent_add") as ASPxComboBox;


        ASPxHiddenField hf_comp_id = panal3.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        panal2.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;

        acc_parent_add.Focus();
    }
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }
    /// <summary>
    /// tr_type null or "1" sets the form and customer captions; any other value is forced back to
    /// sell with captions unchanged.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
            Session["tr_type"] = (int)tr_type.sell;

      
    }
    private void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db( );
       
    }
    /// <summary>
    /// A failed licence check redirects the callback to the contact page, and an empty grid saves
    /// nothing. cbVal "2" with an opened invoice id updates that bills2 row and replaces its lines;
    /// every other case inserts a new bills2 row.
    /// </summary>
    private void  bill_save()
    {
        DB.fun db = define_db( );
        

        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        bool add_new_invoice = hf_opt.Get("cbVal").ToString() == "1" ? true:false ;
        // Placeholder map: 0 tr_id, 1 C1_Sum amount, 2 remarks, 3 reference number, 4 date text, 8
        // session, 9 and 11 user, 10 company, 12 tr_type, 13 absolute C2_Sum, 17 currency 0, 18
        // branch, 20 bill_no 0, 21 bill id assigned below.
        object[] objs = new object[] {
          
            tr_id.Text,GetTotalSummaryValue1(),sql_text(remarks.Text),sql_text(doc_ref_no.Text),sql_text(date_.Text),null,//0,1,2,3,4,5
            null,null,Session["session_id"],user_id,comp_id, //6,7,8,9,10
            user_id,Session["tr_type"],
            Math.Abs ( double.Parse( GetTotalSummaryValue2().ToString())),null,
            null,null,0,sql_number(br_name.Value),//15,16,17,18
            null,0,//19,20
            null,null,null,null,null,null,null,null,null
        };
        int result = 0;
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "")
        {
            objs[21] = sql_number(Session["inv_tr_id"]);
            // Resets cus_id to 0 and tran_status to 2 and overwrites amount, numbers, remarks,
            // currency, branch and user of the opened bill.
            string sql1 = string.Format(@"update bills2 set date_=date('{4}')
,cus_id=0,tran_status=2,amount={1},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
bill_no={20} ,user_id={10}
where id={21}", objs);

            // All existing lines of the bill are removed before staging is copied back in the same
            // transaction.
            string sql1x = string.Format(@"delete from bill_transactions2 where bill_id={21}", objs);
               
            string sql2 = "";
            // Lines are copied from staging only when tr_type is "7"; for any other type sql2
            // stays empty.
            if (Session["tr_type"].ToString() == "7")
                sql2 = string.Format(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", objs);

            // Without pageEdit nothing runs, result stays 0 and the client receives cp_error.
            if (pageEdit == true)
                result = db.ExecuteTransaction(new string[] { sql1, sql1x, sql2 });
        }
        else
        {
            // Inserting a new bill requires pageAdd; otherwise the user is sent to login.
            if (pageAdd == false)
            {
                redirect_login();
                return;
            }
            // The id is fetched before the insert so the header and the line copy share it within
            // one transaction.
            objs[21] = db.excute_query("select next_id('bills2')");

            string sql1 = string.Format(@"insert into bills2(id,tr_type,date_,tran_status,amount,
bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) 
values({21},{12},date('{4}')
,'2',{1},0,'{3}','{2}',{17},{18},
{20},{10},{11})", objs);
            string sql2 = "";
            if (Session["tr_type"].ToString() == "7")
                sql2 = string.Format(@"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", objs);
            result = db.ExecuteTransaction(new string[] { sql1, sql2 });
        }
        // On success the client gets cp_bill_succ, the form resets to a new document (clearing
        // staging and assigning a fresh number), the grid rebinds and balances are recomputed.
        if (result > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"]= true;

            tr_id.Text = "";
            reset_fields(true);
            get_user_info();


            refresh_gv();
            item_qty_thread();
        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"]= true;
        // Redirects whenever Context.Items prevPage is set, whether the save succeeded or not.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }
    private void bill_delete()
    {
        DB.fun db = define_db( );

        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        // a new document's number box holds the next document number, not a saved one: only an opened document (opt 2) is deleted
        if (ASPxGridView1.VisibleRowCount == 0 || hf_opt.Get("cbVal").ToString() != "2")
            return;
        // Deleting requires pageDelete; otherwise the user is sent to login.
        if (pageDelete == false)
        {
            redirect_login();
            return;
        }
        // Slots used: 0 bill id as integer or null, 6 tr_type, 9 user, 10 company.
        object[] objs = new object[] {
          
            sql_number(tr_id.Text),GetTotalSummaryValue(),remarks.Text,doc_ref_no.Text,date_.Text,"-3",
            Session["tr_type"],null,Session["session_id"],user_id, //6,7,8,9
            comp_id
        };
        // Question-mark placeholders take the listed values in order: id, company, tr_type, user.
        // Lines are removed only for a bills2 row matching all four conditions, before its header
        // is removed.
        object[] sql1 = { @"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", objs[0], objs[10], objs[6], objs[9] };
        string sql2 = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", objs);

        // The parameterised line delete and the header delete go to execute_params together; a
        // positive result resets the form to a new document.
        int result = db.execute_params(sql1, new object[] { sql2 });
        if (result > 0)
        {
            tr_id.Text  = "";
            reset_fields(true);
        }
    }
    ///////////
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal"))
        {
            hf.Get("cbVal");
        }
    }
    /// <summary>
    /// Dispatch by parameter: "-200" edit-mode buttons, "-300" reload fields, "1" save, "-1"
    /// delete, "2" and "3" update_doc_total, "4" new number, "5" print redirect, "7" balances; any
    /// other non-numeric text naming no existing item opens the add-item popup with that text.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
         restore_fund_name();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200")) // load 
            {
                

                hide_controls(true );
                return;
            }
            if (e.Parameter.ToString().Equals("-300")) // load add
            {
                
                reset_fields(false);
                return;
            }
            if (e.Parameter.ToString().Equals("1")) // insert and update
            {
                
               
                bill_save();
                return;
            }
            if (e.Parameter.ToString().Equals("-1")) // delete
            {
               
                bill_delete();
                return;
            }
            if (e.Parameter.ToString().Equals("2")) // update doc_ref_no
            {
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("3")) // update new fund
            {
                // Parameter "3" does nothing when hf holds no cbVal.
                if (hf.Get("cbVal") == null)
                {
                    return;
                }
                update_doc_total(false);
                return;
            }
            if (e.Parameter.ToString().Equals("4")) // set doc_ref_no
            {
                set_doc_no(true);
                update_doc_total(true);
                return;

            }
            if (e.Parameter.ToString().Equals("5")) //"go to inv"
            {
                // The current tr_id and tr_type sell_from_sort are stored in Session, and the
                // client is told through cp_redirect and cp_redirect_url to open print_inv.aspx.
                Session["inv_tr_id"] = tr_id.Text;
              
                Session["tr_type"] = (int)tr_type.sell_from_sort;
              
                ASPxCallbackPanel1.JSProperties["cp_redirect"]= true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"]= ("print_inv.aspx");
                return;
            }
            else if (e.Parameter.ToString().Equals("7")) //"countRows"
            {
                item_qty_thread();
            }
            else
            {
                // Numeric text is taken as an item id; only text for which check_item_exist
                // returns 0 opens the popup.
                if (!is_number(e.Parameter.ToString()) && check_item_exist( e.Parameter.ToString(), comp_id)==0)
                    add_item_screen(e.Parameter.ToString());
            }

        }
        
    }
   
  
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }
     /// <summary>
     /// Cancels the event and leaves grid edit mode.
     /// </summary>
     protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    /// <summary>
    /// Deletes are applied first. If RowValidating flagged cpHasErrors in this request, inserts and
    /// updates are skipped and e.Handled stays false; otherwise inserts, then updates, go to
    /// staging, e.Handled true stops the grid's own data operations, and balances are recomputed.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
         restore_fund_name();
         DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;

        foreach (ASPxDataDeleteValues command in e.DeleteValues)
        {
            delete_row(command.Values, command.Keys);
        }

        // JSProperties is cast to a dictionary so a missing cpHasErrors key reads as no error
        // instead of being indexed directly.
        if (((Dictionary<string, object>)gridView.JSProperties).ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            e.Handled = false;
            return;
        }

        foreach (ASPxDataInsertValues command in e.InsertValues)
        {
            insert_row(command.NewValues);
        }
        foreach (ASPxDataUpdateValues command in e.UpdateValues)
        {
            update_row(command.NewValues, command.Keys);
        }

    
        e.Handled = true;
     
        item_qty_thread();
    }
    
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
      

        
    }
    protected void OnInit_unit(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Ignores null or non-integer values; otherwise rebinds the combo box so the requested item
    /// can be found in its data.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        int value = 0;
        if (e.Value == null || !Int32.TryParse(e.Value.ToString(), out value))
            return;



        ASPxComboBox comboBox = source as ASPxComboBox;

        comboBox.DataBind();
    }


    /// <summary>
    /// Two modes. A numeric h_item_id cbVal loads that item's units into the combo and resets cbVal
    /// to "-1" so the next request skips this branch. Otherwise an hf cpVal such as "-1|15|3" with
    /// at least three parts prices item "15" through get_item_price with r_tr_id forced to "0".
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;

        int id = GetCurrentCountry();
        string s = GetCurrentParam();
        if (id != -1)
        {
            h_item_id.Set("cbVal", "-1");
            this.SqlDataSource_units.SelectParameters["item_id"].DefaultValue = id.ToString();
            comboBox.DataSource = this.SqlDataSource_units;
            comboBox.DataBind();
        }
        else  if (s.Length > 0 && s.Contains("|"))
        {
            string[] vs = s.Split('|');
            if (vs[0] == "-1" && vs.Length > 2)
            {
                DB.fun db = define_db();
              Session["r_tr_id"]="0";
                double price = 0;
                    price = db.get_item_price(vs[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), vs[2]);

             
                // Quantity sent back is the fixed value 10; price and quantity reach the client
                // through cpPrice and cpQty.
                double qty = 10;
               
                    comboBox.JSProperties["cpPrice"] = price;
                    comboBox.JSProperties["cpQty"] = qty;
              

            }
        }
    }

    /// <summary>
    /// Returns h_item_id cbVal as an integer when is_number accepts it, otherwise -1, which callers
    /// treat as no item.
    /// </summary>
    int GetCurrentCountry()
    {
        object value = null;

        if (h_item_id.TryGet("cbVal", out value))
        {
            if (is_number(value.ToString()))
                return Convert.ToInt32(value);
            else
                return -1;
        }
        else
            return -1;
    }

    /// <summary>
    /// Returns hf cpVal as text, or an empty string when it is absent.
    /// </summary>
    string GetCurrentParam()
    {
        object value = null;

        if (hf.TryGet("cpVal", out value))
            return value.ToString();
        else
            return "";
    }
    /// <summary>
    /// New rows start with the user's branch.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["br_id"] = br_id;
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }


    /// <summary>
    /// Each of item_id, unit_id and qty that is missing gets "*Required" and stops validation. Item
    /// text that is not numeric, e.g. "abc", gets "abc:Not found" and sets cpHasErrors,
    /// cpAddAccount and cpCusName for the client and for BatchUpdate.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        DB.fun db = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
      
  bool addrow=true;
  foreach (GridViewColumn column in ASPxGridView1.Columns)
  {
      GridViewDataColumn dataColumn = column as GridViewDataColumn;
      if (dataColumn != null && col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
      {
          e.Errors[dataColumn] = "*Required";
          addrow = false;
      }
  }


  if (!addrow)
      return;
        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
            return;
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ((Dictionary<string, object>)ASPxGridView1.JSProperties)["cpHasErrors"] = true;

            ((Dictionary<string, object>)ASPxGridView1.JSProperties)["cpAddAccount"] = true;
            ((Dictionary<string, object>)ASPxGridView1.JSProperties)["cpCusName"] = e.NewValues["item_id"].ToString();
        }
    }
    /// <summary>
    /// Keeps the first error recorded for a column; later errors for it are ignored.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
       
    }
    /// <summary>
    /// Net = base + |tax| - round(discount), where base is C1 minus |C2| when C2 is negative.
    /// C1=100, C2=-15, C3=4.6 gives 85+15-5=95; C2=15 gives 100+15-5=110.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {

        string[] vals = new string[3];
        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();


        return (double.Parse(vals[1]) < 0 ? (double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))) : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1])) - Math.Round(double.Parse(vals[2]));

    }
    /// <summary>
    /// Same arithmetic as GetTotalSummaryValue_total, rendered as resource-labelled lines; total,
    /// tax and discount lines are omitted when their value's text is "0", while the net line is
    /// always added.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object text = Resources.Resource.total ;
        string[] vals = new string[3];
        vals[0] = GetTotalSummaryValue1().ToString();
        vals[1] = GetTotalSummaryValue2().ToString();
        vals[2] = GetTotalSummaryValue3().ToString();

        if (vals[0] != "0")
            text = text + "= " + (double.Parse(vals[1]) < 0 ? (double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))) : double.Parse(vals[0]));
        if (vals[1] != "0")
            text = text + "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(vals[1]));
        if (vals[2] != "0")
            text = text + "\n" + Resources.Resource.discount  + "   =  " + Math.Round(double.Parse(vals[2]));

        text = text + "\n" + Resources.Resource.net + "  =  " + ((double.Parse(vals[1]) < 0 ? (double.Parse(vals[0]) - Math.Abs(double.Parse(vals[1]))) : double.Parse(vals[0])) + Math.Abs(double.Parse(vals[1])) - Math.Round(double.Parse(vals[2])));
        return text;
    }

    /// <summary>
    /// First throws when no summary item carries the tag; the sum is returned as an absolute value.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem summaryItem3 = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem3).ToString()));

    }
    /// <summary>
    /// Keeps the sign, since the totals above treat a negative C2 sum differently.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem summaryItem3 = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem3).ToString());
    }

    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem summaryItem3 = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem3).ToString()));

    }
    
    /// <summary>
    /// The add button is hidden while the grid is editing a row.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }
    protected void ASPxGridView1_ParseValue(object sender, ASPxParseValueEventArgs e)
    {
      

    }
   
   
    protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
    { 

        if (ASPxGridView1.IsNewRowEditing)
        {

        }
        else
        {

        }
    }
  

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        if (e.ButtonIndex == 0)
        { 

        }
    }
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
       
    }
    /// <summary>
    /// The fund_name item shows its bound value as hyperlink text with an empty link; a null value
    /// throws on ToString.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink hlFund = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            hlFund.Text = e.NestedControlValue.ToString();
            hlFund.NavigateUrl = "";
        }

    }

   
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
       
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        
    }
    /// <summary>
    /// Price, quantity and total cells are shown through format_number instead of the default
    /// display text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);

       
    }
}
