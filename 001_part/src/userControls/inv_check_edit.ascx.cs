/*
 * Compares counted stock with recorded stock for one branch over a selected range of count bills,
 * shows the items whose quantities differ, and posts those differences as inventory adjustment
 * bills. Page_Load reads the company, user and branch from Session, checks the permission, and
 * then calls refresh_gv on every request. refresh_gv has the database layer build a per-branch
 * view named inv_check_v_{branch} and binds the rows with a nonzero difference. Grid batch edits
 * write to items_temp rows tagged with the session id and user id, and then recompute item
 * balances into Session. The callback panel dispatches on a code string: "1" calls bill_save,
 * which posts a shortage bill and a surplus bill; "-1" deletes a bill; "5" hands the selection to
 * the print page through Session.
 */
using System;
using System.Data;
using System.Web;
using System.Linq;
using DevExpress.Web;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;

using DevExpress.Web.Data;
using System.Collections.Specialized;
using DevExpress.Data.Filtering;

using Newtonsoft.Json;
using System.Net.Http;
using QRCoder;
using System.Data.Sql;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Management;
using mohaseb;


public partial class userControls_inv_check_edit : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults are replaced on every request, because Page_Load calls get_user_info before
    /// anything reads these fields.
    /// </summary>
    private string comp_id = "0", user_id = "1", br_id = "0";

    /// <summary>
    /// reset_sessions_info runs before the Session reads. A missing comp_id, user_id or br_id entry
    /// makes ToString throw a NullReferenceException.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    private string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";


    /// <summary>
    /// The permission check runs before any data work. refresh_gv runs on first loads, postbacks
    /// and callbacks alike, so the grid is rebuilt from the database on each round trip.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission((int)mohaseb_permissions.uc_inv_check_edit_p);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission((int)mohaseb_permissions.uc_inv_check_edit_p);

            // date_ is filled by refresh_gv from the latest matching bill date, so the user cannot
            // pick it.
            date_.Enabled = false;
            // The same setting "25" is passed as the last argument of update_item_qty_balance, so
            // the e_date column and the balance calculation switch together.
            if (get_sys_conf("25") == "1")
                ASPxGridView1.Columns["e_date"].Visible = true;
        }
        refresh_gv();

    }

    /// <summary>
    /// update_item_qty runs on a separate thread, but Join blocks the request until that thread
    /// ends, so the call behaves synchronously. ExceptionDispatchInfo rethrows any captured
    /// exception on the request thread and keeps its original stack trace.
    /// </summary>
    private void item_qty_thread()
    {
        Exception error = null;
        ThreadStart threadStart = new ThreadStart(() => { try { update_item_qty(); } catch (Exception ex) { error = ex; } });
        Thread thread = new Thread(threadStart);
        thread.Start();
        thread.Join(); // the thread reads Session and the controls, which are gone once the request has ended
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw(); // fails the request, not the process
    }

    /// <summary>
    /// The bill id is 0 when inv_tr_id is missing or blank, and reset_fields(true) sets it blank.
    /// The branch comes from the br_name combo, so int.Parse throws if no branch is selected.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun fn = define_db();
        int tr_id_ = 0;
        bool is_doc_maghzan = false;
        if (Session["inv_tr_id"] != null && Session["inv_tr_id"].ToString() != "")
            tr_id_ = int.Parse(Session["inv_tr_id"].ToString());
        Session["item_balance"] = fn.update_item_qty_balance(tr_id_, 0, int.Parse(br_name.Value.ToString()), 1, false, is_doc_maghzan, Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");

    }
    /// <summary>
    /// The final visibility of both buttons comes from the pageEdit and pageView members of the
    /// base class. With UseSubmitBehavior false, the buttons do not submit the page form.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true; btn_print.ClientVisible = true;
        btn_add.UseSubmitBehavior = false; btn_print.UseSubmitBehavior = false;
        btn_add.ClientVisible = pageEdit; btn_print.ClientVisible = pageView;
    }

    /// <summary>
    /// Removes only this user's temporary rows for the current session. Other sessions of the same
    /// user, and other users, keep their rows.
    /// </summary>
    private void reset_table()
    {
        DB.fun fn = define_db();

        string sql = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);

        fn.excute_query_update_del(sql);
    }
    /// <summary>
    /// Loads the lines of bill tr_id_ from bill_transactions2 into items_temp under this session
    /// and user. The stored price is cost_price plus sls_u_price.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun fn = define_db();
        // In this statement {1} is the session id and {2} is the user id; the insert below uses
        // {0} for the bill id, {2} for the session id and {3} for the user id.
        string sql0 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

        string sql = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions2 
