/*
 * Edits a cash receipt or payment voucher whose lines are staged in tr_p_temps, keyed by the
 * session id and user, before they are posted to transactions. Page_Load opens the shared ODBC
 * connection and, on first load, either copies a saved voucher into staging or starts a new one.
 * Grid batch edits insert, update and delete staging rows. Client callbacks on ASPxCallbackPanel1
 * dispatch on a parameter string to save, delete, renumber, print or re-stamp the header. Session
 * keys doc_tr_id, tr_type and doc_p_tr_id, together with the hf_opt value cbVal ("1" new, "2"
 * edit), carry the voucher state between requests.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Data.Odbc;

using DB;
using DevExpress.Data.Linq.Helpers;
using System.Data;

public partial class userControls_transactions_doc_in : mohaseb.ControlBase
{


 
    /// <summary>
    /// Instance fields are rebuilt on every request with these defaults, so handlers call
    /// get_user_info before any SQL that embeds them.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    /// <summary>
    /// Format template whose {0} takes the company id. It lists customers with their parent account
    /// name, leaving out those whose parent id text begins with 211.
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
    /// Both fields are set in Page_Load; reset_table and get_temp_TRS run their statements on conn,
    /// so they must not be called before it opens.
    /// </summary>
    fun f;
    OdbcConnection conn;

    protected void Page_Init(object sender, EventArgs e)
    {


     

    }

    // the connection Page_Load opens serves this request only
    protected void Page_Unload(object sender, EventArgs e)
    {
        // Guards the case where Page_Load never reached the point where the connection is created.
        if (conn != null)
            conn.Close();
    }

   
   
   
   


    /// <summary>
    /// Runs on every request, including postbacks and callbacks, so the connection and the user ids
    /// are ready for the grid and callback handlers that come later.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        f = define_db();
        conn = new OdbcConnection(f.conn_string);
        conn.Open();


        get_user_info();

        VerifyPermission(2, conn);

        if (!IsPostBack)
        {
            get_user_info();

            VerifyPermission(2, conn);

            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = DevExpress.Web.FormLayoutAdaptivityMode.SingleColumnWindowLimit;

            // Clears any staging rows this session left from an earlier voucher before a document
            // is loaded or a new one begins.
            reset_table();


            // Moving to a different voucher type through query parameter t drops the open document
            // id. Nothing happens here while tr_type is not yet in session.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() != (Request.QueryString["t"]))
            {
                Session["doc_tr_id"] = null;
                Session["tr_type"] = Request.QueryString["t"];
            }
            // An existing voucher is reopened by copying its posted rows into staging and binding
            // the form in edit mode.
            if (Session["doc_tr_id"] != null && Session["tr_type"] != null && Session["doc_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["doc_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text, Session["tr_type"].ToString());
                ASPxFormLayout1.DataBind();

                reset_fields(false);

                // A null date after binding means nothing came back for that id, so the page falls
                // back to an empty new voucher of the requested type.
                if (date_.Value == null)
                {
                    Session["doc_tr_id"] = null;
                    Session["tr_type"] = (Request.QueryString["t"]);
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                }
            }
            else
            {



                if (Request.QueryString["t"] != null)
                    Session["tr_type"] = (Request.QueryString["t"]);

                ASPxFormLayout1.DataBind();
                reset_fields(true);


            }

         

            Page.Title = "سندات قبض/صرف";

           

            // A value of "1" for configuration key 21 shows the cc_cus_id grid column.
            if (get_sys_conf("21") == "1")
                ASPxGridView1.Columns["cc_cus_id"].Visible = true;

       
            // Must follow reset_fields, which gives ASPxRadioButtonList3 its default of 0;
            // cheque_feature calls ToString on that value.
            cheque_feature();
            update_title();
        }




    }

    /// <summary>
    /// Pay type 1 shows the cheque number and date columns and gives the fund field its bank
    /// caption. Any other value hides the columns and uses the fund caption.
    /// </summary>
    void cheque_feature()
    {
        if(ASPxRadioButtonList3.Value.ToString()=="1")
        {
            ASPxGridView1.Columns["cheque_no"].Visible = true;
            ASPxGridView1.Columns["cheque_date"].Visible = true;

            ASPxFormLayout1.FindItemOrGroupByName("fund_name_").Caption = "ح/ البنك:-";

        }
        else
        {
            ASPxGridView1.Columns["cheque_no"].Visible = false;
            ASPxGridView1.Columns["cheque_date"].Visible = false;
            ASPxFormLayout1.FindItemOrGroupByName("fund_name_").Caption = "ح/ الصندوق:-";

        }

    }


    /// <summary>
    /// Loads company, user and branch ids from session into the fields that the SQL builders format
    /// in.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }
    /// <summary>
    /// Argument b is true for an existing voucher. Delete and print then follow the pageDelete and
    /// pageView flags, and add follows pageEdit; a new voucher shows add by pageAdd. The cbVal
    /// value written here is what set_doc_no, bill_save and the print methods use to tell new from
    /// edit.
    /// </summary>
    public void hide_controls(bool b)
    {

        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
       


            if (b) remarks.Focus();

        if (b)
        {

            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible = pageAdd;

        if (b==false)
             hf_opt.Set("cbVal", "1"); //new
        else
            hf_opt.Set("cbVal", "2");//edit
    }



    /// <summary>
    /// Shows the currency price list only when get_tr_currency_list returns at least one row for
    /// bill -3 in this session.
    /// </summary>
    void check_currency()
    {
        fun df = define_db();
        DataTable dtf = df.get_tr_currency_list("-3", Session["user_id"].ToString(), Session["session_id"].ToString());
        if (dtf != null && dtf.Rows.Count > 0)
            curr_price_list.ClientVisible = true;
        else
            curr_price_list.ClientVisible = false;

    }


    /// <summary>
    /// Doubles single quotes so the value can sit inside a '...' literal; for example, O'Neil
    /// becomes O''Neil. A null input stays null, which string.Format renders as an empty string.
    /// </summary>
    string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Gives a quoted literal, or the bare keyword null, for placeholders the SQL leaves unquoted.
    /// For example, 5 becomes '5' and null becomes null.
    /// </summary>
    string sql_literal(object value)
    {
        return value == null ? "null" : "'" + sql_text(value) + "'";
    }


    /// <summary>
    /// Deletes this session's staging rows for which check_user accepts the row's user_id against
    /// the current user.
    /// </summary>
    void reset_table()
    {
        string qr_all = string.Format(@"delete from tr_p_temps where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        f.excute_query_update_del_b(qr_all, conn);

    }

    /// <summary>
    /// Returns the statement without running it. It copies the header remarks into rows of the
    /// current p_id whose remarks are null or empty; insert_row and update_row run it only after
    /// their own write affects a row.
    /// </summary>
    string update_p_remarks()
    {
        return string.Format(@"update tr_p_temps set remarks='" + sql_text(remarks.Text) + "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + @"' ", user_id, Session["session_id"]);
    }
    /// <summary>
    /// Copies a posted voucher into staging. In one transaction it removes staging rows for the
    /// p_id and inserts the posted bill -3 rows of the same company and type, stamped with the
    /// current session and user. p_cc_cus_id comes from the row of the same p_id that has one.
    /// </summary>
    void get_temp_TRS(string session_id, string comp_id_, string 
        user_id_, string tr_id_,string tr_type_)
    {

        reset_table();
        fun f = define_db();
        string delete_previous = string.Format(@"delete from tr_p_temps where p_id='{0}' and session_id='{1}' 
and check_user(user_id,{2}) ", sql_text(tr_id_), session_id, user_id_);



        string insert_qr = string.Format(@"
insert into tr_p_temps(p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
             ,curr_price,p_curr_price,curr_mod ,param1,param2,session_id,user_id,cc_cus_id,p_cc_cus_id,pay_id,cheque_no,cheque_date) 
             select  p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
			 ,curr_price,p_curr_price,curr_mod ,param1,param2,'{2}','{3}' ,cc_cus_id,
(select bb.p_cc_cus_id from transactions_v bb
        where bb.p_id=a.p_id and bb.comp_id=a.comp_id and bb.p_cc_cus_id is not null) p_cc_cus_id
,pay_id,cheque_no,cheque_date
             from transactions_v a
where bill_id=-3 and p_id='{0}' and comp_id='{1}' and check_user(r_user_id,'{3}') 
 and tr_type='{4}'

", sql_text(tr_id_), comp_id_, session_id, user_id_,sql_text(tr_type_));

        f.ExecuteTransaction(new string[] {
            
            delete_previous,  insert_qr}, conn);

        // The copied rows include the counter cash row that bill_save posts; this removes it so
        // the grid shows only the account lines.
        delete_cash_transactions();
    }






    /// <summary>
    /// Argument isNew clears the document id and staging and fills header defaults. Otherwise the
    /// bound values are kept and only the edit-mode buttons and defaults for empty fields apply.
    /// hide_controls runs before set_doc_no because set_doc_no reads the cbVal it writes.
    /// </summary>
    void reset_fields(bool isNew)
    {

        if (isNew)
        {

            Session["doc_tr_id"] = null;
            reset_table();
        }

        hide_controls(!isNew);

      
      
    
        fun f = define_db();

        h_comp_id.Text = comp_id;



        if (fund_name.Text.Length == 0)
        {
            if (isNew)
            {
                // The default fund is the customer named by configuration key 1, falling back to
                // customer id -3 when that lookup returns nothing.
                fund_name.Text = f.excute_query(@"select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);

                if (fund_name.Text.Length == 0)
                    fund_name.Text = f.excute_query(@"select name from customers where id=-3 and comp_id=" + comp_id);
            }
        }

        if (isNew)
        {

            // The date defaults to today and the currency to 0, while a date the form already
            // holds is kept.
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            curr.Value = curr.Value == null ? 0 : curr.Value;
            amount.Text = "";
            remarks.Text = "";
            tr_id.Text = "";
        }

        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // The voucher type comes from query parameter t when present, otherwise 5 (receive).
        if (ASPxRadioButtonList2.Value == null)
            if (Request.QueryString["t"] != null)
            {
                ASPxRadioButtonList2.Value = int.Parse(Request.QueryString["t"]);
          
                update_title();
            }
            else
                ASPxRadioButtonList2.Value = 5;

        // A missing pay type is treated as 0. For a new voucher with pay type 1, the fund is
        // replaced by the customer from configuration key 24, falling back to id -20.
        ASPxRadioButtonList3.Value = ASPxRadioButtonList3.Value == null ? 0 : ASPxRadioButtonList3.Value;
        if (ASPxRadioButtonList3.Value.ToString() == "1")
        {
            if (isNew)
            {
                fund_name.Text = f.excute_query(@"select name from customers where id=(select value_::integer from sys_conf where id=24) and comp_id=" + comp_id);

                if (fund_name.Text.Length == 0)
                    fund_name.Text = f.excute_query(@"select name from customers where id=-20 and comp_id=" + comp_id);
            }
        }

       

        if (isNew)
            set_doc_no(isNew);

       
        


    }

    /// <summary>
    /// Makes the same fund choice that reset_fields makes for a new voucher, but returns the name;
    /// the pay-type callback uses it after the type changes.
    /// </summary>
    string get_def_fund_name()
    {
        fun f = define_db();
        string ret_Val = "";
        if (ASPxRadioButtonList3.Value != null && ASPxRadioButtonList3.Value.ToString() == "1")
        {
            ret_Val = f.excute_query(@"select name from customers where id=(select value_::integer from sys_conf where id=24) and comp_id=" + comp_id);

            if (ret_Val.Length == 0)
                ret_Val = f.excute_query(@"select name from customers where id=-20 and comp_id=" + comp_id);
        }
        else
        {
            ret_Val = f.excute_query(@"select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);

            if (ret_Val.Length == 0)
                ret_Val = f.excute_query(@"select name from customers where id=-3 and comp_id=" + comp_id);

        }

        return ret_Val;
    }



    /// <summary>
    /// The next reference number is the largest numeric p_ref_no plus one within the same company,
    /// voucher type and cash account. For example, existing 7 and 12 give 13, and a null or empty
    /// result gives "1".
    /// </summary>
    void set_doc_no(bool force_update)
    {

        fun f = define_db();

        string qq = f.excute_query(string.Format(@"select max(COALESCE(p_ref_no,0)::numeric)+1  from transactions where comp_id={0} and tr_type='{1}' and cash_id=(select id from customers where name='{2}' and comp_id={0})", comp_id, sql_text(ASPxRadioButtonList2.Value), sql_text(fund_name.Text)));

        doc_ref_no.Text = qq != null && qq.Length > 0 ? qq : "1";

        // A new p_id from f.doc_tr_id2 is taken when none is set yet, or when forced while the
        // voucher is new (cbVal "1").
        if (tr_id.Text.Length == 0 || (force_update == true && hf_opt.Get("cbVal").ToString()=="1"))
        {
            string pid = f.doc_tr_id2;
            tr_id.Text = pid != null && pid.Length > 0 ? pid : "1";
        }


    }
    /// <summary>
    /// Writes one new grid line into staging and returns the rows affected, or 0 when the account,
    /// amount or currency is missing. It also returns 0 when the account is the fund account
    /// itself. Each pp position feeds the placeholder of the same number in the insert.
    /// </summary>
    int insert_row(System.Collections.Specialized.OrderedDictionary NewValues)
    {

        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null)
            return 0;

        // cus_name carries the account id chosen in the grid (RowValidating rejects non-numeric
        // values), so a line may not post against the header fund.
        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;

        fun f = define_db();

        object[] pp = new object[20];
        pp[0] = sql_text(NewValues["cus_name"]);
        pp[1] = sql_text(date_.Text);

        // Receipts (type 5) get in_ = -1 and other types get 1. The amount is stored unsigned in
        // out, so -250 becomes 250.
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5) // p_receive
            pp[2] = "-1";
        else
            pp[2] = "1";

        pp[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        pp[4] = sql_text(NewValues["remarks"]);

     
            pp[5] = "-3";
       
        pp[6] = sql_text(fund_name.Text);
        pp[7] = comp_id;

        pp[8] = sql_text(NewValues["curr_name"]);

        pp[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());

        pp[10] = user_id;
        pp[11] = Session["session_id"];
        pp[12] = sql_text(curr.Value);
        pp[13] = sql_text(tr_id.Text);
        pp[14] = sql_text(remarks.Text);
        pp[15] = sql_text(doc_ref_no.Text);
        // cc_cus_id sits unquoted in the SQL, so sql_literal supplies either a quoted value or
        // null.
        pp[16] = sql_literal(NewValues["cc_cus_id"]);

        pp[17] = int.Parse(ASPxRadioButtonList3.Value.ToString());
        pp[18] = sql_text(NewValues["cheque_no"]);

        pp[19] = NewValues["cheque_date"];
        if (pp[17] == null) pp[17] = System.Data.SqlTypes.SqlBoolean.Null;
        // The cheque date is sent as yyyy-MM-dd; an empty string becomes SQL null through the case
        // expression, as an empty cheque number does.
        if (NewValues["cheque_date"]!=null)
            pp[19] = Convert.ToDateTime(NewValues["cheque_date"]).ToString("yyyy-MM-dd");
        else
            pp[19] = "";
        
        string qq = string.Format(@"insert into tr_p_temps(cus_id,date_,p_date,""in_"",out,remarks,bill_id,cash_id,
            curr_id,tr_type,user_id,session_id,param2,p_curr_id,p_id,p_remarks,p_ref_no
,cc_cus_id,pay_id,cheque_no,cheque_date)
            values('{0}',date('{1}'),date('{1}'),'{2}','{3}','{4}','{5}'
            ,(select id from customers where name='{6}' and comp_id={7}),'{8}',{9},{10},'{11}',''
            ,'{12}','{13}','{14}','{15}',{16},{17},
(case when length('{18}')=0 then null else '{18}' end),
date(case when length('{19}')=0 then null else '{19}' end)
)
", pp);

        string qq_update_p_remarks = update_p_remarks();//update p_remarks for related records 
        int r = f.excute_query_update_del(qq);
        if (r > 0) f.excute_query_update_del(qq_update_p_remarks);
        return r;
    }

    /// <summary>
    /// Rewrites the staging row whose no_ equals the grid key, limited to this session and user.
    /// Validation and the sign and amount rules match insert_row, and it returns the rows affected.
    /// </summary>
    int update_row(System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
    {
        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null)
            return 0;

        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;

        fun f = define_db();

        object[] pp = new object[21];
        pp[0] = sql_text(NewValues["cus_name"]);
        pp[1] = sql_text(date_.Text);

        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5) // p_receive
            pp[2] = "-1";
        else
            pp[2] = "1";

        pp[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        pp[4] = sql_text(NewValues["remarks"]);

       
            pp[5] = "-3";
       


        pp[6] = sql_text(fund_name.Text);
        pp[7] = comp_id;

        pp[8] = sql_text(NewValues["curr_name"]);

        pp[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());

        pp[10] = user_id;
        pp[11] = Session["session_id"];
        pp[12] = sql_text(curr.Value);
        pp[13] = sql_text(tr_id.Text);
        pp[14] = sql_text(remarks.Text);
        pp[15] = sql_text(doc_ref_no.Text);
        pp[16] = sql_text(Keys["id"]);

        pp[17]= sql_literal(NewValues["cc_cus_id"]);

        pp[18] = int.Parse(ASPxRadioButtonList3.Value.ToString());
        pp[19] = sql_text(NewValues["cheque_no"]);
        pp[20] = NewValues["cheque_date"];
        if (pp[18] == null) pp[18] = System.Data.SqlTypes.SqlBoolean.Null;

        if (NewValues["cheque_date"] != null)
            pp[20] = Convert.ToDateTime(NewValues["cheque_date"]).ToString("yyyy-MM-dd");
        else
            pp[20] = "";
        string qq = string.Format(@"update tr_p_temps set cus_id='{0}',
date_=date('{1}'),""in_""='{2}',out='{3}',
remarks='{4}',bill_id='{5}',cash_id=(select id from customers where name='{6}' and comp_id={7})
,curr_id='{8}',tr_type='{9}',user_id='{10}',session_id='{11}'
,p_date=date('{1}'),p_curr_id='{12}',p_remarks='{14}',cc_cus_id={17}
,pay_id={18},cheque_no=case when length('{19}')=0 then null else '{19}' end
,cheque_date=date(case when length('{20}')=0 then null else '{20}' end)
where no_='{16}' and session_id='{11}' and user_id={10};", pp);
        string qq_update_p_remarks = update_p_remarks();//update p_remarks for related records 
        int r = f.excute_query_update_del(qq);
        if (r > 0) f.excute_query_update_del(qq_update_p_remarks);


        return r;
    }


    /// <summary>
    /// Removes one staging row for this session and user, matched by no_ against the row's id
    /// value. It returns 0 without running SQL when the grid key is missing.
    /// </summary>
    int delete_row(System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;

        fun f = define_db();

        object[] pp = new object[13];
        pp[0] = NewValues["cus_name"];
        pp[1] = date_.Text;

        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5) // p_receive
            pp[2] = "-1";
        else
            pp[2] = "1";

        pp[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        pp[4] = NewValues["remarks"];

      
            pp[5] = "-3";
        
        pp[6] = fund_name.Text;
        pp[7] = comp_id;

        pp[8] = NewValues["curr_name"];

        pp[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());

        pp[10] = user_id;
        pp[11] = Session["session_id"];
        pp[12] = sql_text(NewValues["id"]);


        string qq = string.Format(@"delete from  tr_p_temps  where no_='{12}' and session_id='{11}'
        and user_id={10};", pp);



        return f.excute_query_update_del(qq);

    }

    /// <summary>
    /// Rebinding makes the grid read the staging rows again after SQL changes.
    /// </summary>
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
    /// Depth-first search. It first tries parent.FindControl, then each child subtree in order, and
    /// returns the first match or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {

        Control res = parent.FindControl(id);

        if (res == null)
        {

            for (int i = 0; i < parent.Controls.Count; i++)
            {
                res = FindControlDeep(parent.Controls[i], id);

                if (res != null)
                {

                    break;
                }
            }

        }

        return res;
    }


    /// <summary>
    /// Opens the add-account popup inside the add_account control, prefilled with the typed name
    /// and the company id. An empty name does nothing.
    /// </summary>
    void add_account_screen(string doc_ref_no_add)
    {


        if (doc_ref_no_add.Length == 0)
            return;

        ASPxCallbackPanel ASPxCallbackPanel2 = (ASPxCallbackPanel)add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;

        ASPxPopupControl ASPxPopupControl2 = (ASPxPopupControl)ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel ASPxPanel1 = (ASPxPanel)ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox acc_name_add = (ASPxTextBox)ASPxPanel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = (ASPxComboBox)ASPxPanel1.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxHiddenField hf_comp_id = (ASPxHiddenField)ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);



        ASPxPopupControl2.ShowOnPageLoad = true;
        acc_name_add.Text = doc_ref_no_add;
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Opens the currency-price popup with the header currency and voucher date prefilled. Currency
    /// 0 needs no price, so it returns at once.
    /// </summary>
    void add_currency_price()
    {

        if (curr.Value.ToString() == "0")
            return;

        ASPxCallbackPanel ASPxCallbackPanel2 = (ASPxCallbackPanel)add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;

        ASPxPopupControl ASPxPopupControl2 = (ASPxPopupControl)ASPxCallbackPanel2.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel ASPxPanel1 = (ASPxPanel)ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox curr_name_add = (ASPxTextBox)ASPxPanel1.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_date_add = (ASPxTextBox)ASPxPanel1.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_price_value = (ASPxSpinEdit)ASPxPanel1.FindControl("curr_price_value") as ASPxSpinEdit;

        ASPxHiddenField hf_comp_id = (ASPxHiddenField)ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);



        ASPxPopupControl2.ShowOnPageLoad = true;
        curr_name_add.Text = curr.Text;
        curr_date_add.Text = date_.Text;
        curr_price_value.Focus();
    }

    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {

        refresh_gv();

    }

    /// <summary>
    /// Sets the title and account-group captions, one pair for type 5 (receive) and the other for
    /// every other type.
    /// </summary>
    void update_title()
    {

        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";

        }
        else
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";

        }

    }


    /// <summary>
    /// Re-stamps staging rows with the header date, currency and cash account, and zeroes
    /// curr_price, p_curr_price and curr_mod. With false, only rows of the current p_id change.
    /// With true, every row of the session is changed and also gets the current p_id, type and in_
    /// sign, which is what a type change needs.
    /// </summary>
    void update_doc_total(bool new_p_id)
    {

        fun f = define_db();
        string pp_in = "0";
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5) // p_receive
        {
            pp_in = "-1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";

        }
        else //p_payment
        {
            pp_in = "1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";
        }

        string qq = "";
        if (new_p_id == false)
            qq = string.Format(@"update tr_p_temps set curr_price=0,p_date=date('" + sql_text(date_.Text) + "'),date_=date('" + sql_text(date_.Text) + "'),p_curr_id='" + sql_text(curr.Value) + "',p_curr_price=0,curr_mod=0,cash_id=(select id from customers where name='" + sql_text(fund_name.Text) + "'  and comp_id='" + comp_id + @"')   where p_id='" + sql_text(tr_id.Text) + "' and session_id='{0}' and user_id={1}", Session["session_id"], user_id);
        else
            qq = string.Format(@"update tr_p_temps set curr_price=0,p_date=date('" + sql_text(date_.Text) + "'),date_=date('" + sql_text(date_.Text) + "'),p_curr_id='" + sql_text(curr.Value) + "',p_curr_price=0,curr_mod=0,cash_id=(select id from customers where name='" + sql_text(fund_name.Text) + "'  and comp_id='" + comp_id + @"')   , p_id='" + sql_text(tr_id.Text) + "',tr_type='" + sql_text(ASPxRadioButtonList2.Value) + "',in_=" + pp_in + " where session_id='{0}' and user_id={1}", Session["session_id"], user_id);

        // The grid is rebound only when the update changed at least one row.
        if (f.excute_query_update_del(qq) > 0)
            refresh_gv();

    }

    /// <summary>
    /// Three statements in one ExecuteTransaction. The first removes counter rows, where cus_id
    /// equals cash_id and in_ does not match the type's line sign; for a receipt, lines carry -1
    /// and the counter row carries 1, so only the counter row goes. The others zero the price where
    /// the currency is 0.
    /// </summary>
    void delete_cash_transactions()
    {
        //here I delete the extra rows could be entered by mistake in cash screen

        string qq = string.Format(@"delete from tr_p_temps where bill_id=-3 and cus_id=cash_id 
               and in_<>(case when tr_type=6 then 1 when tr_type=5 then -1 else 0 end)
          and cash_id=
         (select id from customers where name = '" + sql_text(get_fund_name()) + "' and comp_id=" + comp_id + ") and session_id='{0}' and check_user(user_id,{1})", Session["session_id"], user_id);

        //this query to set currency in case no currency set on the screen
        string qq1 = string.Format(@"update tr_p_temps set curr_price=0 where curr_id=0
    and session_id='{0}' and user_id={1}", Session["session_id"], user_id);


        string qq2 = string.Format(@"update tr_p_temps set p_curr_price=0 where p_curr_id=0
           and session_id ='{0}'
        and check_user(user_id,{1})", Session["session_id"], user_id);


        fun qaf = define_db();
        qaf.ExecuteTransaction(new string[] { 
        qq,qq1,qq2});





    }
    /// <summary>
    /// For a saved voucher, it returns the cash account stored on the first staging row by no_, so
    /// counter rows filed under the old fund are still found after the user changes fund_name.
    /// Otherwise it returns the field text.
    /// </summary>
    public string get_fund_name()
    {
        //this function make verficaion of exist of transactions with fund_name cell value;

        if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString().Length == 0)
            return fund_name.Text;

        fun f = define_db();

        string qq = string.Format(@"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id='{0}' and session_id='{1}' and user_id={2} and b.comp_id={3} order by no_ limit 1",
                    sql_text(Session["doc_tr_id"]),
                    Session["session_id"], user_id, comp_id);

        return f.excute_query(qq);

    }

    /// <summary>
    /// Posts the staged voucher. After a license check and a non-empty grid check, it re-stamps the
    /// header, replaces the posted rows when editing, copies the lines and adds one counter cash
    /// row. Argument reset picks whether the form then starts a new voucher or reloads this one.
    /// </summary>
    void bill_save(bool reset)
    {

        



        fun f = define_db();
        if (f.check_lisence() == false)
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if ((ASPxGridView1.VisibleRowCount) == 0)
            return;


       

        //to avoid duplicate doc_ref_no
      
        if (f.get_doc_tr_id_check3(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, fund_name.Text, comp_id) > 0)
            set_doc_no(false);

       
        //check_duplicate_doc_no
        if (hf_opt.Get("cbVal").ToString() == "1")//new doc
        if (f.get_doc_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, comp_id) > 0)
                return;

        // Counter rows are stripped first, so the staging rows hold only lines before the counter
        // row is built from them.
        delete_cash_transactions();

        object[] qu_up = new object[14];
        qu_up[0] = sql_text(tr_id.Text);
        // qu_up positions feed the numbered placeholders of every statement below; {1} is the
        // voucher total from get_doc_account_pending.
        qu_up[1] = f.get_doc_account_pending(Session["session_id"].ToString(), user_id, tr_id.Text, comp_id);
        qu_up[2] = sql_text(remarks.Text);
        qu_up[3] = sql_text(doc_ref_no.Text);
        qu_up[4] = sql_text(date_.Text);
        qu_up[5] = "-3";
        qu_up[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        qu_up[7] = sql_text(fund_name.Text);
        qu_up[8] = Session["session_id"];
        qu_up[9] = user_id;
        qu_up[10] = comp_id;
        qu_up[11] = user_id;
        qu_up[12] = sql_literal(cc_cus_id.Value);
        qu_up[13] = sql_literal(ASPxRadioButtonList3.Value);



        // When editing a saved voucher, the recorded r_user_id is read back from the posted rows
        // and used in place of the current user.
        if (hf_opt.Get("cbVal").ToString() == "2")
        {
            if (Session["doc_tr_id"] != null && Session["doc_tr_id"].ToString() != "")
                qu_up[11] = f.excute_query(string.Format(@"select distinct r_user_id from transactions where p_id='{0}' and comp_id={10} 
   and bill_id=-3 and p_id<>0", qu_up));

        }
        string qq = string.Format(
           
            @"update tr_p_temps set
p_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}',tr_type='{6}',
cash_id=(select id from customers where name='{7}' and comp_id='{10}'),pay_id={13}
where p_id='{0}' and session_id='{8}' and user_id='{9}'
", qu_up);


        string qq_delete = string.Format(@"delete from transactions 
where p_id='{0}' and comp_id='{10}' and bill_id=-3 and p_id<>0 ", qu_up
                );

        // Copies each staging line of the voucher into transactions, with company {10} and
        // recorder {11}.
        string qq_insert = string.Format(@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
    ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
    p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod ,param1,param2,user_id,r_user_id,comp_id
,cc_cus_id,pay_id,cheque_no,cheque_date)

    select p_id,p_amount,p_remarks,p_ref_no
,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,tr_type,
cash_id,curr_mod ,param1,param2,user_id,{11},{10} ,cc_cus_id,pay_id,cheque_no,cheque_date
     from tr_p_temps where p_id='{0}' and session_id='{8}' and user_id='{9}' ", qu_up);


        //2- cash/bank transaction

        string qq_cash = string.Format(@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
          ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
          p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod,param2,user_id,r_user_id,comp_id
,p_cc_cus_id,pay_id)
          select p_id,p_amount,p_remarks,p_ref_no
          ,cash_id,t_cus_id
          ,'{1}',in_*-1,
          p_curr_id, p_curr_id
          , bill_id, 
(select name from tran_type where id={6})||
(case when p_remarks=null or p_remarks='' then '' else
'/' || p_remarks end)
          || '#' || p_ref_no,
          date_, p_date,
          p_curr_price, p_curr_price
          , tr_type, cash_id, curr_mod, param2,user_id,{11},{10},{12},{13}
           from tr_p_temps where p_id='{0}' and session_id='{8}' and user_id='{9}' 
order by p_id desc limit 1 ", qu_up);



        int r = 0;
        // Edit mode needs pageEdit and otherwise writes nothing. New mode sends users without
        // pageAdd to login. Only edit mode deletes the old posted rows first.
        if (hf_opt.Get("cbVal").ToString() == "2") //edit mode
        {
            if (pageEdit)
                r = f.ExecuteTransaction(new string[] { qq, qq_delete, qq_insert, qq_cash });
        }
        else
        {
            if (pageAdd == false) { redirect_login(); return; }
            r = f.ExecuteTransaction(new string[] { qq, qq_insert, qq_cash });

        }
        if (r > 0)
        {

            // On a new-voucher save, doc_p_tr_id keeps the saved id for the print page before the
            // form clears. Otherwise the id stays open in edit mode.
            if (reset == true) //new mode
            {
                Session["doc_p_tr_id"] = qu_up[0];
                tr_id.Text = "";
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            else//edit mode
            {
                Session["doc_tr_id"] = qu_up[0];
                tr_id.Text = Session["doc_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);

            }
            refresh_gv();


        }

        // The redirect to prevPage happens whether or not the save wrote anything.
        if (Context.Items["prevPage"] != null)
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());



    }


    /// <summary>
    /// Deletes the posted rows of the current p_id for bill -3 and the current type. After a
    /// license check, a non-empty grid check and the delete permission check, it resets to a new
    /// voucher, whose reset_table clears the staging rows.
    /// </summary>
    void bill_delete()
    {
        fun f = define_db();
        if (f.check_lisence() == false)
        { DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx"); return; }
        if ((ASPxGridView1.VisibleRowCount) == 0)
            return;

        if (pageDelete == false) { redirect_login(); return; }
        string qq = string.Format(@"delete from transactions 
where p_id='{0}' and comp_id='{10}' and bill_id=-3 and p_id<>0 and tr_type={6}
", sql_text(tr_id.Text), GetTotalSummaryValue(), remarks.Text, doc_ref_no.Text, date_.Text, "-3", int.Parse(ASPxRadioButtonList2.Value.ToString()), fund_name.Text, Session["session_id"], user_id, comp_id);

        int r = f.ExecuteTransaction(new string[] {  qq });
        if (r > 0) //delete successfully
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
    /// Dispatches client callbacks on the parameter: -200, -300, 1 save, -1 delete, 2, 3, 4, 5, 13,
    /// 14, or any other text as an account name. An empty parameter does nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {


       

        get_user_info();
        restore_fund_name();

        if ((e.Parameter.Length) > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
                return;
            }
                else
            if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;
            }
            else

                if (e.Parameter.ToString().Equals("1"))
            {

                // A save in a non-zero currency that has no price on the voucher date opens the
                // price popup and stops; the user must save again afterwards.
                if (curr.Value.ToString() != "0")
                if (check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    add_currency_price();
                    return;
                }

                bill_save(true);
                return;

            }
            else
                if (e.Parameter.ToString().Equals("-1"))
                {
                    bill_delete();
                    return;

                }
                else
                    if (e.Parameter.ToString().Equals("2")) //doc_total value changed
                    {
                        update_doc_total(false);
                        return;
                    }
                    else
                        if (e.Parameter.ToString().Equals("3")) //fund_name changed
                        {

                            // The staging rows are re-stamped only once hf holds cbVal. The
                            // accounts source is then rebound with the new fund name as its
                            // parameter.
                            if ((hf.Get("cbVal")) != null)
                                update_doc_total(false);

                            SqlDataSource_accounts.SelectParameters["fund_name"].DefaultValue = fund_name.Text;

                            SqlDataSource_accounts.DataBind();

                            return;
                        }
                        else
                        if (e.Parameter.ToString().Equals("4")) // doc_type changed value changed
                        {

                            Session["tr_type"] = ASPxRadioButtonList2.Value;
                            // An unsaved voucher is re-opened through a client redirect to
                            // add_doc.aspx with the new type. A saved one gets a new reference
                            // number, and all staging rows take the new type and sign.
                            if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString() == "")
                            {
                                ASPxCallbackPanel1.JSProperties["cp_redirect2"] = true;
                                ASPxCallbackPanel1.JSProperties["cp_redirect_url2"] = "add_doc.aspx?t=" + ASPxRadioButtonList2.Value;
                            }
                            else
                                set_doc_no(false);


                            update_doc_total(true);



                            return;
                        }
                        else if (e.Parameter.ToString().Equals("5")) //print
                        {
                            print_bill();
                            return;

                        }

                        else if (e.Parameter.ToString().Equals("13")) //print
                        {

                            print_bill2();
                            return;

                        }
                        else if (e.Parameter.ToString().Equals("14")) //pay_type changed
                        {

                            // After a pay type change, an unsaved voucher takes that type's
                            // default fund, is reset and gets a fresh number. A saved one only
                            // gets a new reference number.
                            cheque_feature();
                            if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString() == "")
                            {
                                fund_name.Text = get_def_fund_name();
                                ASPxFormLayout1.DataBind();
                                reset_fields(true);
                                set_doc_no(true);

                            }
                            else
                                set_doc_no(false);

                            return;

                        }
            
                        else
                        {


                            //after ensured no change in option fund id or year
                            if (is_number(e.Parameter.ToString()) == false && check_cus_exist(e.Parameter.ToString(), comp_id) == 0)
                            {
                                if (ASPxRadioButtonList2.Value.ToString() != Request.QueryString["t"])
                                {
                                    ASPxFormLayout1.DataBind();
                                    reset_fields(true);
                                }
                                add_account_screen(e.Parameter.ToString());
                            }
                              
                        }
        }
    }

    /// <summary>
    /// Saves without resetting, so a new voucher becomes an edit. reset_fields(false) sets cbVal to
    /// "2", so the next check copies the saved id into doc_p_tr_id before the client is sent to
    /// print_doc.aspx.
    /// </summary>
    void print_bill()
    {


        
     
            bill_save(false);




            if (hf_opt.Get("cbVal").ToString() == "2") //edit mode
                Session["doc_p_tr_id"] = tr_id.Text;

            Session["tr_type"] = ASPxRadioButtonList2.Value;

            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";

        

    }

    /// <summary>
    /// Saves and starts a new voucher, and bill_save leaves the saved id in doc_p_tr_id. cbVal is
    /// still "2" only when an edit failed to save, in which case the open id is used. The client is
    /// redirected only when an id is present.
    /// </summary>
    void print_bill2()
    {



        






            bill_save(true);


            
                if (hf_opt.Get("cbVal").ToString() == "2") //edit mode
                Session["doc_p_tr_id"] = tr_id.Text;

            //close page and print view page


            if (Session["doc_p_tr_id"] == null) return;

            Session["tr_type"] = ASPxRadioButtonList2.Value;

            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";

        

    }

    
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }

    
    /// <summary>
    /// Marks the event cancelled and ends the grid's edit mode.
    /// </summary>
    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }


    /// <summary>
    /// Applies a batch edit to staging: deletions first, then inserts and updates. When
    /// RowValidating has flagged cpHasErrors, it stops after the deletions and leaves the event
    /// unhandled. Setting Handled stops the grid from writing through its own data source.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();

        restore_fund_name();

            fun f = define_db();
            ASPxGridView gridView = sender as ASPxGridView;


            foreach (ASPxDataDeleteValues values in e.DeleteValues)
                delete_row(values.Values, values.Keys);

            if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
            {

                e.Handled = false;
                return;


            }
            foreach (ASPxDataInsertValues values in e.InsertValues)
                insert_row(values.NewValues);


            foreach (ASPxDataUpdateValues values in e.UpdateValues)
                update_row(values.NewValues, values.Keys);


            e.Handled = true;

       
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

    }

    /// <summary>
    /// New grid lines default to the header currency, or 0 when none is chosen.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {



        if (curr.Value == null)
            e.NewValues["curr_name"] = 0;
        else
            e.NewValues["curr_name"] = curr.Value;

    }

    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {

        update_row(e.NewValues, e.Keys);


    }
    /// <summary>
    /// Reused by RowValidating, which clears and refills it on each call.
    /// </summary>
    List<string> col_names = new List<string>();
    
    /// <summary>
    /// Marks required account, currency and amount cells. It treats a non-numeric account as an
    /// unknown name and tells the client, through JS properties, to offer adding it. For payments
    /// (type 6), with configuration key 14 at "0", it also refuses lines that would exceed the fund
    /// balance.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        fun f = define_db();

        col_names.Clear();
        col_names.Add("cus_name");
        col_names.Add("curr_name");
        col_names.Add("amount");

        foreach (GridViewColumn col in ASPxGridView1.Columns)
        {

            GridViewDataColumn dataColumn = col as GridViewDataColumn;

            if (dataColumn == null) continue;

            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
            }

        }

        if (e.NewValues["cus_name"] == null)
            return;

        if (e.NewValues["cus_name"].ToString() == fund_name.Text)
            return;

        if (is_number(e.NewValues["cus_name"].ToString()) == false)
        {


            e.Errors[ASPxGridView1.Columns["cus_name"]] = e.NewValues["cus_name"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["cus_name"].ToString();


        }



        if (e.NewValues["amount"] == null) return;


        //avoid_negative_accounts
        if (Session["tr_type"] != null && Session["tr_type"].ToString() == "6")
        {
            string qu2 = f.excute_query(@"select value_ from sys_conf where id=14");

            if (qu2 == "0")
            {


                double account_bal = f.get_account_bal(fund_name.Text, comp_id, curr.Value.ToString());
                double pending_amount = 0;

                pending_amount = f.get_doc_account_pending(Session["session_id"].ToString(), user_id, tr_id.Text, comp_id);


                double amount_new_line = double.Parse(e.NewValues["amount"].ToString());

                // An edited row's old amount is taken out of the pending total. For example,
                // balance 1000 and pending 700 including the row's old 200 give 500; a new amount
                // of 600 makes 1100 > 1000, so the error shows 500 remaining.
                if (!e.IsNewRow)
                  pending_amount -= double.Parse(e.OldValues["amount"].ToString());

                double remian_new = account_bal - pending_amount;

            
                if (( pending_amount + amount_new_line) > account_bal)
                    e.Errors[ASPxGridView1.Columns["amount"]] = "رصيد " + fund_name.Text + " المتبقي: " + remian_new;
            }
        }

    }



    /// <summary>
    /// Keeps the first error text recorded for a column and ignores later ones.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }


    /// <summary>
    /// Single-row deletes remove the matching staging row just as the batch path does.
    /// </summary>
    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {

        delete_row(e.Values, e.Keys);

    }


    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// Reads the grid total tagged C2_Sum as an unsigned number, so -1500 becomes 1500. First
    /// throws if no summary item has that tag.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
      
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => ((ASPxSummaryItem)i).Tag == "C2_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));

    }


  

    /// <summary>
    /// Hides the add button while a grid row is being edited.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {




        ASPxButton btnAdd = sender as ASPxButton;
        btnAdd.Visible = !ASPxGridView1.IsEditing;




    }



    protected void ASPxGridView1_ParseValue(object sender, ASPxParseValueEventArgs e)
    {


    }

   
    protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
    {
      
        bool isNewRowEditing = ASPxGridView1.IsNewRowEditing;
    }


    /// <summary>
    /// The header amount must equal the grid total as text. A total of 1500 accepts "1500" but not
    /// "1500.00", and the error shows the expected total.
    /// </summary>
    protected void amount_Validation(object sender, DevExpress.Web.ValidationEventArgs e)
    {



        string doc_total_value = GetTotalSummaryValue().ToString();

        if (doc_total_value.Length == 0)
        {
            e.IsValid = true;
            return;

        }

        if (!amount.Text.Equals(doc_total_value))
        {
            e.IsValid = false;
            e.ErrorText = "*" + doc_total_value;
            return;
        }
        else
        {

            e.IsValid = true;


        }
        if (amount.Text.Length == 0)
            amount.Text = doc_total_value;
    }


   
    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {


    }

  
    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {

    }
  
    

    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)

    {

    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Amount cells are shown through format_number instead of their raw value.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {

        if (e.Column.FieldName == "amount")

            e.DisplayText = format_number(e.Value);




    }



    /// <summary>
    /// Clears the link target of the fund hyperlink when it initialises.
    /// </summary>
    protected void fund_name_Init(object sender, EventArgs e)
    {


        ASPxHyperLink ASPxHyperLink1 = (ASPxHyperLink)sender;

        ASPxHyperLink1.NavigateUrl = "";






    }
}
