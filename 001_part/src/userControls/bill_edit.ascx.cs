/*
 * Edits one sales or purchase bill: header fields sit in a form layout, and the item lines are
 * batch-edited in a grid backed by the per-session scratch table items_temp. Page_Load decides
 * between a new bill and an opened one from Session and the query string, copies the lines of an
 * opened bill into items_temp, and caches sys_conf settings as Session["param_N"]. Grid batch
 * edits run through insert_row, update_row and delete_row, which write SQL against items_temp.
 * Numeric commands sent to the callback panel drive saving, deleting, discounting and printing.
 * bill_save copies items_temp into bills and bill_transactions in one transaction, and the print
 * path then redirects, stores a JSON record or prints directly, as sys_conf 10 selects. Session
 * keys comp_id, user_id, br_id and session_id must be set before any handler runs, and the keys
 * tr_type, bill_tr_id, b_tr_id and p_tr_id carry the bill's state between requests.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Authentication;
using System.Text;
using System.Threading;

using System.Drawing.Imaging;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Printer;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Linq;
using DevExpress.Web.Data;
using System.Collections.Generic;
using System.Xml;
using QRCoder;
using Resources;
using Microsoft.AspNet.Identity.Owin;
using Newtonsoft.Json;
public partial class userControls_bill_edit : mohaseb.ControlBase
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    /// <summary>
    /// Declared with new, so it hides a member of the same name in mohaseb.ControlBase; code in
    /// this class reaches this text box, while base-class code keeps using its own member.
    /// </summary>
    protected new DevExpress.Web.ASPxTextBox h_comp_id;
    protected DevExpress.Web.ASPxSpinEdit ASPxFormLayout1_E1;
    protected DevExpress.Web.ASPxSpinEdit doc_ref_no;
    protected DevExpress.Web.ASPxDateEdit date_;
    protected DevExpress.Web.ASPxCheckBox chk_is_back;
    protected DevExpress.Web.ASPxRadioButtonList ASPxRadioButtonList2;
    protected SqlDataSource SqlDataSource_tran_type;
    /// <summary>
    /// Checked in amount_Validation against the full summary text that GetTotalSummaryValue builds,
    /// not against a plain number.
    /// </summary>
    protected DevExpress.Web.ASPxSpinEdit amount;
    protected DevExpress.Web.ASPxDateEdit due_date;
    protected DevExpress.Web.ASPxComboBox br_name;
    protected SqlDataSource SqlDataSource_branches;

    protected DevExpress.Web.ASPxComboBox cus_name;
    protected SqlDataSource SqlDataSource_accounts;
    protected DevExpress.Web.ASPxComboBox curr;
    protected SqlDataSource SqlDataSource_curr;
    protected DevExpress.Web.ASPxHyperLink fund_name;
    protected DevExpress.Web.ASPxTextBox remarks;
    protected DevExpress.Web.ASPxComboBox cc_cus_id;
    protected SqlDataSource SqlDataSource_cc_customers;
    protected DevExpress.Web.ASPxTextBox tr_id;
    protected DevExpress.Web.ASPxHiddenField h_item_id;
    protected SqlDataSource SqlDataSource_tax;
    protected DevExpress.Web.ASPxHint ASPxHint1;
    protected DevExpress.Web.GridViewCommandColumnCustomButton item_help;
    protected DevExpress.Web.ASPxGridView ASPxGridView1;
    /// <summary>
    /// Whole-bill discount. GetTotalSummaryValue3 reads it as a percentage when discount_type is
    /// "0" and as an amount otherwise; update_doc_total spreads it over the lines in items_temp.
    /// </summary>
    protected DevExpress.Web.ASPxSpinEdit discount;
    protected DevExpress.Web.ASPxRadioButtonList discount_type;
    protected SqlDataSource SqlDataSource_discount_type;
    /// <summary>
    /// Paid amount; update_reset_amount compares it with the net bill total to show either the
    /// change due or a shortfall message.
    /// </summary>
    protected DevExpress.Web.ASPxSpinEdit p_amount;
    protected DevExpress.Web.ASPxLabel label_error;
    protected DevExpress.Web.ASPxButton btn_add;

    protected DevExpress.Web.ASPxButton btn_delete;
    protected DevExpress.Web.ASPxButton btn_print;
    protected DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
    protected userControls_add_cash_account add_cash_account;
    protected userControls_add_account add_account;
    protected userControls_add_item add_item;
    protected userControls_add_curr_price add_curr_price;
    protected DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    /// <summary>
    /// Shared by client and server under two keys: "cbVal" holds the fund account name (see
    /// restore_fund_name and callback command 3), and "cpVal" holds a "-1|item|unit" request that
    /// OnItemsRequestedByFilterConditionX parses.
    /// </summary>
    protected DevExpress.Web.ASPxHiddenField hf;
    /// <summary>
    /// Holds the document number of the opened bill; reset_fields puts it into the remark text of a
    /// return bill.
    /// </summary>
    protected DevExpress.Web.ASPxHiddenField hf_tr_id;
    /// <summary>
    /// Gives the client the id of the bill that a return is being made from; callback command 6
    /// sets it.
    /// </summary>
    protected DevExpress.Web.ASPxHiddenField hf_b_tr_id;
    /// <summary>
    /// "1" while a new bill is being entered and "2" once a saved bill is shown; hide_controls sets
    /// it, and bill_save, bill_delete and the print methods branch on it.
    /// </summary>
    protected DevExpress.Web.ASPxHiddenField hf_opt;
    protected SqlDataSource SqlDataSource_gv;
    protected SqlDataSource SqlDataSource_items;
    protected SqlDataSource SqlDataSource_units;
    protected SqlDataSource SqlDataSource1;
    protected SqlDataSource SqlDataSource_end_date2;
    protected SqlDataSource SqlDataSource_end_date;
    /// <summary>
    /// The client sets it to "1" when header values changed, so callback command 11 recalculates
    /// the discount before it checks the paid amount.
    /// </summary>
    protected DevExpress.Web.ASPxHiddenField hf_change;


    protected DefaultProfile Profile
    {
        get { return ((DefaultProfile)this.Context.Profile); }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }
    /// <summary>
    /// Starting values only; get_user_info overwrites all three from Session at the start of each
    /// handler that calls it.
    /// </summary>
    private string comp_id = "0", user_id = "1", br_id = "0";
    /// <summary>
    /// Composite format string with {0} for the company id; callers append a WHERE clause against
    /// the outer alias a, using the inner aliases acc_id, acc_name and phone.
    /// </summary>
    private string sql_search = @"
        select a.id ,a.acc_id,a.acc_name  ,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0}
      
        ) as a ";
    /// <summary>
    /// Cleared and refilled on each RowValidating call, so it holds only the names of the required
    /// grid columns.
    /// </summary>
    private List<string> col_names = new List<string>();
    /// <summary>
    /// The sys_conf table from the latest get_params call; the Session["param_N"] keys that
    /// get_params fills are what other methods read.
    /// </summary>
    private DataTable dt_param;

    /// <summary>
    /// reset_sessions_info from the base class runs first; after it, the three Session keys must
    /// exist, or ToString throws a NullReferenceException.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        //check session variables
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil; null turns into an empty string.
    /// </summary>
    private string sql_escape(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Returns the trimmed text only if it parses as a signed decimal with an optional point under
    /// the invariant culture; otherwise it returns "". For example "-12.5" passes, while "1,000"
    /// and "1e3" return "" because thousands separators and exponents are not allowed.
    /// </summary>
    private string sql_number(object value)
    {
        if (value == null)
            return "";
        // SqlInt32.Null and SqlBoolean.Null print as "Null", which bill_save splices into its SQL
        // as a NULL literal for a missing customer or cost center.
        if (value is INullable && ((INullable)value).IsNull)
            return value.ToString();
        // Invariant formatting keeps a double such as 12.5 as "12.5" even when the server culture
        // uses a comma for decimals.
        string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
        decimal number;
        return decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
            CultureInfo.InvariantCulture, out number) ? text : "";
    }

    #region grid events
    /// <summary>
    /// Sets up the item column's combo box to list SqlDataSource_items, showing the name field and
    /// storing the integer item_id field.
    /// </summary>
    private void bind_items()
    {
        DevExpress.Web.GridViewDataComboBoxColumn comboBoxColumn1
            = ((DevExpress.Web.GridViewDataComboBoxColumn)(ASPxGridView1.Columns["item_id"]));

        comboBoxColumn1.PropertiesComboBox.DataSource = SqlDataSource_items;
        comboBoxColumn1.PropertiesComboBox.TextField = "name";
        comboBoxColumn1.PropertiesComboBox.ValueField = "item_id";
        comboBoxColumn1.PropertiesComboBox.ValueType = typeof(int);
        return;

    }


    protected void Page_Init(object sender, EventArgs e)
    {


    }


    /// <summary>
    /// Reloads sys_conf into Session and then applies two settings: param_15 "0" locks the price
    /// and total columns, and param_16 "0" or "1" hides or shows the paid-amount item. Because
    /// get_params sets a key only for rows it finds, sys_conf rows 15 and 16 must exist.
    /// </summary>
    private void check_item_price_edit()
    {
        get_params();
        if (Session["param_15"].ToString() == "0")
        {
            ((DevExpress.Web.GridViewDataSpinEditColumn)ASPxGridView1.Columns["item_price"]).ReadOnly = true;
            ((DevExpress.Web.GridViewDataSpinEditColumn)ASPxGridView1.Columns["item_total"]).ReadOnly = true;

        }


        if (Session["param_16"].ToString() == "0")
        {
            ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;
        }

        if (Session["param_16"].ToString() == "1")
        {
            ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = true;
        }

    }

    /// <summary>
    /// Nearly all of the setup runs only on the first GET. Postbacks and callbacks just reload user
    /// info and recheck permissions, and they rely on Session for everything else.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        get_user_info();
        if (!this.IsPostBack && !Page.IsCallback)
        {
            get_user_info();
            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // "0" means no source bill for a return; update_item_qty, reset_fields and bill_save
            // treat any other value as one.
            Session["b_tr_id"] = "0";

            // When the query-string type differs from the type stored in Session, the stored bill
            // id is cleared so that a bill of the other type is not reopened.
            if (Session["tr_type"] != null &&
                   Session["tr_type"].ToString() != Request.QueryString["t"]
                   )
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }

            // An id in the query string also clears bill_tr_id, so the check below then takes the
            // new-bill branch.
            if (Request.QueryString["id"] != null)//is update
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];

            }

            // Runs get_params synchronously and applies the column locks before the form binds.
            check_item_price_edit();

            get_params_thread();


            // Opened-bill path: copy the saved lines into items_temp, give the layout's data
            // source the bill type, bind the header, pass the document number and bill id to the
            // client, and switch the buttons to opened-bill mode.
            if (Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != ""
                  && Session["tr_type"] != null && Session["bill_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["bill_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                // Read after DataBind, so the hidden field gets the document number that was bound
                // from the database.
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
                check_permissions();

                reset_fields(false);
                // Hidden for an opened bill whatever param_16 says, overriding
                // check_item_price_edit.
                ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;

            }
            else
            {
                // New-bill path: clear the stored id and the client's copies of it, set and check
                // the bill type, empty items_temp, then bind and apply new-bill defaults.
                Session["bill_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);
                // With no t parameter the sales permission (15) is checked, the same one
                // check_permissions uses for type "1".
                if (Request.QueryString["t"] != null)
                {

                    Session["tr_type"] = Request.QueryString["t"];
                    check_permissions();

                }
                else
                    VerifyPermission(15);

                //reempty
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            // Runs after the header is bound, because update_item_qty reads br_name.Value and
            // chk_is_back.
            item_qty_thread();

            //set page title

            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1")
                this.Page.Title = "فاتورة بيع";
            else if (Session["tr_type"] != null && Session["tr_type"].ToString() == "2")
                this.Page.Title = "فاتورة شراء";

            // When setting 25 is "1", purchase bills show the e_date column and sales bills show
            // item_date, matching the date field that insert_row and update_row write for each
            // type.
            if (get_sys_conf("25") == "1")
                if (Session["tr_type"] != null && Session["tr_type"].ToString() == "2")
                    ASPxGridView1.Columns["e_date"].Visible = true;
                else
                    if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1")
                    ASPxGridView1.Columns["item_date"].Visible = true;
        }

        // Runs on every request, including postbacks and callbacks; check_permissions itself
        // returns early during grid callbacks.
        if (Session["tr_type"] != null)
            check_permissions();

    }

    #endregion
    #region "threads"

    private void get_params_thread()
    {
        Exception error = null;
        // Exceptions are caught into a captured local and rethrown on the request thread with
        // their original stack through ExceptionDispatchInfo.
        ThreadStart job = new ThreadStart(() => { try { get_params(); } catch (Exception ex) { error = ex; } });
        Thread thread = new Thread(job);
        thread.Start();
        thread.Join(); // the thread writes Session, which is gone once the request has ended
        if (error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Reads every sys_conf row and copies the values of ids 7, 13, 15, 16, 17, 18 and 25 into
    /// Session["param_N"] as strings. A missing row leaves any earlier Session value in place, and
    /// a null table changes nothing.
    /// </summary>
    private void get_params()
    {
        DB.fun b = define_db();
        dt_param = b.Get_Data(@"select id,value_ from sys_conf");
        DataRow[] dr;
        if (dt_param != null)
        {

            // DataTable.Select filter on the numeric id column; the first match wins if ids
            // repeat.
            dr = dt_param.Select("id = 7");
            if (dr.Length > 0)
                Session["param_7"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 13");
            if (dr.Length > 0)
                Session["param_13"] = dr[0]["value_"].ToString();

            //edit_item_price
            dr = dt_param.Select("id = 15");
            if (dr.Length > 0)
                Session["param_15"] = dr[0]["value_"].ToString();

            //paid_amount
            dr = dt_param.Select("id = 16");
            if (dr.Length > 0)
                Session["param_16"] = dr[0]["value_"].ToString();

            //default bill type
            dr = dt_param.Select("id = 17");
            if (dr.Length > 0)
                Session["param_17"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 18");
            if (dr.Length > 0)
                Session["param_18"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 25");
            if (dr.Length > 0)
                Session["param_25"] = dr[0]["value_"].ToString();
        }

    }


    #endregion
    #region page l events

    private void writeTrace(Boolean enteringFunction)
    {
        // Returns at once unless ASP.NET tracing is on; otherwise it logs Entering or Exiting, the
        // caller's method name and the current minute:second:millisecond.
        if (!Trace.IsEnabled) return;

        string methodName = "Undetermined method";
        string message = enteringFunction ? "Entering" : "Exiting";
        try
        {
            System.Diagnostics.StackTrace _stackTrace = new System.Diagnostics.StackTrace();
            // Frame 0 is writeTrace itself, so frame 1 is the method that called it; if the lookup
            // fails, the placeholder name is logged.
            methodName = _stackTrace.GetFrame(1).GetMethod().Name;
        }
        catch (Exception e)
        {
        }

        Trace.Write(message + ":" + methodName + "#"
                        + System.DateTime.Now.Minute + ":"
                        + System.DateTime.Now.Second + ":"
                        + System.DateTime.Now.Millisecond);
    }

    /// <summary>
    /// Skipped during grid callbacks. Callers check that Session["tr_type"] is set, since ToString
    /// on a missing key would throw.
    /// </summary>
    private void check_permissions()
    {
        if (ASPxGridView1.IsCallback)
            return;
        // Type "1" requires permission 15; any other type, including "2", requires 16.
        if (Session["tr_type"].ToString() == "1")
            VerifyPermission(15);
        else VerifyPermission(16);
    }

    /// <summary>
    /// Starts check_permissions on a new thread and returns without waiting for it.
    /// </summary>
    private void check_permissions_thread()
    {
        ThreadStart job = new ThreadStart(check_permissions);
        Thread thread = new Thread(job);
        thread.Start();
    }

    /// <summary>
    /// Same capture-and-rethrow pattern as get_params_thread, wrapped around update_item_qty.
    /// </summary>
    private void item_qty_thread()
    {
        Exception error = null;
        ThreadStart job = new ThreadStart(() => { try { update_item_qty(); } catch (Exception ex) { error = ex; } });
        Thread thread = new Thread(job);
        thread.Start();
        thread.Join(); // the thread reads Session and the controls, which are gone once the request has ended
        if (error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Works out which bill's quantities to leave out of the stock balance and stores the resulting
    /// DataTable in Session["item_balance"], which RowValidating reads. For example, bill_tr_id
    /// "12" with b_tr_id "0" gives id 12 and is_edit false; b_tr_id "57" with the return box
    /// checked gives id 57 and is_edit true.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun b = define_db();
        int id = 0;
        bool is_edit = false;
        // With neither key set, id stays 0.
        if (Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != "")
            id = int.Parse(Session["bill_tr_id"].ToString());
        // A return source overrides the opened bill id; is_edit becomes true only when the return
        // box is also checked.
        if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0")//edit not new
        {
            id = int.Parse(Session["b_tr_id"].ToString());
            if (chk_is_back.Checked)//back edit
                is_edit = true;
        }
        // br_name.Value and Session["tr_type"] must be numeric, or int.Parse throws; the final
        // argument passes whether setting 25 is on.
        Session["item_balance"] = b.update_item_qty_balance(id, 0, int.Parse(br_name.Value.ToString()),
                                                    int.Parse(Session["tr_type"].ToString()), chk_is_back.Checked
                    , is_edit, Session["user_id"].ToString(), Session["session_id"].ToString()
                    , get_sys_conf("25") == "1"
                    );
    }

    /// <summary>
    /// Starts recreate_items_calc on a new thread without joining, so the request does not wait for
    /// it to finish.
    /// </summary>
    private void update_items_calc_thread()
    {
        ThreadStart job = new ThreadStart(update_items_calc);
        Thread thread = new Thread(job);
        thread.Start();

    }

    private void update_items_calc()
    {
        DB.fun b = define_db();
        b.recreate_items_calc();
    }


    #endregion

    /// <summary>
    /// b true means a saved bill is shown: add, delete and print follow the pageEdit, pageDelete
    /// and pageView rights, and setting 18 "1" hides add and delete. b false means a new bill: only
    /// add is shown, following pageAdd. hf_opt then records which mode applies.
    /// </summary>
    public void hide_controls(bool b)
    {

        // These first visibility values are all overwritten in both branches below; only the
        // UseSubmitBehavior settings carry through unchanged.
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;
        // With submit behavior off the buttons do not post the form, so their client-side handlers
        // send callbacks instead.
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
            // Setting 18 "1" also routes saves of an opened bill to the insert branch of
            // bill_save, so an existing bill is never edited or deleted from this screen.
            if (get_sys_conf("18") == "1")
            {
                btn_add.ClientVisible = false;
                btn_delete.ClientVisible = false;
            }
        }
        else
            btn_add.ClientVisible = pageAdd;

        // bill_save, bill_delete, print_bill and print_bill2 all read this mode.
        if (!b)
            hf_opt.Set("cbVal", "1");
        else hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Empties this session's scratch lines. The check_user database function decides which user_id
    /// rows the current user may clear.
    /// </summary>
    private void reset_table()
    {

        DB.fun b = define_db();
        // The user id is formatted in unquoted and the session id quoted, as in the other
        // items_temp statements.
        string sql = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ",
            user_id, Session["session_id"]);
        b.excute_query_update_del(sql);
    }

    /// <summary>
    /// Only builds the SQL: it fills remarks for tr_p_temps rows of the current bill number that
    /// have none yet. update_row runs it after a line change succeeds.
    /// </summary>
    private string update_p_remarks()
    {
        return string.Format(@"update tr_p_temps set remarks='{2}' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='{3}' ", user_id, Session["session_id"], sql_escape(remarks.Text), sql_escape(tr_id.Text));
    }

    /// <summary>
    /// Loads a saved bill into the scratch table. reset_table runs first, then the same delete and
    /// the copy run together in one transaction, so items_temp ends up with exactly the saved
    /// lines.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun b = define_db();

        // Placeholders: {0} the bill id, {1} the session id, {2} the user id.
        string sql = string.Format(
                @"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) "
                , tr_id_, session_id, user_id_);

        // bill_save stores the line price in cost_price for purchases and in sls_u_price for
        // sales; adding the two reads that price back into the single price column.
        string sql_insert = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  "
       , tr_id_, comp_id_, session_id, user_id_);
        // Both statements run in one transaction, so a failed insert also rolls back the delete.
        b.ExecuteTransaction(new string[] { sql, sql_insert });


    }

    /// <summary>
    /// Loads params if needed; param_17 "1" selects bill type 1 and any other value selects 2.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null)
            get_params();
        if (Session["param_17"].ToString() == "1")
            ASPxRadioButtonList2.Value = 1;
        else ASPxRadioButtonList2.Value = 2;

    }

    /// <summary>
    /// Puts the form into new-bill or opened-bill mode. For a new bill it clears the header,
    /// assigns the next document number and empties items_temp, except when a return is being made
    /// from a saved bill; in that case the copied lines stay and the selected column appears so the
    /// user can drop lines. In both modes it updates the buttons, title, fund visibility and
    /// optional item cost recalculation.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        // Hidden by default; it is shown only in return mode, where update_row deletes each line
        // whose selected value is "0".
        ASPxGridView1.Columns["selected"].Visible = false;
        if (isNew)
        {
            Session["bill_tr_id"] = "";
            // Return mode keeps the source bill's lines in items_temp and labels the remarks with
            // the source document number kept in hf_tr_id.
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0" && chk_is_back.Checked)
            {
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");
                ASPxGridView1.Columns["selected"].Visible = true;
            }
            else
                reset_table();

        }


        hide_controls(!isNew);

        DB.fun b = define_db();
        h_comp_id.Text = comp_id;
        // The default fund is set only for a new bill with an empty fund: first the customer whose
        // id is stored in sys_conf row 1, then the customer with fixed id -3.
        if (fund_name.Text.Length == 0)
        {
            if (isNew)
            {
                fund_name.Text = b.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
                if (fund_name.Text.Length == 0)
                    fund_name.Text = b.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);

            }
        }
        if (isNew)
        {
            // Existing values are kept, so defaults apply only to empty fields; callback command 6
            // sets both dates to today explicitly afterwards.
            date_.Value = (date_.Value == null) ? DateTime.Now.Date : date_.Value;
            due_date.Value = (due_date.Value == null) ? DateTime.Now.Date : due_date.Value;
            // Currency 0 is the value for which the callback and add_currency_price skip the
            // exchange-rate check.
            curr.Value = (curr.Value == null) ? 0 : curr.Value;
            amount.Text = "";
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0" && chk_is_back.Checked)
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");

            else
            {
                remarks.Text = "";
                chk_is_back.Checked = false;
                cus_name.Value = "";

                set_default_bill_type();

            }
            tr_id.Text = "";
            // Defaults to the user's branch from Session.
            br_name.Value = (br_name.Value == null) ? br_id : br_name.Value;
            // Defaults to "1", which GetTotalSummaryValue3 and update_doc_total treat as an amount
            // rather than a percentage.
            discount_type.Value = (discount_type.Value == null) ? "1" : discount_type.Value;
            discount.Text = "";


        }
        // Doc_ref_no is focused only while it is empty.
        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // If binding left no bill type, the default is applied and tr_type comes from the query
        // string, or 1. Note that tr_type is stored as an int here but as a string elsewhere;
        // comparisons through ToString treat both alike.
        if (ASPxRadioButtonList2.Value == null)
        {
            set_default_bill_type();
            if (Request.QueryString["t"] != null)
                Session["tr_type"] = int.Parse(Request.QueryString["t"]);
            else
                Session["tr_type"] = 1;
        }

        //check type
        update_title();
        // The fund link is shown only for bill type 1; callback command 4 applies the same rule.
        if (ASPxRadioButtonList2.Value.ToString() == "1")
            fund_name.ClientVisible = true;
        else
            fund_name.ClientVisible = false;

        // Forced, so tr_id also takes the new number.
        if (isNew)
            set_doc_no(isNew);

        // param_13 "1" starts the background item-calc rebuild.
        if (Session["param_13"] == null)
            get_params();
        if (Session["param_13"].ToString() == "1")
            update_items_calc_thread();

    }

    #region grid view ddata
    /// <summary>
    /// Filters the customer combo by matching the typed text anywhere in phone, account number and
    /// name joined together; for example "055" matches any customer whose phone contains 055.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun b = define_db();

        get_user_info();//make sure is logged in

        if (comp_id == null)
            return;

        // Format fills {0} of sql_search with the company id and {1} of the appended clause with
        // the escaped filter.
        string sql = string.Format(sql_search + " where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_escape(e.Filter));

        DataTable dt = b.Get_Data(sql);


        cus_name.DataSource = dt;
        cus_name.DataBind();

    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {

    }
    /// <summary>
    /// Fills the customer combo with every customer of the company, without a filter.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun b = define_db();
        var manager = HttpContext.Current.GetOwinContext().GetUserManager<CustomUserManager>();
        if (comp_id == null)
            return;

        string sql = string.Format(sql_search, comp_id);
        DataTable dt = b.Get_Data(sql);

        cus_name.DataSource = dt;
        cus_name.DataBind();
    }

    /// <summary>
    /// Proposes the next document number: the highest bill_no2 for this company and bill type plus
    /// one, with null numbers counted as 0. For example, existing numbers 1, 2 and 7 give "8"; no
    /// bills at all give "1".
    /// </summary>
    private void set_doc_no(bool force_update)
    {

        DB.fun b = define_db();
        //bill_no2 is doc_ref_no input by user
        string doc_ref_no_no = b.excute_query(string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}"
             , comp_id, sql_number(Session["tr_type"])));
        //if no document exist
        doc_ref_no.Text = (doc_ref_no_no == null || doc_ref_no_no.Length == 0) ? "1" : doc_ref_no_no;

        // tr_id takes the same number when it is empty or when the caller forces it, so a new bill
        // starts with tr_id equal to its document number.
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = (doc_ref_no_no == null || doc_ref_no_no.Length == 0) ? "1" : doc_ref_no_no;

    }



    /// <summary>
    /// Adds one grid line to items_temp and returns the number of rows inserted, or 0 when item,
    /// unit, quantity or price is missing. The database derives the item type, unit id, unit value,
    /// base unit, tax value and final price from the entered values.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null ||
                NewValues["unit_id"] == null ||
            NewValues["qty"] == null ||
            NewValues["item_price"] == null)
            return 0;

        DB.fun b = define_db();
        Object[] ArgObject = new Object[16];

        // Placeholder map: {0} item, {1} unit name, {2} quantity, {3} price, {4} remark, {5} tax,
        // {10} user, {11} session, {12} currency, {13} date expression.
        ArgObject[0] = sql_number(NewValues["item_id"]);
        ArgObject[1] = sql_escape(NewValues["unit_id"]);
        // Signs are dropped: a quantity of -3 is stored as 3, and the same applies to the price.
        ArgObject[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        ArgObject[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        ArgObject[4] = sql_escape(NewValues["remark"]);
        ArgObject[5] = sql_number(NewValues["tax_id"]);
        ArgObject[6] = NewValues["item_total"];
        ArgObject[7] = comp_id;
        ArgObject[10] = user_id;
        ArgObject[11] = Session["session_id"];
        ArgObject[12] = sql_number(curr.Value);
        // Purchases take the e_date field and sales the item_date field; each becomes the literal
        // null or a date('yyyy-MM-dd') expression spliced unquoted into the SQL.
        if (Session["tr_type"].ToString() == "2")
            ArgObject[13] = (NewValues["e_date"] == null || NewValues["e_date"].ToString().Length == 0) ? "null" : "date('" + Convert.ToDateTime(NewValues["e_date"]).ToString("yyyy-MM-dd") + "')";
        else if (Session["tr_type"].ToString() == "1")
            ArgObject[13] = (NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0) ? "null" : "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')";

        //insert		
        string sql = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,tax_type_id,e_date,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),(select tax_type_id from tax where id={5}),{13},
{10},'{11}')", ArgObject);

        // The unit column holds the unit name, which is why the SQL looks units up by name; the
        // tax value is computed from quantity times price, for example get_tax_value(5, 3*2.5).
        int x = b.excute_query_update_del(sql);

        // For a sales bill that is not a return, and when param_15 allows price edits, the entered
        // price is also stored through update_item_price.
        if (x> 0 && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
        {
            if (Session["param_15"] == null)
                get_params();
            if (Session["param_15"].ToString() == "1")
            {
                string sql2 = string.Format(@"select update_item_price({0},'{1}','{12}','{3}')", ArgObject);
                b.excute_query_update_del(sql2);
            }
        }

        return x;


    }

    /// <summary>
    /// Saves one edited grid line: a selected value of "0" (return mode) deletes it, anything else
    /// rewrites every derived column as insert_row does. After a change it fills empty remarks and,
    /// for sales that are not returns, stores the price through update_item_price.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null ||
                NewValues["unit_id"] == null ||
            NewValues["qty"] == null ||
            NewValues["item_price"] == null)
            return 0;
        DB.fun b = define_db();
        Object[] ArgObject = new Object[20];

        ArgObject[0] = sql_number(NewValues["item_id"]);
        ArgObject[1] = sql_escape(NewValues["unit_id"]);
        ArgObject[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        ArgObject[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        ArgObject[4] = sql_escape(NewValues["remark"]);
        ArgObject[5] = sql_number(NewValues["tax_id"]);
        ArgObject[6] = NewValues["item_total"];
        ArgObject[7] = comp_id;
        ArgObject[10] = user_id;
        ArgObject[11] = Session["session_id"];
        ArgObject[12] = sql_number(curr.Value);
        // The grid key is the items_temp no_ column, and the statements are also limited to this
        // session and user.
        ArgObject[16] = sql_escape(Keys["id"]);
        ArgObject[17] = NewValues["selected"];
        if (Session["tr_type"].ToString() == "2")
            ArgObject[18] = (NewValues["e_date"] == null || NewValues["e_date"].ToString().Length == 0) ? "null" : "date('" + Convert.ToDateTime (NewValues["e_date"]).ToString("yyyy-MM-dd") + "')";
        else if (Session["tr_type"].ToString() == "1")
            ArgObject[18] = (NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0) ? "null" : "date('" + Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd") + "')";

        //update_data
        string sql = "";
        // Only an explicit "0" deletes; a null selected value, as in normal mode, updates.
        if (ArgObject[17] != null && ArgObject[17].ToString() == "0")
            sql = string.Format(@"delete from items_temp where no_='{16}' and session_id='{11}' 
and user_id={10};", ArgObject);
        else
            sql = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})
,tax_type_id=(select tax_type_id from tax where id={5})
,e_date={18}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", ArgObject);

        // Built before the update, but run only when the update or delete changed at least one
        // row.
        string sql_p = update_p_remarks();
        int x = b.excute_query_update_del(sql);
        if (x > 0)
        {
            b.excute_query_update_del(sql_p);
            string sql2 = string.Format(@"select update_item_price({0},'{1}','{12}','{3}')", ArgObject);
             if (Session["tr_type"].ToString() == "1"
                && !chk_is_back.Checked)
                b.excute_query_update_del(sql2);
          
        }

        return x;

    }

    /// <summary>
    /// Deletes one scratch line by its no_ value, limited to this session and user, and returns the
    /// number of rows removed; a missing key returns 0.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;

        DB.fun b = define_db();

        Object[] ArgObject = new Object[13];

        ArgObject[10] = user_id;
        ArgObject[11] = Session["session_id"];
        ArgObject[12] = sql_escape(NewValues["id"]);
        // Only indexes 10 to 12 are set, because the delete statement uses just those
        // placeholders.
        string sql = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", ArgObject);


        return b.excute_query_update_del(sql);

    }
    private void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }
    #endregion
    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {
    }

    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";
    }


    /// <summary>
    /// Depth-first search: FindControl on the parent first, then a recursive search of each child
    /// in order; returns the first match, or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control ctrl = parent.FindControl(id);
        if (ctrl == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                ctrl = FindControlDeep(parent.Controls[i], id);
                if (ctrl != null) break;
            }
        }
        return ctrl;
    }

    /// <summary>
    /// Opens the add-account popup inside the add_account user control by walking fixed nested IDs,
    /// passes the company id, fills in the typed name and sets a parent account that depends on the
    /// bill type. Each nested control must exist, because the lookups are dereferenced without
    /// checks.
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {
        get_user_info();
        ASPxCallbackPanel ASPxCallbackPanel2 = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        DevExpress.Web.ASPxPopupControl ASPxPopupControl2
                = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as DevExpress.Web.ASPxPopupControl;
        ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name = ASPxPanel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent = ASPxPanel1.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxButton btn_add = ASPxPanel1.FindControl("btn_add") as ASPxButton;
        ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        acc_name.Text = acc_name_add;
        // Purchase bills (type "2") get one fixed parent value and all other types get the other.
        if (Session["tr_type"].ToString() == "2")
            acc_parent.Value = "221";
        else acc_parent.Value = "123";
        acc_parent.Focus();
    }

    /// <summary>
    /// Same popup pattern for the add_item user control; an empty name opens nothing.
    /// </summary>
    private void add_item_screen(string item_name_add)
    {
        if (item_name_add.Length == 0)
            return;
        ASPxCallbackPanel ASPxCallbackPanel2 = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        DevExpress.Web.ASPxPopupControl ASPxPopupControl2
                = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as DevExpress.Web.ASPxPopupControl;
        ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name = ASPxPanel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent = ASPxPanel1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        acc_name.Text = item_name_add;
        acc_parent.Focus();
    }

    /// <summary>
    /// Opens the exchange-rate popup for a non-zero currency, filled with the currency name and the
    /// bill date so a missing rate can be entered before saving.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;

        ASPxCallbackPanel ASPxCallbackPanel2 = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        DevExpress.Web.ASPxPopupControl ASPxPopupControl2
                = ASPxCallbackPanel2.FindControl("ASPxPopupControl_add_curr") as DevExpress.Web.ASPxPopupControl;
        ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_name = ASPxPanel1.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_date = ASPxPanel1.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_price = ASPxPanel1.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        ASPxPopupControl2.ShowOnPageLoad = true;
        curr_name.Text = curr.Text;
        curr_date.Text = date_.Text;
        curr_price.Focus();
    }

    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }
    /// <summary>
    /// A missing type or type "1" gets the sales captions; any other type gets the purchase
    /// captions, including the label of the customer field.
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
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";
            ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";
        }
    }

    /// <summary>
    /// Spreads the bill discount over every scratch line of this session. With type "0"
    /// (percentage) each line gets get_disc_value(0, p, qty*price*u_val). Otherwise the amount is
    /// split evenly by line count, so 30 over three lines gives each line get_disc_value(1, 10,
    /// line amount). The currency and discount type are written to every line as well.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {
        DB.fun b = define_db();
        string sql = "";
        // An empty box counts as 0, and the sign is dropped.
        double discount_value = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        //disc_value depending on discount_type =0 percentage else amount

        sql = string.Format(
            @"update items_temp set  curr_id='" + sql_escape(curr.Value) + 
            "',discount_id='" + sql_escape(discount_type.Value)
            + "',d_val="
            + (discount_type.Value.ToString() == "0" ?
            "get_disc_value(" + sql_number(discount_type.Value) + ", " + discount_value + ", (qty * price * u_val)::numeric)" :
            "get_disc_value(" + sql_number(discount_type.Value) + ", " + discount_value + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)")
            + @"   where session_id='{0}' and user_id={1}"
            , Session["session_id"], user_id);
        // The grid is rebound only when at least one line was updated.
        if (b.excute_query_update_del(sql) > 0) refresh_gv();

    }
    #region bill

    /// <summary>
    /// For a new bill it returns the fund text box. For an opened bill it returns the name of the
    /// cash account on the first tr_p_temps row (lowest no_) for this bill, session and user.
    /// </summary>
    public string get_fund_name()
    {
        // The parameter is never read; the result depends only on Session and the fund box.
        if (Session["bill_tr_id"] == null || Session["bill_tr_id"].ToString().Length == 0)
            return fund_name.Text;
        DB.fun b = define_db();

        //get main credit account
        string sql4 = string.Format(
                    @"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id={0} and session_id='{1}' and user_id={2} order by no_ limit 1"
                   , Session["bill_tr_id"], Session["session_id"], user_id);
        return b.excute_query(sql4);


    }

    /// <summary>
    /// Writes the header and copies the items_temp lines into bill_transactions, updating an opened
    /// bill or inserting a new one. On success it either resets for a new bill (reset true) or
    /// keeps the saved bill open, then optionally writes the tax XML file. It sets cp_bill_succ or
    /// cp_error for the client and, if the context names a previous page, redirects there.
    /// </summary>
    private void bill_save(bool reset)
    {

        DB.fun b = define_db();
        // Without a valid license the client is redirected to the contact page and nothing is
        // saved.
        if (!b.check_lisence())
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        //check data
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        // Numbering checks apply only to new bills.
        if (hf_opt.Get("cbVal").ToString() == "1")
        {
            // A positive count from this check ends the save without setting any client flag.
            if (b.get_doc_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, comp_id) > 0)
                return;
            // A positive count here replaces the document number and tr_id with the next free
            // number from set_doc_no.
            if (b.get_bill_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), comp_id) > 0)
                set_doc_no(true);
        }

        // Index map used by the SQL: 1 net total, 2 remarks, 3 document number, 4 date, 5 due
        // date, 6 bill type, 7 fund name, 13 tax, 14 discount type, 15 discount amount, 16
        // customer, 17 currency, 18 branch, 19 return flag, 20 source bill, 21 bill id, 22
        // customer text, 23 cost center.
        Object[] ArgObject = new Object[30];

        ArgObject[0] = tr_id.Text;
        ArgObject[1] = GetTotalSummaryValue_total();
        ArgObject[2] = sql_escape(remarks.Text);
        ArgObject[3] = sql_escape(doc_ref_no.Text);
        ArgObject[4] = sql_escape(date_.Text);
        ArgObject[5] = sql_escape(due_date.Text);
        ArgObject[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        ArgObject[7] = sql_escape(fund_name.Text);
        ArgObject[8] = Session["session_id"];
        ArgObject[9] = user_id;
        ArgObject[10] = comp_id;
        ArgObject[11] = user_id;
        ArgObject[12] = sql_number(Session["tr_type"]);
        ArgObject[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        ArgObject[14] = sql_number(discount_type.Value);
        ArgObject[15] = GetTotalSummaryValue3();
        ArgObject[16] = cus_name.Value;
        ArgObject[17] = sql_number(curr.Value);
        ArgObject[18] = sql_number(br_name.Value);
        ArgObject[19] = chk_is_back.Checked ? 1 : 0;
        // Holds the source bill id only for a return that has one; otherwise "0".
        ArgObject[20] = (chk_is_back.Checked && Session["b_tr_id"] != null
           && Session["b_tr_id"].ToString().Length > 0) ? Session["b_tr_id"] : "0";
        ArgObject[22] = sql_escape(cus_name.Text);
        // A typed, non-numeric customer becomes NULL unless the bill type is 2; for type 2 the
        // callback has already resolved the name to an id. For example, value "15" stays 15, while
        // free text on a type 1 bill is written as NULL.
        if (!is_number(ArgObject[16].ToString()) && ASPxRadioButtonList2.Value.ToString() != "2")
            ArgObject[16] = SqlInt32.Null;//account_name
        // Turns SqlInt32.Null into the literal Null and keeps numeric ids as they are.
        ArgObject[16] = sql_number(ArgObject[16]);
        //cost_center
        ArgObject[23] = cc_cus_id.Value;
        // An empty cost center is written as NULL in the same way.
        if (ArgObject[23] == null)
            ArgObject[23] = SqlBoolean.Null;
        ArgObject[23] = sql_number(ArgObject[23]);
        int x = 0;
        // The update path needs an opened bill (mode "2"), a stored bill id, and setting 18 not
        // equal to "1". Any other case, including an opened bill while setting 18 is "1", goes to
        // the insert branch and gets a new bill id.
        if (hf_opt.Get("cbVal").ToString() == "2" &&
            Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != ""
            && get_sys_conf("18") != "1")
        {
            ArgObject[21] = Session["bill_tr_id"];
            // The bill is rewritten only when its xml_file is at most two characters long;
            // otherwise x stays 0 and the client gets cp_error.
            if (b.excute_query("select count(*) from bills where id=" + ArgObject[21] + " and length(xml_file)>2").Equals("0"))
            {
                string sql = string.Format(@"update bills set date_=date('{4}'),due_date=date('{5}')
,amount={1},discount_id={14},d_amount={15},tax_amount={13},cus_id={16},tran_status=2,bill_type={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},cash_id=(select id from customers where name='{7}' and comp_id='{10}'),
is_back={19},bill_no={20},user_id={11} ,param2='{22}',cc_cus_id={23}
where id={21}", ArgObject);
                string sql2 = string.Format(@"delete from bill_transactions where bill_id={21}", ArgObject);
                string sql3 = "";
                // Purchases keep the line price in cost_price and sales in sls_u_price, the same
                // split that get_temp_TRS reverses.
                if (Session["tr_type"].ToString() == "2")
                    sql3 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", ArgObject);
                else
                    sql3 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", ArgObject);

                // Header update, line delete and line re-insert succeed or fail together; without
                // edit rights nothing runs and x stays 0.
                if (pageEdit)
                    x = b.ExecuteTransaction(new string[] { sql, sql2, sql3 });
            }
        }
        else
        {
            // Without add rights the user is sent to the login handling and nothing is saved.
            if (!pageAdd)
            {
                redirect_login();
                return;
            }
            // The new id comes from the database function next_id before the insert, so the header
            // and its lines share it.
            ArgObject[21] = b.excute_query("select next_id('bills')");
            // time_ takes the database clock as HH24:MI:SS, and tran_status is fixed at 2.
            string sql = string.Format(@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,
bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,cc_cus_id,time_)
values({21},{12},date('{4}'),date('{5}'),{1},{14},{15},{13}
,{16},'2',{6},'{3}','{2}',{17},{18},(select id from customers where name='{7}' and comp_id='{10}')
,{19},{20},{10},{11},{11},'{22}',{23},to_char(current_timestamp, 'HH24:MI:SS'))", ArgObject);

            string sql2 = "";
            // The same cost-or-sales price split as in the update path.
            if (Session["tr_type"].ToString() == "2")
                sql2 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", ArgObject);
            else
                sql2 = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ", ArgObject);

            // The header insert and the line copy run in one transaction.
            x = b.ExecuteTransaction(new string[] { sql, sql2 });
        }

        // A positive transaction result counts as success.
        if (x > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            // Reset mode remembers the saved id in p_tr_id for printing, clears the form to a new
            // bill and recomputes stock balances.
            if (reset)
            {
                check_item_price_edit();
                // Set before reset_fields runs, so print_bill2 and auto-print still know which
                // bill was saved.
                Session["p_tr_id"] = ArgObject[21];
                tr_id.Text = "";
                Session["b_tr_id"] = "0";
                hf_tr_id.Set("cbVal", null);
                ASPxFormLayout1.DataBind();
                reset_fields(true);
                item_qty_thread();
            }
            else
            {
                // Keep-open mode makes the saved id current, so the form switches to opened-bill
                // mode and print_bill can use tr_id.
                Session["bill_tr_id"] = ArgObject[21];
                tr_id.Text = Session["bill_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }
            refresh_gv();
            // With setting 18 "1", a UBL XML file is built from the sample_ext.xml template and
            // the vat_config.txt lines. Each early return below also skips the prevPage redirect
            // at the end of the method.
            if (get_sys_conf("18") == "1")//vat bill
            {
                UTF8Encoding utf8 = new UTF8Encoding();
                List<string> file_lines = System.IO.File.ReadAllLines(this.MapPath("~/conf/") + "vat_config.txt").ToList();
                // The zatca_xml app setting "0" turns XML output off, as does the export_xml entry
                // in the config file.
                if (ConfigurationManager.AppSettings["zatca_xml"] == "0")
                    return;

                XmlDocument doc = new XmlDocument();
                doc.Load(this.MapPath("~/conf/") + "sample_ext.xml"); 

                ubl_xml edit_xml = new ubl_xml();
                // get_config reads a named entry from the file lines loaded above.
                if (edit_xml.get_config(file_lines,"export_xml") == "0")
                    return;
                string inv_no = get_sys_conf("20");
                DataTable dt = b.get_bill_info_qr(comp_id, ArgObject[21].ToString(), Session["tr_type"].ToString());
                // A bill with zero tax produces no XML.
                if (Convert.ToDouble(dt.Rows[0]["tax_amount"].ToString()) == 0) //not taxable
                    return;

                invoice_item[] items_ = b.get_bill_info_items(comp_id, ArgObject[21].ToString(), Session["tr_type"].ToString());

                // The amount before tax is the total minus tax plus discount; for example total
                // 115, tax 15 and discount 10 give 110. A new GUID and the invoice counter from
                // sys_conf 20 identify the document.
                edit_xml.Create_ubl_simple(dt , inv_no, dt.Rows[0]["comp_name"].ToString(),
                    dt.Rows[0]["tax_no"].ToString()
                     , date_.Text ,dt.Rows[0]["time_"].ToString() , Guid.NewGuid().ToString(), 
                     "SAR", "1", file_lines, "1",  "cus1", decimal.Parse( dt.Rows[0]["d_amount"].ToString()),
                     decimal.Parse(dt.Rows[0]["tax_amount"].ToString())
                     ,decimal.Parse( dt.Rows[0]["tax_per"].ToString()),
                     decimal.Parse(dt.Rows[0]["tot_amount"].ToString())
                     - decimal.Parse(dt.Rows[0]["tax_amount"].ToString())+
                     decimal.Parse(dt.Rows[0]["d_amount"].ToString()) 

                    , items_, MapPath("~/UploadFiles/"),doc, b);

            }

        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // Runs after a save attempt whether it succeeded or failed, except when the XML path
        // returned early.
        if (this.Context.Items["prevPage"] != null)
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(this.Context.Items["prevPage"].ToString());

    }

    /// <summary>
    /// Deletes the opened bill and its lines, then resets the form to a new bill. Nothing happens
    /// for an empty grid or for a new bill; a user without delete rights is sent to the login
    /// handling.
    /// </summary>
    private void bill_delete()
    {

        DB.fun b = define_db();

        if (!b.check_lisence())
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        //check data
        // a new document's number box holds the next document number, not a saved one: only an opened document (opt 2) is deleted
        if (ASPxGridView1.VisibleRowCount == 0 || hf_opt.Get("cbVal").ToString() != "2")
            return;

        if (!pageDelete)
        {
            redirect_login();
            return;

        }
        // Only indexes 0, 6, 9 and 10 reach the SQL; the others are filled but not referenced.
        Object[] ArgObject = new Object[11];

        ArgObject[0] = sql_number(tr_id.Text);
        ArgObject[1] = GetTotalSummaryValue();
        ArgObject[2] = remarks.Text;
        ArgObject[3] = doc_ref_no.Text;
        ArgObject[4] = date_.Text;
        ArgObject[5] = "-3";
        ArgObject[6] = sql_number(Session["tr_type"]);
        ArgObject[7] = fund_name.Text;
        ArgObject[8] = Session["session_id"];
        ArgObject[9] = user_id;
        ArgObject[10] = comp_id;


        // The ? markers take, in order, the bill id, company id, bill type and user id from the
        // execute_params call below.
        string sql =
@"delete from bill_transactions 
where bill_id in (select id from bills where id=? and comp_id=? and tr_type=? and check_user(r_user_id,?))
";

        string sql2 = string.Format(
   @"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
"
        , ArgObject);

        // Lines are removed before the header; both statements go to execute_params together.
        int x = b.execute_params(new object[] { sql, ArgObject[0], comp_id, ArgObject[6], user_id }, new object[] { sql2 });

        // Any non-negative result, including 0 rows, resets the form.
        if (x >= 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }

    /// <summary>
    /// Copies the fund name the client placed in hf back into the hyperlink, because the
    /// hyperlink's text is not sent back on a callback.
    /// </summary>
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal"))
            if (hf.Get("cbVal") != null)
                fund_name.Text = hf.Get("cbVal").ToString();
    }
    /// <summary>
    /// Saves and keeps the bill open; after a successful save hide_controls has set mode "2", so
    /// p_tr_id takes the saved id from tr_id before printing.
    /// </summary>
    private void print_bill()
    {
        bill_save(false);

        // If the save did not succeed, the mode is unchanged, and for a new bill p_tr_id keeps
        // whatever it held before.
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;
        print_bill_a4_thr();
    }

    /// <summary>
    /// Saves and resets; bill_save has already put the new id in p_tr_id, and after the reset the
    /// mode is "1", so the check below leaves that id alone.
    /// </summary>
    private void print_bill2()
    {
        //save and reset new

        bill_save(true);

        // Only when the save failed on an opened bill does the mode stay "2" and replace p_tr_id
        // with the open bill's tr_id.
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;
        print_bill_a4_thr();
    }

    /// <summary>
    /// Prints the bill in p_tr_id. With setting 18 "1" it first creates a QR PNG file and puts its
    /// path in Session["qr_code"]. Setting 10 then selects the output: "0" redirects the client to
    /// print_bill.aspx, "2" stores a JSON record for thermal printing, and "1" prints directly on
    /// the printer named in setting 9.
    /// </summary>
    private void print_bill_a4_thr()
    {
        if (get_sys_conf("18") == "1")
        {
            DB.fun b = define_db();
            // generate_qr returns bytes that are Base64-encoded and used as the QR payload.
            Byte[] fileData = b.generate_qr(comp_id, Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
            Session["qr_code"] = Convert.ToBase64String(fileData);
            // ECC level Q, 20 pixels per module; the file is named {p_tr_id}_{tr_type}_bill.png in
            // UploadFiles.
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            Bitmap qrCodeImage = qrCode.GetGraphic(20);
            qrCodeImage.Save(this.MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png"));
            Session["qr_code"] = this.MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png");
            // The half-size copy overwrites the full-size file at the same path, so only the
            // smaller image remains.
            Bitmap bmp = new Bitmap(qrCodeImage, new System.Drawing.Size(qrCodeImage.Width / 2, qrCodeImage.Height / 2));
            bmp.Save(Session["qr_code"].ToString());
            bmp.Dispose(); qrCodeImage.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();
        }
        else
            Session["qr_code"] = null;

        if (get_sys_conf("10") == "0")
        {
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";


        }
        else if (get_sys_conf("10") == "2")
        {
            // fill_bill_json reports back through the cp_print_file and cp_print_thr client
            // properties.
            fill_bill_json();
        }
        else if (get_sys_conf("10") == "1")//get default printer
        {
            // An empty printer name prints nothing.
            string printer = get_sys_conf("9");
            if (printer.Length > 0)
            {
                // "0" tells ReceiptPrint there is no QR image.
                if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
                    Session["qr_code"] = "0";
                ReceiptPrint std_bill = new ReceiptPrint();
                std_bill.Print(printer, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString(), Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));
            }
        }
    }

    /// <summary>
    /// Builds a json_bill for thermal printing from two bill queries and the company header,
    /// serializes it, and replaces this session's single row in thr_bills under a random file
    /// number that the client receives. Any exception is logged, and no client flag is set then.
    /// </summary>
    private void fill_bill_json()
    {
        if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
            Session["qr_code"] = "0";

        DB.fun b = define_db();
        json_bill jbill = new json_bill();
        try
        {
            // dt supplies header values such as time, the return flag and the totals; dt_2
            // supplies one row per line plus the document number, date and customer name in its
            // first row.
            DataTable dt = b.get_bill_info2(Session["p_tr_id"].ToString());
            DataTable dt_2 = b.get_bill_info(Session["p_tr_id"].ToString());
            if (dt.Rows.Count > 0)
            {
                jbill.bill_no = dt_2.Rows[0]["f2"].ToString();
                jbill.bill_date = dt_2.Rows[0]["f3"].ToString();
                jbill.cus_name = dt_2.Rows[0]["f4"].ToString();
                jbill.bill_time = dt.Rows[0]["time_"].ToString();
                // A return flag of "1" puts the return prefix in front; for example f7 "A" and f11
                // "B" give "A#B" with that prefix.
                jbill.bill_pro = ((dt.Rows[0]["f5"].ToString() == "1") ? "مرتجع#" : "")
                        + dt.Rows[0]["f7"].ToString() + "#" + dt_2.Rows[0]["f11"].ToString();

                DataTable dt_3 = b.header_info(comp_id);
                if (dt_3.Rows.Count > 0)
                {
                    // The logo is included only when the column holds a byte array.
                    var asByteArray = dt_3.Rows[0]["logo"] as byte[];
                    if (asByteArray != null)
                        jbill.logo = Convert.ToBase64String(dt_3.Rows[0]["logo"] as byte[]);
                    jbill.name = dt_3.Rows[0]["name"].ToString();
                    jbill.address = dt_3.Rows[0]["address"].ToString();
                    jbill.gsm = dt_3.Rows[0]["gsm"].ToString();
                    jbill.tax_no = dt_3.Rows[0]["tax_no"].ToString();
                }
                // Always true here, because the start of the method replaced a null value with
                // "0".
                if (Session["qr_code"] != null)
                {

                    jbill.qr = Session["qr_code"].ToString();
                    if (Session["qr_code"].ToString() != "0")
                    {
                        jbill.title = "فاتورة ضريبية مبسطة";
                        // A real QR value is a file path, reduced to its file name for the JSON.
                        jbill.qr = System.IO.Path.GetFileName(jbill.qr);
                    }
                    jbill.tr_type = Session["tr_type"].ToString();
                }

                //[name],item_no ,price, qty, 
                for (int i = 0; i < dt_2.Rows.Count; i++)
                {
                    // f13 prefixes the name unless it is "."; f5 and f15 follow without a
                    // separator.
                    string name_ = ((dt_2.Rows[i]["f13"] != null && dt_2.Rows[i]["f13"].ToString() != ".") ? dt_2.Rows[i]["f13"].ToString() + " " : "")
                                + dt_2.Rows[i]["f5"].ToString() + dt_2.Rows[i]["f15"].ToString();
                    decimal qty_ = Convert.ToDecimal(dt_2.Rows[i]["f7"].ToString());
                    decimal item_price = Convert.ToDecimal(dt_2.Rows[i]["f14"].ToString());
                    decimal total_ = Convert.ToDecimal(dt_2.Rows[i]["f6"].ToString());

                    jbill.items.Add(new invoice_item("", name_, "", qty_, item_price
                        , total_, 0, 0));
                }
                if (dt.Rows.Count > 0)
                {
                    jbill.amount = dt.Rows[0]["amount"].ToString();
                    jbill.d_amount = dt.Rows[0]["d_amount"].ToString();
                    jbill.tax_amount = dt.Rows[0]["tax_amount"].ToString();
                    jbill.total = dt.Rows[0]["total"].ToString();

                }
                jbill.remarks = b.thermal_remarks;

                //serialize and save records
                string bill_json = JsonConvert.SerializeObject(jbill);

                // This number is stored as file_name and handed to the client to fetch the record.
                Random myRnd = new Random();
                int myRndInt = myRnd.Next();

                // Deleting first keeps at most one pending record per user and session.
                b.excute_query_update_del(string.Format(@"delete from thr_bills 
where user_id={0} and session_id='{1}'"
                    , user_id, Session["session_id"].ToString()));
                b.excute_query_update_del(string.Format(@"insert into thr_bills(user_id,session_id,json_,file_name) 
values({0},'{1}','{2}',{3}) "
                    , user_id, Session["session_id"].ToString(), sql_escape(bill_json), myRndInt));

                // The client uses these properties to start thermal printing.
                ASPxCallbackPanel1.JSProperties["cp_print_file"] = myRndInt;
                ASPxCallbackPanel1.JSProperties["cp_print_thr"] = true;
            }
        }
        catch (Exception ex)
        {

            // The log line includes the message, the inner exception and the json_bill object.
            b.insert_log("fill_bill_json_err=" + ex.Message + ":" + ex.InnerException + ":" + jbill);
        }



    }

    #endregion


    #region general events

    /// <summary>
    /// Dispatches client commands: -200 opened-bill buttons, -300 re-apply opened mode, 1 save and
    /// reset, -1 delete, 2 and 3 discount, 4 fund visibility, 5 and 13 save and print, 6 start a
    /// return, 7 refresh stock, 10 commit grid edits, 11 and 12 paid amount. Any other non-numeric
    /// text that names no existing item opens the add-item popup with that text.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();//make sure is logged in
        // Must come before the commands, since several of them save or recompute using the fund
        // name.
        restore_fund_name();

        if (e.Parameter.Length > 0)
        {
            // -200 only updates the buttons and mode for an opened bill.
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                // -300 re-applies opened-bill mode without clearing the fields.
                reset_fields(false);
            }
            else
                //add_new
                if (e.Parameter.ToString().Equals("1"))
            {
                // A foreign currency with no rate for the bill date opens the rate popup, and the
                // save waits for the next command.
                if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    add_currency_price();
                    return;
                }
                // For bill type 2, a customer typed as text must exist: an unknown name opens the
                // add-account popup, and a known name is replaced by its id.
                if (ASPxRadioButtonList2.Value.ToString() == "2" && !is_number(cus_name.Value.ToString()))
                {
                    if (check_cus_exist(cus_name.Text, comp_id) == 0)
                    {
                        add_account_screen(cus_name.Text);
                        return;
                    }
                    else//get acc_num for update
                        cus_name.Value = get_cus_id(cus_name.Value.ToString(), comp_id);

                }
                // Saves in reset mode, which leaves p_tr_id pointing at the saved bill.
                bill_save(true);//reset

                // Setting 19 "1" prints right after saving.
                if (get_sys_conf("19") == "1")//auto print
                    print_bill_a4_thr();
            }
               else if (e.Parameter.ToString().Equals("-1"))
            {

                // -1 runs bill_delete.
                bill_delete();
            }
            else if (e.Parameter.ToString().Equals("2"))//2
            {
                // 2 applies the current discount to every line.
                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("3"))
            {
                // 3 first takes the fund name from hf and does nothing if none is set.
                if (hf.Get("cbVal") == null)
                    return;
                fund_name.Text = hf.Get("cbVal").ToString();
                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("4"))
            {
                // 4 shows the fund link only for bill type 1.
                if (ASPxRadioButtonList2.Value.ToString() == "1")
                    fund_name.ClientVisible = true;
                else
                    fund_name.ClientVisible = false;

            }
            else if (e.Parameter.ToString().Equals("5"))
            {
                //save and print
                print_bill();
            }
            else if (e.Parameter.ToString().Equals("13"))
            {
                // 13 saves, resets and prints the saved bill.
                print_bill2();

            }

            else if (e.Parameter.ToString().Equals("6"))
            {
                // 6 turns the open bill into the source of a new return bill: with the return box
                // checked, reset_fields(true) keeps its lines and labels the remarks with its
                // number.
                Session["b_tr_id"] = Session["bill_tr_id"];
                hf_b_tr_id.Set("cbVal", Session["bill_tr_id"].ToString());
                reset_fields(true);//new invoice
                //defaults
                date_.Value = DateTime.Now.Date;//add default date
                due_date.Value = DateTime.Now.Date;

                // Balances are recomputed with the source bill taken into account.
                item_qty_thread();

            }
            else if (e.Parameter.ToString().Equals("7"))//refresh qty
            {
                // 7 only refreshes stock balances.
                item_qty_thread();
            }
            else if (e.Parameter.ToString().Equals("10"))
            {
                // 10 commits pending grid edits, which runs validation and the batch handler.
                ASPxGridView1.UpdateEdit();
            }
            else if (e.Parameter.ToString().Equals("11"))
            {
                // 11 recalculates the discount only when the client marked the header as changed,
                // then checks the paid amount.
                if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1")
                    update_doc_total(false);
                update_reset_amount();
            }
            else if (e.Parameter.ToString().Equals("12"))
            {
                update_reset_amount();
            }

            else 
                if (!is_number(e.Parameter.ToString()) && check_item_exist(e.Parameter.ToString(), comp_id) == 0)
                add_item_screen(e.Parameter.ToString());
        }
    }

    /// <summary>
    /// Compares the paid amount with the net total: an empty box or an exact match clears the
    /// message; underpayment shows an error; otherwise the change is shown. For example, total 95
    /// and paid 100 show a remainder of 5.
    /// </summary>
    private void update_reset_amount()
    {
        if (p_amount.Text.Length == 0)
        {
            label_error.Text = "";
            return;
        }

        // Computed once for the zero check; the margin below calls the same total method again.
        double gv_total = GetTotalSummaryValue_total();
        double margin = double.Parse(p_amount.Text) - GetTotalSummaryValue_total();

        // Underpayment is reported before the zero checks.
        if (margin < 0)
        {
            label_error.Text = "المبلغ المدفوع أقل من قيمة الفاتورة";
            return;
        }

        // With an empty grid (total 0) no change message is shown.
        if (margin == 0 || gv_total == 0)
        {
            label_error.Text = "";
            return;
        }

        label_error.Text = "الباقي : " + margin;

    }

    protected void account_money_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {

    }

    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }
    #endregion
    /// <summary>
    /// Applies a batch of grid edits in a fixed order: deletes, then an abort check, then inserts,
    /// then updates. It marks the grid as changed for the client, handles the batch itself, and
    /// recomputes stock balances.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();//make sure is logged in
        restore_fund_name();

        DB.fun b = define_db();

        DevExpress.Web.ASPxGridView gv = sender as DevExpress.Web.ASPxGridView;

        int x = 0;
        // Deletes run before the error check, so they take effect even when the rest of the batch
        // is rejected.
        foreach (var args in e.DeleteValues)
        {
            x = delete_row(args.Values, args.Keys);
            gv.JSProperties["cpHasChnage"] = true;
        }

        // cpHasErrors is set by RowValidating for an unknown item or a quantity above stock; when
        // it is true, inserts and updates are skipped.
        if (gv.JSProperties.ContainsKey("cpHasErrors"))
            if ((bool)gv.JSProperties["cpHasErrors"])
            {
                gv.JSProperties["cpHasErrors"] = true;
                e.Handled = true;
                return;
            }

        // Each successful insert moves the grid to its last page, where new lines appear.
        foreach (var args in e.InsertValues)
        {
            x = insert_row(args.NewValues);
            //go to last page after add
            if (x > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;

            gv.JSProperties["cpHasChnage"] = true;
        }

        foreach (var args in e.UpdateValues)
        {
            x = update_row(args.NewValues, args.Keys);

            gv.JSProperties["cpHasChnage"] = true;
        }

        // Handled stops the grid from also writing through its data source.
        e.Handled = true;
        item_qty_thread();

    }

    protected void OnInit_unit(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Rebinds the combo only for an integer value, so a non-numeric value is ignored.
    /// </summary>
    protected void OnItemRequestedByValue(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e)
    {
        int number;
        if ((e.Value == null) || !int.TryParse(e.Value.ToString(), out number))
            return;
        DevExpress.Web.ASPxComboBox comboBox = source as DevExpress.Web.ASPxComboBox;
        comboBox.DataBind();
    }


    /// <summary>
    /// Serves two kinds of combo request. When h_item_id holds a numeric item id, it loads that
    /// item's units and resets h_item_id to -1. Otherwise, when hf "cpVal" holds "-1|item|unit", it
    /// returns the item's price and a quantity to the client. For example "-1|42|box" asks for item
    /// 42 in unit box.
    /// </summary>
    protected void OnItemsRequestedByFilterConditionX(object source, DevExpress.Web.ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DevExpress.Web.ASPxComboBox comboBox = source as DevExpress.Web.ASPxComboBox;

        // Returns the numeric item id from h_item_id, or -1.
        int id = GetCurrentCountry();
        String cs = GetCurrentParam();

        if (id != -1)
        {
            // Resetting to -1 sends later requests to the price branch until the client sets a new
            // item.
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();

        }
        else if (cs.Length > 0 && cs.Contains("|"))
        {
            // "-1" in hf "cbVal" marks that a unit quantity check is pending on the grid.
            hf.Set("cbVal", "-1");// check unit qty on grid
            String[] param = cs.Split('|');
            if (param[0] == "-1" && param.Length > 2)
            {
                DB.fun b = define_db();
                // Outside return mode the return source is cleared before the price lookup, which
                // receives it.
                if (!chk_is_back.Checked)
                    Session["b_tr_id"] = "0";
                double price = b.get_item_price(param[1], curr.Value.ToString(), int.Parse(Session["tr_type"].ToString()), chk_is_back.Checked, Session["b_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), param[2]);
                // The quantity sent back as cpQty and shown in the hint is a fixed 10.
                double qty = 10;

                comboBox.JSProperties["cpPrice"] = price;
                comboBox.JSProperties["cpQty"] = qty;

                ASPxHint1.Content = qty.ToString();
                ASPxHint1.TargetSelector = "qty";


            }

        }

    }
    /// <summary>
    /// Returns the integer held in h_item_id "cbVal", or -1 when it is missing or not numeric.
    /// </summary>
    private int GetCurrentCountry()
    {
        object id = null;
        if (h_item_id.TryGet("cbVal", out id))
        {
            if (is_number(id.ToString()))
                return Convert.ToInt32(id);
            return -1;
        }
        return -1;
    }


    /// <summary>
    /// Returns hf "cpVal" as text, or "" when it is not set.
    /// </summary>
    private string GetCurrentParam()
    {
        object param = null;
        if (hf.TryGet("cpVal", out param))
        {
            return param.ToString();
        }
        return "";

    }

    #region grid
    /// <summary>
    /// New lines start with tax id -1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["tax_id"] = -1;
    }

    /// <summary>
    /// Non-batch update path; the grid still carries out the update itself, since e.Cancel is not
    /// set.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }

    /// <summary>
    /// Validates a grid line: the four required fields, an item id that resolves to a number, and
    /// for sales that are not returns, optional stock and cost checks. Returns are checked against
    /// stock; purchases get only the first two checks.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        DB.fun b = define_db();
        //required columns
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");
        bool val_succ = true;


        foreach (var column in ASPxGridView1.Columns)
        {
            var dataColumn = column as GridViewDataColumn;
            if (dataColumn != null && col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                val_succ = false;
            }
        }

        if (!val_succ)
            return;
        //if invalid return
        if (e.NewValues["item_id"] == null ||
                e.NewValues["unit_id"] == null
            )
            return;//handled elsewhere
        // A typed name that matched no item stays as text; the client flags ask it to offer adding
        // that item.
        bool x = is_number(e.NewValues["item_id"].ToString());
        if (!x)//filter is typed and no match result in int.parse
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
            return;
        }

        // Sales that are not returns.
        if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
        {
            if (Session["param_7"] == null)
                get_params();
            // param_7 "0" turns on the stock check. Available stock in the chosen unit is the base
            // balance divided by the unit value; for example 24 pieces in a box of 12 give 2, so a
            // quantity of 3 fails.
            if (Session["param_7"].ToString() == "0")
            {
                double itm_u_may_val = 0;
                // get_item_u_val gives how many base units one chosen unit holds.
                double itm_u_may_val_num = b.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);

                //check qty if possible
                DataTable dt = HttpContext.Current.Session["item_balance"] as DataTable;
                if (dt != null)
                {
                    DataRow[] result;
                    // With setting 25 "1" the balance row must also match the line's item_date.
                    if (get_sys_conf("25") == "1")
                        result = dt.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}' ",
                            e.NewValues["item_id"], br_name.Value, e.NewValues["item_date"]));
                    else
                        result = dt.Select(string.Format("item_name={0} and br_id={1}",
                            e.NewValues["item_id"], br_name.Value));
                    // An item with no balance row keeps 0 available, so any positive quantity
                    // fails.
                    if (result.Length > 0)
                        itm_u_may_val = double.Parse(result[0]["item_qty"].ToString()) / itm_u_may_val_num;

                }

                // Only this error and the not-found error set cpHasErrors, which BatchUpdate
                // checks.
                if (double.Parse(e.NewValues["qty"].ToString()) > itm_u_may_val)
                {
                    if (get_sys_conf("25") == "1")
                        e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : (" + e.NewValues["item_date"] + ")" + itm_u_may_val;
                    else
                        e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + itm_u_may_val;
                    ASPxGridView1.JSProperties["cpHasErrors"] = true;
                }


            }
            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
            {
                if (Session["param_13"] == null)
                    get_params();
                // param_13 "0" turns on the cost check: cost per base unit times the unit value,
                // divided by the currency rate for the bill date. For example cost 5, unit value
                // 12 and rate 1 give 60, so a price of 55 is flagged.
                if (Session["param_13"].ToString() == "0")
                {
                    double itm_cost = 0;
                    double itm_u_may_val = b.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                    itm_cost = b.get_item_cost(e.NewValues["item_id"].ToString(),date_.Text.ToString(),comp_id) * itm_u_may_val;
                    double curr_val = b.get_currency_price(curr.Value.ToString(), date_.Text);
                    // The rate must be non-zero, or the cost becomes infinite.
                    itm_cost /= curr_val;

                    if (double.Parse(e.NewValues["item_price"].ToString())
                    < itm_cost)
                        e.Errors[ASPxGridView1.Columns["item_price"]] = "سعر التكلفة : " + itm_cost;
                }
            }
        }
        else
        {
            //check qty available greater than 0
            if (chk_is_back.Checked)
            {
                b.excute_query(@"select value_ from sys_conf where id=7");
                // Return lines are checked against the balance that update_item_qty built; there
                // is no date filter, and cpHasErrors is not set.
                if (Session["param_7"] == null)
                    get_params();
                if (Session["param_7"].ToString() == "0")
                {
                    double itm_u_may_val = 0;
                    double itm_u_may_val_num = b.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);

                    //check qty if possible
                    DataTable dt = HttpContext.Current.Session["item_balance"] as DataTable;
                    if (dt != null)
                    {
                        DataRow[] result = dt.Select(string.Format("item_name={0} and br_id={1}",
                            e.NewValues["item_id"], br_name.Value));
                        if (result.Length > 0)
                            itm_u_may_val = double.Parse(result[0]["item_qty"].ToString()) / itm_u_may_val_num;
                    }

                    if (double.Parse(e.NewValues["qty"].ToString()) > itm_u_may_val)
                        e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + itm_u_may_val;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first message for each column; later calls for the same column are ignored.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column,
        string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }


    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }

    /// <summary>
    /// Net total: the line sum (C1), plus the tax sum (C2), minus the discount rounded to a whole
    /// number. A negative tax sum cancels out, leaving C1 minus the discount. For example C1 100,
    /// tax 15 and discount 10.4 give 105; with tax -15 the result is 90.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
        string[] arr_tot = new string[3];
        arr_tot[0] = GetTotalSummaryValue1().ToString();
        arr_tot[1] = GetTotalSummaryValue2().ToString();
        arr_tot[2] = GetTotalSummaryValue3().ToString();

        // The negative branch takes |tax| off C1, and the term that follows adds it back.
        return ((double.Parse(arr_tot[1]) < 0 ?
        (double.Parse(arr_tot[0])
        - Math.Abs(double.Parse(arr_tot[1]))) : double.Parse(arr_tot[0]))) + Math.Abs(double.Parse(arr_tot[1]))
        - Math.Round(double.Parse(arr_tot[2]));

    }

    /// <summary>
    /// Builds the multi-line summary text that amount_Validation checks: the labelled subtotal, tax
    /// and discount lines appear only when their value is not "0", and the net line is always
    /// there.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object total = Resources.Resource.total;

        string[] arr_tot = new string[3];
        arr_tot[0] = GetTotalSummaryValue1().ToString();
        arr_tot[1] = GetTotalSummaryValue2().ToString();
        arr_tot[2] = GetTotalSummaryValue3().ToString();
        // The values are compared with "0" as text, so a value printed as "0.0" would still show
        // its line.
        if (arr_tot[0] != "0")
            total += "= " + format_number(double.Parse(arr_tot[1]) < 0 ?
                (double.Parse(arr_tot[0]) - Math.Abs(double.Parse(arr_tot[1]))) : double.Parse(arr_tot[0]));
        if (arr_tot[1] != "0")
            total += "\n" + Resource.tax + "=   " + format_number(Math.Abs(double.Parse(arr_tot[1])));
        if (arr_tot[2] != "0")
            total += "\n" + Resource.discount + "   =  " + format_number(Math.Round(double.Parse(arr_tot[2])));

       
        // The same formula as GetTotalSummaryValue_total, formatted.
        total += "\n" + Resource.net + "  =  " + format_number(((double.Parse(arr_tot[1]) < 0 ?
        (double.Parse(arr_tot[0]) - Math.Abs(double.Parse(arr_tot[1]))) : double.Parse(arr_tot[0]))) + Math.Abs(double.Parse(arr_tot[1])) - Math.Round(double.Parse(arr_tot[2])));
      
        return total;

    }

    /// <summary>
    /// The absolute value of the summary tagged C1_Sum; First throws if no summary has that tag.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }

    /// <summary>
    /// The signed value of the summary tagged C2_Sum, whose sign GetTotalSummaryValue_total checks.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");

        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());

    }



    /// <summary>
    /// Discount amount: for type "0" it is that percentage of C1, so 10 on 250 gives 25, and a
    /// percentage over 100 gives 0. Any other type uses the typed amount without its sign.
    /// </summary>
    protected object GetTotalSummaryValue3()
    {
        object total = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        // A null discount type falls through to the plain amount.
        if (discount_type.Value != null && discount_type.Value.ToString() == "0" && double.Parse(total.ToString()) <= 100)
            total = double.Parse(total.ToString()) * double.Parse(GetTotalSummaryValue1().ToString()) / 100;
        else if (discount_type.Value != null && discount_type.Value.ToString() == "0" && double.Parse(total.ToString()) > 100)
            total = 0;
        return total;

    }


    #endregion
    /// <summary>
    /// The add button is hidden while a grid row is being edited.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }


    /// <summary>
    /// Valid only when the amount box text equals the summary text exactly; otherwise the error
    /// shows that text.
    /// </summary>
    protected void amount_Validation(object sender, DevExpress.Web.ValidationEventArgs e)
    {
        string total = GetTotalSummaryValue().ToString();
        if (total.Length == 0)
        {
            e.IsValid = true;
            return;
        }

        // Plain string equality, so a number alone never matches the labelled summary.
        if (!amount.Text.Equals(total))
        {
            e.IsValid = false;
            e.ErrorText = "*" + total;
            return;
        }
        else
            e.IsValid = true;

        if (amount.Text.Length == 0)
            amount.Text = total;
    }


    protected void amount_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {

    }

    /// <summary>
    /// The fund hyperlink shows the bound value and has no link target.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, DevExpress.Web.LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink hl = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            hl.Text = e.NestedControlValue.ToString();
            hl.NavigateUrl = "";
        }
    }
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    #region
    /// <summary>
    /// Button 0 stores the chosen customer's id ("-" becomes "0") and name in Session for the
    /// account statement.
    /// </summary>
    protected void cus_name_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e)
    {
        //view account statement
        if (e.ButtonIndex == 0 && cus_name.Value != null)
        {
            Session["cus_details_id"] = (cus_name.Value.ToString() == "-") ? "0" : cus_name.Value.ToString();
            Session["cus_details_name"] = cus_name.Text.ToString();
        }
    }
    #endregion
    #region item_help

    /// <summary>
    /// Price, quantity and total cells are shown through format_number; other columns keep their
    /// default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);

    }

    #endregion
    /// <summary>
    /// An empty parameter returns; any other parameter also ends without further action.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        String name = e.Parameters;
        if (name.Length == 0)
            return;

    }
    protected void ASPxGridView1_CustomButtonInitialize(object sender, ASPxGridViewCustomButtonEventArgs e)
    {

    }
}