where bill_id={0}  ",
          tr_id_, comp_id_, session_id, user_id_);


        // The delete and the insert are passed together in one array to ExecuteTransaction.
        fn.ExecuteTransaction(new string[] { sql0, sql });
    }
    /// <summary>
    /// With isNew true, the current bill id and the temporary rows are cleared, and the branch
    /// combo falls back to the user's branch only when nothing is selected. In both cases tr_type
    /// is set to inv_check, which bill_delete and the price lookup read back from Session.
    /// </summary>
    private void reset_fields(bool isNew)
    {

        if (isNew)
        {
            Session["inv_tr_id"] = "";
            reset_table();
        }

        hide_controls(!isNew);
        DB.fun fn = define_db();
      
        h_comp_id.Text = comp_id;


        if (isNew)
        {
            tr_id.Text = "";

            br_name.Value = br_name.Value == null ? br_id : br_name.Value;
        }

        Session["tr_type"] = (int)tran_type.inv_check;

    }



    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; for example O'Neil
    /// becomes O''Neil. A null value becomes an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Returns 0 without touching the database when item_id, unit_id or qty is missing, or when
    /// item_id is not an integer. The return value is the affected row count, and the grid is
    /// rebuilt only when it is above zero.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null)
            return 0;
        long item_id_val;
        if (!long.TryParse(NewValues["item_id"].ToString(), out item_id_val))
            return 0;
        DB.fun fn = define_db();

        // Only these positions reach the SQL: {0} item id, {1} unit name, {2} quantity, {4}
        // remark, {10} user id, {11} session id and {12} currency 0. The quantity is made
        // positive, so "-3" is stored as 3. Double.Parse throws on text that is not a number.
        object[] invPrm = {item_id_val, sql_text(NewValues["unit_id"]), Math.Abs(Double.Parse(NewValues["qty"].ToString())),
                                "",  sql_text(NewValues["remark"]), "",
                                "",
                                comp_id,"",
                                "",
                                user_id,
                                Session["session_id"],0,"","",""

            }; string sql = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}'

,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},
{10},'{11}')", 
                    invPrm);

        int cnt = fn.excute_query_update_del(sql);
        if (cnt > 0)
            refresh_gv();
        return cnt;


    }
    /// <summary>
    /// Uses the same validation and parameter layout as insert_row, plus {16}, the grid key. The
    /// key is matched against no_ together with the session id and user id, so only a row in this
    /// session's working set changes.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"]==null)
            return 0;
        long item_id_val;
        if (!long.TryParse(NewValues["item_id"].ToString(), out item_id_val))
            return 0;
        DB.fun fn = define_db();

        object[] invPrm = {item_id_val, sql_text(NewValues["unit_id"]), Math.Abs(Double.Parse(NewValues["qty"].ToString())),
                                "",  sql_text(NewValues["remark"]), "",
                                "",
                                comp_id,"",
                                "",
                                user_id,
                                Session["session_id"],0,"","","",sql_text(Keys["id"])
            }; string sql = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),
unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},

remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", 
                    invPrm);

        int cnt = fn.excute_query_update_del(sql);
        if (cnt > 0)
            refresh_gv();
        return cnt;

    }



    /// <summary>
    /// Needs only the row key: {12} holds the key and is matched to no_, while {10} and {11} limit
    /// the delete to this user and session.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;
        DB.fun fn = define_db();

        object[] invPrm = {"","","",
                                "",  "", "",
                                "",
                                "","",
                                "",
                                user_id,
                                Session["session_id"],sql_text(Keys["id"])
            }; string sql = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", 
                    invPrm);

        int cnt = fn.excute_query_update_del(sql);
        if (cnt > 0)
            refresh_gv();
        return cnt;

    }
    /// <summary>
    /// A null from-bill value means nothing is selected yet, as on the first load. Binding the
    /// layout and selecting the first entry of each combo gives the queries below a branch and a
    /// bill range.
    /// </summary>
    private void refresh_gv()
    {
        if(f_bill_no.Value==null)
        {
            ASPxFormLayout1.DataBind();
            br_name.SelectedIndex = 0;
            f_bill_no.SelectedIndex = 0;
            t_bill_no.SelectedIndex = 0;
        }

        DB.fun fn = define_db();

        // Takes the latest date among tr_type 7 bills of the branch whose ids fall between the
        // from and to bills. This date becomes the date of the comparison and of any posted
        // adjustment.
        DataTable last_date = fn.get_table("select max(date_)::text from bills2  where tr_type=7 and br_id= ? and id between  ? and ?", br_name.Value, f_bill_no.Value, t_bill_no.Value);
        date_.Text = last_date == null ? null : last_date.Rows[0][0].ToString();
        date_.Value = Convert.ToDateTime(date_.Text);
        // The order is branch, date, from bill and to bill, with -1 standing in for an empty bill
        // combo. create_inv_check_view takes them in a different order: branch, from, to, date.
        object[] Params = { br_name.Value,
                              date_.Text, f_bill_no.Value==null?-1:f_bill_no.Value, t_bill_no.Value==null?-1:t_bill_no.Value
                         };
        fn.recreate_items_calc();
        fn.create_inv_check_view(Params[0].ToString(), Params[2].ToString(), Params[3].ToString(), Params[1].ToString());
        // Rows whose difference rounds to zero at seven decimals are left out; for example, a
        // diff_qty of 0.00000001 is not shown.
        DataTable mytab = fn.Get_Data(string.Format("select * from inv_check_v_{0} where round(diff_qty::numeric,7)<>0 and br_id={0} ", Params[0]));
        ASPxGridView1.DataSource = mytab;
        ASPxGridView1.DataBind();

    }

    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }
    public void ListnerMethod(string message)
    {
        this.btn_add.Text = "focus";
    }
    /// <summary>
    /// Searches depth first. It tries parent.FindControl first, then recurses into each child in
    /// order, and returns the first match or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control control = parent.FindControl(id);
        if (control == null && parent.Controls.Count > 0)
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
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }



    /// <summary>
    /// When tr_type is missing or "1", the form title and the customer caption are set to the texts
    /// shown. Any other value is reset to inv_check.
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
            Session["tr_type"] = (int)tran_type.inv_check;
        }
    }


    private void update_doc_total(bool new_p_id)
    {
        DB.fun fn = define_db();
       

    }

    /// <summary>
    /// Stops with a redirect when the license check fails, and does nothing when the grid has no
    /// rows. The view is rebuilt for the current selection before posting. A later success message
    /// replaces the failure text set just below.
    /// </summary>
    private void bill_save()
    {
        DB.fun fn = define_db();
        if (!fn.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0 )
            return;

        if (fn.create_inv_check_view(br_name.Value.ToString(), f_bill_no.Value.ToString(),t_bill_no.Value.ToString(), date_.Text) == 0)
            error_label.Text = " *** فشلت العملية";
       
        // Negative differences (shortages) are posted with adj_id 1. Positive differences
        // (surpluses) are posted next with adj_id 2. Each call that affects rows sets the success
        // text.
        if(inv_adj_bill(" <0 ",1)!=0)
            error_label.Text = "تمت العملية بنجاح";
        if (inv_adj_bill(" >0 ",2) != 0)
            error_label.Text = "تمت العملية بنجاح";
        // Rebuilding after posting recomputes the view, so the grid shows the differences that
        // remain.
        refresh_gv();
        if (Context.Items["prevPage"] != null)
        {
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
        }
    }

    /// <summary>
    /// cond is appended after round(diff_qty, 7) in both statements, so " &lt;0 " selects
    /// shortages. Nothing is written when get_inv_check_cnt returns 0. Math.Max turns a negative
    /// result from execute_params into 0.
    /// </summary>
    private int inv_adj_bill(string cond,int adj_id)
    {
        string sql1 = "";

        string sql2="";
        int out_cnt = 0;
        DB.fun fn1 = define_db();
        if (fn1.get_inv_check_cnt(cond,br_name.Value.ToString()) != 0)
        {
            // bill_tr_id is read from the same fn1 instance that just ran get_inv_check_cnt.
            // doc_no, from get_bill_tr_id for the inv_adj type, becomes bill_no2.
            int bill_tr_id = fn1.bill_tr_id;
            int doc_no = fn1.get_bill_tr_id((int)mohaseb.tran_type.inv_adj, 0, br_name.Value.ToString());
        // The header amount is the sum of diff_qty times item_cost over the selected rows. The
        // four ? markers take, in order, the date, the branch for the sum, the branch column and
        // the remark.
        sql1 = "insert into bills  (id, tr_type, date_, amount, br_id, adj_id, tran_status, bill_type,bill_no2,remarks,curr_id,bill_no,comp_id) values(" + bill_tr_id + "," + (int)mohaseb.tran_type.inv_adj + ",?,(select sum(diff_qty*item_cost) from inv_check_v_" + int.Parse(br_name.Value.ToString()) + " where  round(diff_qty::numeric, 7) " + cond + " and br_id = ?),?," + adj_id + " ,"+(int)mohaseb.tran_status.normal+",0,'" + doc_no + "',?,0,0 ,'" + Session["comp_id"].ToString() + "')";

        // Each line's quantity is the absolute difference rounded to seven decimals. For example,
        // diff_qty -2.5 becomes 2.5 on the adj_id 1 bill. An empty e_date is stored as null.
        sql2 = "insert into bill_transactions(bill_id, item_id, item_type_id, qty, qty_t, cost_price, curr_id, remark,unit_id,u_val,base_unit,qty_pr,e_date) " +
        " select " + bill_tr_id + ",b.item_id ,(select c.item_type_id from items c where c.id = b.item_id) ,round(abs(b.diff_qty)::numeric,7) ,round(abs(b.diff_qty)::numeric,7),b.item_cost " +
        ",0,'',(select c.unit_id from items c where  c.id = b.item_id),(select c.u_val from items c where c.id = b.item_id),(select id from units where name=b.unit_item),round(abs(b.diff_qty)::numeric, 7),(case when e_date='' then null else date(e_date) end) e_date " +
        " from inv_check_v_" + int.Parse(br_name.Value.ToString()) + " b  where round(b.diff_qty::numeric,7) " + cond + " and br_id=?";
            // The remark joins a fixed label, the from bill and the to bill with ":", then adds
            // "#" and the date.
            out_cnt= Math.Max(fn1.execute_params(new object[] { sql1, date_.Text, br_name.Value, br_name.Value, "ترحيل فوارق الجرد:" + f_bill_no.Text.ToString() + ":" + t_bill_no.Text.ToString() +"#"+date_.Text },
                new object[] { sql2, br_name.Value }), 0);
        }
        return out_cnt;
    }

    /// <summary>
    /// Has the same license and empty-grid guards as bill_save. The statements use invPrm[0] (bill
    /// id), invPrm[10] (company), invPrm[6] (tr_type) and invPrm[9] (user). The lines are deleted
    /// before the header, and check_user limits both deletes to bills of this user.
    /// </summary>
    private void bill_delete()
    {
        DB.fun fn = define_db();
        if (!fn.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        object[] invPrm = {tr_id.Text, GetTotalSummaryValue(), "0",
                            br_id,  
                            date_.Text,"-3", Session["tr_type"],
                            "0", Session["session_id"], user_id, comp_id

                    };

        object[] sql = { @"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?))
", invPrm[0], invPrm[10], invPrm[6], invPrm[9] };


        object[] sql0 = { @"delete from bills2 
where id=? and comp_id=?  and tr_type=? and check_user(r_user_id,?)
", invPrm[0], invPrm[10], invPrm[6], invPrm[9] };

        int cnt = fn.execute_params(sql, sql0);
        // After a delete that affects rows, the form returns to a new, empty state.
        if (cnt > 0)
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
            object objVal = null;

            objVal = hf.Get("cbVal");

        }



    }
    /// <summary>
    /// An empty parameter does nothing. Each code runs exactly one action.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {

        restore_fund_name();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200")) //add row
            {   
                hide_controls(true);
            }
            else if (e.Parameter.ToString().Equals("-300")) //discard row
            {
                reset_fields(false);
            }
            else if (e.Parameter.ToString().Equals("1")) //save transaction
            {
                bill_save();
            }
            else if (e.Parameter.ToString().Equals("-1")) //delete transaction
            {
                bill_delete();
            }
            else if (e.Parameter.ToString().Equals("2")) //update doc total
            {
                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("3")) //update doc total with currency
            {
                if (hf.Get("cbVal") == null)
                {
                    return;
                }
                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("4")) //update doc total and new account id
            {
                update_doc_total(true);
            }
            else if (e.Parameter.ToString().Equals("5")) //open print page
            {
                // The redirect happens on the client, and the URL carries no query string, so the
                // print page's inputs travel through these Session keys.
                Session["p_f_bill_no"] = f_bill_no.Value;
                Session["p_t_bill_no"] = t_bill_no.Value;
                Session["p_br_id"] = br_name.Value;
                // The table name is built the same way as the per-branch view used in refresh_gv.
                Session["p_table"] = "inv_check_v_" + br_name.Value;
                Session["p_date"] = date_.Text;
                ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_inv_check.aspx";
              

            }
            else if (e.Parameter.ToString().Equals("7"))
                refresh_gv();

        }
    }

    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }

    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }

    /// <summary>
    /// Field names that RowValidating requires; the list is cleared and refilled on each
    /// validation.
    /// </summary>
    List<string> col_names = new List<string>();
    /// <summary>
    /// Deletes run first and are applied even when validation later fails. If RowValidating has set
    /// cpHasErrors, inserts and updates are skipped and the grid keeps its own handling. The (bool)
    /// cast throws if that property holds something other than a bool.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
       
        get_user_info();
        restore_fund_name();

        DB.fun fn = define_db();
        ASPxGridView gvOrders = sender as ASPxGridView;
        foreach (var args in e.DeleteValues)
            delete_row(args.Values, args.Keys);

        if (gvOrders.JSProperties.ContainsKey("cpHasErrors") && (bool)gvOrders.JSProperties["cpHasErrors"])
        {
            
            e.Handled = false;
            return;
        }

        // Each successful insert_row and update_row rebuilds the grid itself, so a batch of N rows
        // can rebuild it N times.
        foreach (var args in e.InsertValues)
            insert_row(args.NewValues);
        foreach (var args in e.UpdateValues)
            update_row(args.NewValues, args.Keys);
        // Marking the batch as handled stops the grid from applying these changes through its own
        // data source. Balances are recomputed once the temporary table has its final rows.
        e.Handled = true;
        item_qty_thread();
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
       

    }
    protected void OnInit_unit(object sender, EventArgs e)
    {


    }
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        // Requested control type is ASPxComboBox
        int value = 0;
        // A null or non-integer value leaves the combo unchanged; otherwise the combo is bound
        // again.
        if (e.Value == null || !int.TryParse(e.Value.ToString(), out value))
            return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;
        int item_id = GetCurrentCountry();
        string cpparam = GetCurrentParam();

        // A numeric cbVal in h_item_id selects the unit list for that item. Resetting cbVal to
        // "-1" sends the next request down the price branch unless the client sets an item again.
        if (item_id != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();

            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();

        }
        else
        {
            // cpVal is expected as "-1|item|extra" with at least three parts. For example,
            // "-1|42|3" asks get_item_price for item "42" with "3" as the last argument.
            if (cpparam.Length > 0)
            {
                if (cpparam.Contains("|"))
                {
                    string[] prms = cpparam.Split(new char[] { '|' });
                    if (prms[0] == "-1")
                    {
                        if (prms.Length > 2)
                        {
                            DB.fun fn = define_db();


                            Session["r_tr_id"] = "0";
                            // Session tr_type is parsed twice, so a missing value throws. cpQty is
                            // always 10 in this branch.
                            double price = fn.get_item_price(prms[1], "0", Int32.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), Int32.Parse(Session["tr_type"].ToString()), prms[2]);

                            double qty = 10;

                            comboBox.JSProperties["cpPrice"] = price;
                            comboBox.JSProperties["cpQty"] = qty;
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// Returns the item id stored in h_item_id when is_number accepts it, otherwise -1. The price
    /// branch of the filter handler depends on this -1.
    /// </summary>
    private int GetCurrentCountry()
    {
        // Gets the value stored in the item hidden field
        object val = null;
        if (h_item_id.TryGet("cbVal", out val))
        {
            if (is_number(val.ToString()))
                return Convert.ToInt32(val);
            else
                return -1;
        }
        return -1;

    }
    /// <summary>
    /// Returns an empty string when cpVal is absent, which makes the filter handler skip the price
    /// lookup.
    /// </summary>
    private string GetCurrentParam()
    {
        // Gets the value stored in the hidden field
        object val = null;
        if (hf.TryGet("cpVal", out val))
        {
            return val.ToString();
        }
        return "";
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
    /// Flags item_id, unit_id and qty as "*Required" when empty, but only if the grid has a data
    /// column for that field. The non-numeric check runs only after all required fields are
    /// present.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {

        DB.fun fn = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
       

        bool is_required = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if ((dataColumn == null) || (!col_names.Contains(dataColumn.FieldName)))
                continue;
            if (e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                is_required = false;
            }
        }
        if (!is_required)
            return;
        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
            return;

        



        // Text that is not a number in item_id counts as an unknown item. The client flags let the
        // page offer to add it, and cpHasErrors makes BatchUpdate skip inserts and updates.
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();

        }

    }
     /// <summary>
     /// Keeps the first error recorded for a column; later errors for the same column are dropped.
     /// </summary>
     void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column))
            return;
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
    /// Net equals base plus the absolute tax minus the rounded discount, where base is total 1 less
    /// the absolute tax when tax is negative. For example, totals 100, -15 and 4.6 give 85 + 15 - 5
    /// = 95, while a tax of +15 gives 100 + 15 - 5 = 110.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] totals = { GetTotalSummaryValue1().ToString()
                               , GetTotalSummaryValue2().ToString()
                              , GetTotalSummaryValue3().ToString() };


        return ((double.Parse(totals[1]) < 0 ? double.Parse(totals[0]) - Math.Abs(double.Parse(totals[1])) : double.Parse(totals[0])) + Math.Abs(double.Parse(totals[1])) - Math.Round(double.Parse(totals[2])));
    }
    /// <summary>
    /// Starts from the resource label for the total. The total, tax and discount lines are added
    /// only when their text is not "0", and the net line, worked out as in
    /// GetTotalSummaryValue_total, is always added.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object retVal = Resources.Resource.total;
        string[] totals = { GetTotalSummaryValue1().ToString()
                               , GetTotalSummaryValue2().ToString()
                              , GetTotalSummaryValue3().ToString() };

        if (totals[0] != "0")
            retVal += "= " + (double.Parse(totals[1]) < 0 ? double.Parse(totals[0]) - Math.Abs(double.Parse(totals[1])) : double.Parse(totals[0]));
        if (totals[1] != "0")
            retVal += "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(totals[1]));

        if (totals[2] != "0")
            retVal += "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(totals[2]));


        retVal += "\n" + Resources.Resource.net + "  =  " + ((double.Parse(totals[1]) < 0 ? double.Parse(totals[0]) - Math.Abs(double.Parse(totals[1])) : double.Parse(totals[0])) + Math.Abs(double.Parse(totals[1])) - Math.Round(double.Parse(totals[2])));
        return retVal;


    }
    /// <summary>
    /// First throws when no total summary item has the tag C1_Sum. The sum is returned as an
    /// absolute value.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem side_a_total = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs((double.Parse(ASPxGridView1.GetTotalSummaryValue(side_a_total).ToString())));
    }
    /// <summary>
    /// Kept signed, because the sign of this total decides how the base amount is worked out.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem side_b_total = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return (double.Parse(ASPxGridView1.GetTotalSummaryValue(side_b_total).ToString()));
    }
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem side_b_total = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs((double.Parse(ASPxGridView1.GetTotalSummaryValue(side_b_total).ToString())));
    }
    /// <summary>
    /// Hides the add button while the grid is in edit mode.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {

        (sender as ASPxButton).Visible = !ASPxGridView1.IsEditing;

    }

    protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {

    }
    protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {
        bool isNewRowEditing = ASPxGridView1.IsNewRowEditing;
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }

    
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Only the fund_name item is changed: the hyperlink shows the bound value as text and gets an
    /// empty URL.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink captionLink = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            captionLink.Text = e.NestedControlValue.ToString();
            captionLink.NavigateUrl = "";
        }
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
  
    /// <summary>
    /// Only the displayed text of these four numeric columns goes through format_number; the
    /// underlying cell values stay the same.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "inv_qty" || e.Column.FieldName == "br_qty" || e.Column.FieldName == "diff_qty")
        {



            e.DisplayText = format_number(e.Value);

        }
    }
}
