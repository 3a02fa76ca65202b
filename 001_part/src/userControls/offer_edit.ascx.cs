    /*
     * Lets a user create, reopen, edit, save, delete and print a document kept as a bills2 header
     * row with bill_transactions2 line rows, with the session's tr_type set to 8. The grid does
     * not touch bill_transactions2 directly. An opened document's lines are copied into
     * items_temp, keyed by session_id and user_id, and the grid edits that scratch copy through
     * insert_row, update_row and delete_row. bill_save then writes the copy back in one
     * transaction. The hidden field hf_opt records whether the form holds a new document ("1") or
     * an opened one ("2"), and client callbacks reach ASPxCallbackPanel1_Callback with a code
     * choosing save, delete, discount recalculation, renumbering or printing. Totals are read back
     * from the grid's summary items after refresh_gv rebinds it.
     */
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using DevExpress.Web;
    using System.ComponentModel;
    using System.Globalization;

    public partial class userControls_offer_edit : mohaseb.ControlBase {
        /// <summary>
        /// Placeholder values only: Page_Load overwrites all three from the session at the start of
        /// every request, before any handler or callback uses them.
        /// </summary>
        String comp_id = "0", user_id = "1", br_id = "0";


        /// <summary>
        /// The session ids and permission check run on every request, callbacks included, because
        /// each request starts from the placeholder field values; the !IsPostBack block sets the
        /// form up once.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            br_id = Session["br_id"].ToString();
            VerifyPermission(13);

            if (!IsPostBack) {
                reset_sessions_info();
                comp_id = Session["comp_id"].ToString();
                user_id = Session["user_id"].ToString();
                br_id = Session["br_id"].ToString();
                VerifyPermission(13);
                // SqlDataSource1 feeds ASPxFormLayout1, so its comp_id, tr_id and tr_type
                // parameters must be set before the DataBind below.
                SqlDataSource1.SelectParameters["comp_id"].DefaultValue = comp_id;
                
                // A non-empty offer_tr_id means an existing document is being opened: its id
                // becomes tr_id and its lines are copied into items_temp before anything is bound.
                if (Session["offer_tr_id"] != null && Session["offer_tr_id"].ToString().Length > 0) {


                    tr_id.Text = Session["offer_tr_id"].ToString();

                    get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                    SqlDataSource1.SelectParameters["tr_id"].DefaultValue = Session["offer_tr_id"].ToString();


                    SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();

                    ASPxFormLayout1.DataBind();
                    reset_fields(false);
                } else {
                    // New document: no tr_id parameter is set, and reset_fields(true) empties the
                    // scratch table and proposes the next document number.
                    Session["tr_type"] = 8;

                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                }

                // The grid reads items_temp for this user, so it binds only after get_temp_TRS or
                // reset_fields has filled or cleared that table.
                refresh_gv();

                Page.Title = "عرض سعر";
            }

        }

        /// <summary>
        /// Assigning the unit list in Init gives the unit_id column's combo box its data source on
        /// every request, including callbacks where the !IsPostBack block does not run.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e) {
            (ASPxGridView1.Columns["unit_id"] as DevExpress.Web.GridViewDataComboBoxColumn).PropertiesComboBox.DataSource = SqlDataSource_units;

        }
        /// <summary>
        /// b is true for an opened document, and the add, delete and print buttons then follow
        /// pageEdit, pageDelete and pageView. For a new document delete and print are hidden and
        /// add follows pageAdd. The first visibility set on btn_add is overwritten by either
        /// branch.
        /// </summary>
        public void hide_controls(bool b) {

            btn_add.ClientVisible = true;
            btn_delete.ClientVisible = b;
            btn_print.ClientVisible = b;

            btn_add.UseSubmitBehavior = false;
            btn_delete.UseSubmitBehavior = false;
            btn_print.UseSubmitBehavior = false;
            if (b)
                remarks.Focus();
            if (b) {
                btn_add.ClientVisible = pageEdit;
                btn_delete.ClientVisible = pageDelete;
                btn_print.ClientVisible = pageView;
            } else
                btn_add.ClientVisible = pageAdd;
            // bill_save reads this flag: "2" updates the opened bills2 row, any other value
            // inserts a new one. bill_delete acts only on "2".
            if (!b)
                hf_opt.Set("cbVal", "1");
            else
                hf_opt.Set("cbVal", "2");


        }
        /// <summary>
        /// Empties the scratch lines for this session_id whose user_id passes check_user against
        /// the current user.
        /// </summary>
        void reset_table() {
            DB.fun db = define_db();
            string sql = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
            db.excute_query_update_del(sql);
        }
        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' SQL literal, so O'Neil
        /// becomes O''Neil. Null stays null, which string.Format writes as an empty string.
        /// </summary>
        static string sql_text(object value) {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Turns a number into invariant text for SQL: "1,234.50" parses under NumberStyles.Number
        /// and returns "1234.50". Null or unparseable input returns null, which callers treat as a
        /// rejection.
        /// </summary>
        static string sql_number(object value) {
            decimal number;
            if (value == null || !decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return null;
            return number.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Builds SQL without running it. The SQL fills remarks on tr_p_temps rows of this session,
        /// user and tr_id, but only where remarks is still empty. update_row runs it after a
        /// successful line update.
        /// </summary>
        string update_p_remarks() {
            return string.Format(@"update tr_p_temps set remarks='" + sql_text(remarks.Text) +
                "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text) + "' ", user_id, Session["session_id"]);
        }
        /// <summary>
        /// The scratch table is cleared twice (reset_table, then the same delete through
        /// execute_params), so lines from an earlier document in this session cannot mix in. tr_id_
        /// and comp_id_ reach the insert as ? parameters, while session_id and user_id are
        /// formatted into the text.
        /// </summary>
        void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_) {
            reset_table();
            DB.fun db = define_db();
            string sql_str = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

            // Stored sls_u_price goes into the scratch price column, which bill_save writes back
            // to sls_u_price unless tr_type is "2". Only lines of the bills2 row with this id and
            // comp_id are copied.
            string sql_str2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions2 
where bill_id in (select id from bills2 where id=?::numeric and comp_id=?::int)  ", tr_id_, comp_id_, session_id, user_id_);

            // Each array holds one statement followed by its ? values, and the arrays run in the
            // order given: delete first, then insert.
            db.execute_params(new object[] { sql_str }, new object[] { sql_str2, tr_id_, comp_id_ });

            db.insert_log("query=" + sql_str + "\n" + sql_str2);
        }
        /// <summary>
        /// isNew true starts a blank document: it clears the session offer_tr_id, empties the
        /// scratch table, fills defaults and proposes a number. isNew false keeps the opened
        /// document's bound values. Both cases force tr_type to 8 and pass the inverse of isNew to
        /// hide_controls.
        /// </summary>
        void reset_fields(bool isNew) {

            fund_name.ClientVisible = false;
            Session["tr_type"] = 8;
            if (isNew) {
                Session["offer_tr_id"] = "";
                reset_table();
            }
            hide_controls(!isNew);
            DB.fun db = define_db();

            h_comp_id.Text = comp_id;
            // Only a new document with an empty customer field gets the default name, taken from
            // this company's customers row with id -3.
            if (fund_name.Text.Length == 0) {
                if (isNew)
                    fund_name.Text = db.excute_query(@"select name from customers where id=-3 and comp_id=" + comp_id);
            }
            if (isNew) {
                // Each default applies only while its control is empty, so a date already chosen
                // stays and an empty one becomes today. remarks and tr_id are cleared in every
                // case.
                date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                curr.Value = curr.Value == null ? 0 : curr.Value;
                remarks.Text = "";
                tr_id.Text = "";

                br_name.Value = br_name.Value == null ? br_id : br_name.Value;
                discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
            }

            if (doc_ref_no.Text.ToString().Length == 0)
                doc_ref_no.Focus();
            Session["tr_type"] = 8;
            // set_doc_no(true) overwrites tr_id with the proposed number, so a new document's
            // tr_id is not an existing bills2 id.
            if (isNew)
                set_doc_no(isNew);
        }
        /// <summary>
        /// Proposes one more than the highest bill_no2 among this company's tr_type 8 rows,
        /// counting a null bill_no2 as 0, so a highest value of 41 gives "42". An empty result
        /// falls back to "1". doc_ref_no always gets the number, tr_id only when it is empty or
        /// force_update is true.
        /// </summary>
        void set_doc_no(bool force_update) {
            DB.fun db = define_db();
            string str = db.excute_query(string.Format(@"select max(COALESCE(bill_no2,0)::numeric)+1  from bills2 where comp_id={0} and tr_type={1}", comp_id,"8"));
            doc_ref_no.Text = str == null || str.Length == 0 ? "1" : str;
            if (tr_id.Text.Length == 0 || force_update)
                tr_id.Text = str == null || str.Length == 0 ? "1" : str;
        }
        //***********************************
        int insert_row(OrderedDictionary NewValues) {
            // Returns 0 without SQL when a required value is missing or item_id or tax_id is not
            // numeric, and otherwise returns the affected row count. The unit_id value is a unit
            // name, looked up in units by name to get unit_id and u_val. Math.Abs turns a typed -3
            // into 3, and qty also fills qty_t and qty_pr. price comes from get_item_base_price
            // and t_val from get_tax_value(tax_id, qty*price).
            if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null
                || NewValues["item_price"] == null)
                return 0;
            string item_id = sql_number(NewValues["item_id"]);
            string tax_id = sql_number(NewValues["tax_id"]);
            if (item_id == null || tax_id == null)
                return 0;
            DB.fun db = define_db();
            // Placeholders read by the SQL: {0} item, {1} unit name, {2} qty, {3} price, {4}
            // remark, {5} tax, {10} user, {11} session, {12} currency.
            string sql_str = string.Format(
 @"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),
{10},'{11}')", item_id,
sql_text(NewValues["unit_id"]),
Math.Abs(double.Parse(NewValues["qty"].ToString())),
Math.Abs(double.Parse(NewValues["item_price"].ToString())),
sql_text(NewValues["remark"]),
tax_id,
NewValues["item_total"], comp_id, null, null, user_id,
Session["session_id"], sql_number(curr.Value)
                );
            int row_no = db.excute_query_update_del(sql_str);
            // Rebinding makes the grid's summaries, and so the totals bill_save reads, include the
            // new line.
            if (row_no > 0)
                refresh_gv();
            return row_no;
        }
        /// <summary>
        /// Rewrites the scratch line whose no_ equals the grid key id, limited to this session and
        /// user. It applies insert_row's rules: positive qty and price, unit looked up by name,
        /// price and tax from the database functions.
        /// </summary>
        int update_row(OrderedDictionary NewValues, OrderedDictionary Keys) {
            if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null
                || NewValues["item_price"] == null
                )
                return 0;
            string item_id = sql_number(NewValues["item_id"]);
            string tax_id = sql_number(NewValues["tax_id"]);
            if (item_id == null || tax_id == null)
                return 0;
            DB.fun db = define_db();
            string sql_str = string.Format(
                           @"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};",
item_id,
sql_text(NewValues["unit_id"]),
Math.Abs(double.Parse(NewValues["qty"].ToString())),
Math.Abs(double.Parse(NewValues["item_price"].ToString())),
sql_text(NewValues["remark"]),
tax_id,
NewValues["item_total"], comp_id, null, null, user_id,
Session["session_id"], sql_number(curr.Value),
null, null, null, sql_text(Keys["id"])
);
            // The remarks update runs only when the line update changed at least one row.
            string sql_str2 = update_p_remarks();
            int row_no = db.excute_query_update_del(sql_str);
            if (row_no > 0) {
                db.excute_query_update_del(sql_str2);
                refresh_gv();
            }
            return row_no;
        }

        /// <summary>
        /// Returns 0 without SQL when the key has no id; otherwise it returns the count of scratch
        /// rows removed for this session and user and rebinds the grid when any went.
        /// </summary>
        int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys) {
            if (Keys["id"] == null)
                return 0;
            DB.fun db = define_db();
            string sql_str = string.Format(
                           @"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", null, null, null, null, null, null, null, null, null, null, user_id,
Session["session_id"], sql_text(NewValues["id"])
            );
            int row_no = db.excute_query_update_del(sql_str);
            if (row_no > 0)
                refresh_gv();
            return row_no;
        }
        /// <summary>
        /// Each successful change calls this, so the grid and its total summaries match items_temp
        /// for the current user.
        /// </summary>
        void refresh_gv() {
            SqlDataSource_gv.SelectParameters["user_id"].DefaultValue = user_id;
            ASPxGridView1.DataBind();

        }
        protected void UserControlChild1_AccountAdded(object sender, EventArgs e) {

        }
        public void ListnerMethod(string message) {
            btn_add.Text = "focus";
        }
        /// <summary>
        /// Searches depth first: FindControl on the parent, then each child subtree in Controls
        /// order. It returns the first match, or null when nothing below the parent has the id.
        /// </summary>
        public Control FindControlDeep(Control parent, string id) {
            Control result = parent.FindControl(id);
            if (result == null) {
                for (int i = 0; i < parent.Controls.Count; i++) {
                    result = FindControlDeep(parent.Controls[i], id);
                    if (result != null)
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// An empty name returns without opening anything. Otherwise the popup inside add_account
        /// opens with the name box prefilled and comp_id stored in its hidden field.
        /// </summary>
        void add_account_screen(string doc_ref_no_add) {
            if (doc_ref_no_add.Length == 0)
                return;
            var ASPxCallbackPanel2 = add_account.FindControl("ASPxCallbackPanel2") as DevExpress.Web.ASPxCallbackPanel;

            DevExpress.Web.ASPxPopupControl ASPxPopupControl2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as DevExpress.Web.ASPxPopupControl;
            DevExpress.Web.ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as DevExpress.Web.ASPxPanel;
            DevExpress.Web.ASPxTextBox acc_name_add = ASPxPanel1.FindControl("acc_name_add") as DevExpress.Web.ASPxTextBox;
            DevExpress.Web.ASPxComboBox acc_parent_add = ASPxPanel1.FindControl("acc_parent_add") as DevExpress.Web.ASPxComboBox;
            DevExpress.Web.ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as DevExpress.Web.ASPxHiddenField;
            hf_comp_id.Set("cpVal", comp_id);
            ASPxPopupControl2.ShowOnPageLoad = true;
            acc_name_add.Text = doc_ref_no_add;
            acc_parent_add.Focus();

        }
        /// <summary>
        /// Same steps as add_account_screen, applied to the add_item control.
        /// </summary>
        void  add_item_screen(string doc_ref_no_add )
{
            if (doc_ref_no_add.Length == 0)
                return;
            var ASPxCallbackPanel2 = add_item.FindControl("ASPxCallbackPanel2") as DevExpress.Web.ASPxCallbackPanel;

            DevExpress.Web.ASPxPopupControl ASPxPopupControl2 = ASPxCallbackPanel2.FindControl("ASPxPopupControl2") as DevExpress.Web.ASPxPopupControl;
            DevExpress.Web.ASPxPanel ASPxPanel1 = ASPxPopupControl2.FindControl("ASPxPanel1") as DevExpress.Web.ASPxPanel;
            DevExpress.Web.ASPxTextBox acc_name_add = ASPxPanel1.FindControl("acc_name_add") as DevExpress.Web.ASPxTextBox;
            DevExpress.Web.ASPxComboBox acc_parent_add = ASPxPanel1.FindControl("acc_parent_add") as DevExpress.Web.ASPxComboBox;
            DevExpress.Web.ASPxHiddenField hf_comp_id = ASPxPanel1.FindControl("hf_comp_id") as DevExpress.Web.ASPxHiddenField;
            hf_comp_id.Set("cpVal", comp_id);
            ASPxPopupControl2.ShowOnPageLoad = true;
            acc_name_add.Text = doc_ref_no_add;
            acc_parent_add.Focus();

        }

        /// <summary>
        /// The grid is rebound so its rows and summaries come from items_temp again.
        /// </summary>
        protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e) {

            refresh_gv();
        }

        /// <summary>
        /// A missing tr_type or "1" gets the first pair of captions; any other value gets the
        /// second pair.
        /// </summary>
        void update_title() {
            if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1") {
                ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
                ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
            } else {
                ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";
                ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";
            }
        }
        /// <summary>
        /// Applies the header currency and discount to every scratch line of this session and user.
        /// With discount_type "0" each line's get_disc_value gets the full discount. Otherwise the
        /// discount is split by line count first, so 90 over 3 lines passes 30 per line, each
        /// against that line's qty * price * u_val.
        /// </summary>
        void update_doc_total(bool new_p_id) {
            DB.fun db = define_db();
            string sql_str = "";
            // An empty discount box counts as 0, and a negative entry is made positive.
            double disc=Math.Abs(double.Parse(discount.Text.Length == 0 ? "0": discount.Text ));
            string disc_type = sql_number(discount_type.Value);
            sql_str = string.Format(@"update items_temp set  curr_id='" + sql_number(curr.Value) + @"',discount_id='" + disc_type
                    + @"'," +

(discount_type.Value.ToString()=="0"? "d_val=get_disc_value(" + disc_type + ", " + disc + ", (qty * price * u_val)::numeric)":
"d_val=get_disc_value(" + disc_type + ", " + disc + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)")
+
"   where session_id='{0}' and user_id={1}", Session["session_id"], user_id);


            int id = db.excute_query_update_del(sql_str);

            if (id > 0)
                refresh_gv();

        }
        /// <summary>
        /// With no opened document the name comes from fund_name. With one, it is the customers
        /// name linked by cash_id to the lowest-no_ tr_p_temps row for that document, session and
        /// user.
        /// </summary>
        public string get_fund_name() {
            if (Session["offer_tr_id"] == null || Session["offer_tr_id"].ToString().Length == 0)
                return fund_name.Text;
            DB.fun db = define_db();

            string sql_str_ = string.Format(@"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id={0} and session_id='{1}' and user_id={2} order by no_ limit 1",
            Session["offer_tr_id"], Session["session_id"], user_id
            );
            return db.excute_query(sql_str_);
        }
        /// <summary>
        /// Nothing is saved when the licence check fails, in which case the client is redirected,
        /// or when the grid has no rows. arr is the string.Format argument list for every statement
        /// below, so each index is a fixed placeholder: {0} tr_id, {1} net total, {13} tax, {15}
        /// discount, {16} customer id, {21} bills2 id.
        /// </summary>
        void bill_save() {
            DB.fun db = define_db();
            if (!db.check_lisence()) {
                ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
                return;

            }
            if (ASPxGridView1.VisibleRowCount == 0)
                return;
             // "2" marks an opened document, set by hide_controls.
             string opt = hf_opt.Get("cbVal").ToString();
            object[] arr = new object[30];
            arr[0] = tr_id.Text;
            // Net total from the grid summaries; GetTotalSummaryValue_total shows how tax and
            // discount combine.
            arr[1] = GetTotalSummaryValue_total();
            arr[2] = sql_text(remarks.Text);
            arr[3] = sql_text(doc_ref_no.Text);
            arr[4] = sql_text(date_.Text);
            arr[6] = 0;
            arr[7] = sql_text(fund_name.Text);
            arr[8] = Session["session_id"];
            arr[9] = user_id;
            arr[10] = comp_id;
            arr[11] = user_id;
            arr[12] = Session["tr_type"];
            arr[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
            arr[14] = sql_number(discount_type.Value);
            arr[15] = GetTotalSummaryValue3();
            arr[16] = cus_name.Value;
            arr[17] = sql_number(curr.Value);
            arr[18] = sql_number(br_name.Value);
            arr[19] = 0;
            arr[20] = "0";
            arr[22] = sql_text(cus_name.Text);
            // cus_name.Value becomes cus_id only when it is numeric. Otherwise the slot gets
            // SqlInt32.Null, whose ToString() is "Null", so the SQL receives a Null value.
            if (!is_number(arr[16].ToString()))
                arr[16] = System.Data.SqlTypes.SqlInt32.Null;
            else
                arr[16] = (object)sql_number(arr[16]) ?? System.Data.SqlTypes.SqlInt32.Null;


            int no = 0;

            // Opened document: the header is updated, its lines are deleted and then re-inserted
            // from items_temp, and all three statements go to one ExecuteTransaction call in that
            // order.
            if (opt == "2") {
                arr[21] = Session["offer_tr_id"];
                string sql_str = string.Format(@"update bills2 set date_=date('{4}')
,amount={1},discount_id={14},d_amount={15},tax_amount={13},cus_id={16},tran_status=2,bill_type={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},cash_id=(select id from customers where name='{7}' and comp_id='{10}'),
is_back={19},bill_no={20},user_id={10} ,param2='{22}'
where id={21}", arr);
                string sql_str2 = string.Format(@"delete from bill_transactions2 where bill_id={21}", arr);
                string sql_str3 = "";
                // With tr_type "2" the scratch price is stored as cost_price, otherwise as
                // sls_u_price.
                if (Session["tr_type"].ToString() == "2")
                    sql_str3 = string.Format(
                        @"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", arr
                        );
                else
                    sql_str3 = string.Format(
                        @"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", arr
                        );
                no = db.ExecuteTransaction(new string[] { sql_str, sql_str2, sql_str3 });

            } else {
                // New document: the bills2 id comes from next_id('bills2'), not from tr_id, and
                // the header insert runs before the lines that carry that id.
                arr[21] = db.excute_query("select next_id('bills2')");
                string sql_str = string.Format(@"insert into bills2(id,tr_type,date_,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,
bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,param2)
values({21},{12},date('{4}'),{1},{14},{15},{13}
,{16},'2',{6},'{3}','{2}',{17},{18},(select id from customers where name='{7}' and comp_id='{10}')
,{19},{20},{10},{11},'{22}')", arr);
                string sql_str2 = "";

                if (Session["tr_type"].ToString() == "2")
                    sql_str2 = string.Format(
                        @"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", arr
                        );
                else
                    sql_str2 = string.Format(
                        @"insert into bill_transactions2(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", arr
                        );
                no = db.ExecuteTransaction(new string[] { sql_str, sql_str2 });
            }

            // A positive result turns the form into a new blank document and rebinds the grid.
            if (no > 0) {

                tr_id.Text = "";
                reset_fields(true);
                refresh_gv();
            }
            // When the host page put prevPage in Context.Items, the client is sent there after the
            // attempt, whether or not rows were written.
            if (this.Context.Items["prevPage"] != null)
                ASPxWebControl.RedirectOnCallback(this.Context.Items["prevPage"].ToString());
        }
        /// <summary>
        /// Deletes the bill_transactions2 lines first, then the bills2 header. Each is matched by
        /// id, company, tr_type and check_user on r_user_id. On success the form resets to a new
        /// document.
        /// </summary>
        void bill_delete() {
            DB.fun db = define_db();
            if (!db.check_lisence()) {
                ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
                return;

            }
            // a new document's number box holds the next document number, not a saved one: only an opened document (opt 2) is deleted
            if (ASPxGridView1.VisibleRowCount == 0 || hf_opt.Get("cbVal").ToString() != "2")
                return;
            
            // Only arr[0], arr[10], arr[6] and arr[9] reach the SQL, and their order in each array
            // must match the ? marks: id, comp_id, tr_type, user.
            object[] arr = new object[11];
            arr[0] = tr_id.Text;
            arr[1] = GetTotalSummaryValue();
            arr[2] = remarks.Text;
            arr[3] = doc_ref_no.Text;
            arr[4] =   date_.Text;
            arr[5] = "-3";
            arr[6] = Session["tr_type"];
            arr[7] = fund_name.Text;
            arr[8] = Session["session_id"];
            arr[9] = user_id;
            arr[10] = comp_id;
            string sql_str2 =
                @"delete from bill_transactions2 
where bill_id in (select id from bills2 where id=?::numeric and comp_id=?::int  and tr_type=?::int and check_user(r_user_id,?::int))
";
            string sql_str = @"delete from bills2 
where id=?::numeric and comp_id=?::int  and tr_type=?::int and check_user(r_user_id,?::int)
";

            int no = db.execute_params(new object[] { sql_str2, arr[0], arr[10], arr[6], arr[9] }, new object[] { sql_str, arr[0], arr[10], arr[6], arr[9] });
            if (no > 0) {
                tr_id.Text = "";
                reset_fields(true);
                refresh_gv();

            }

        }
        /// <summary>
        /// Copies the client-set name from hf "cbVal" into fund_name, when present, so saving and
        /// recalculation in this callback see the latest choice.
        /// </summary>
        void restore_fund_name()
        {
            if (hf.Contains("cbVal") && hf.Get("cbVal") != null)
                fund_name.Text = hf.Get("cbVal").ToString();
        }
        /// <summary>
        /// Every code first restores the customer name. "-200" shows the opened-document buttons,
        /// "-300" re-prepares the form without clearing it, "1" saves, "-1" deletes and "2"
        /// reapplies the discount. "3" takes the name from hf and then reapplies the discount, "4"
        /// proposes a new number and reapplies it, and "5" prepares printing. An empty or unknown
        /// code changes nothing else.
        /// </summary>
        protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e) {
            restore_fund_name();


            if (e.Parameter.Length > 0)
                if (e.Parameter.ToString().Equals("-200"))
                {

                    hide_controls(true);

                } else if (e.Parameter.ToString().Equals("-300"))
                    reset_fields(false);
                    else
                if (e.Parameter.ToString().Equals("1"))
                    bill_save();
                else if (e.Parameter.ToString().Equals("-1"))
                    bill_delete();
                else if (e.Parameter.ToString().Equals("2"))
                {

                    update_doc_total(false);
                } else if (e.Parameter.ToString().Equals("3"))
                {
                    if (hf.Get("cbVal") == null)
                        return;
                    fund_name.Text = hf.Get("cbVal").ToString();
                    update_doc_total(false);

                } else if (e.Parameter.ToString().Equals("4"))
                {
                    fund_name.ClientVisible = false;
                    set_doc_no(true);
                    update_doc_total(true);

                }
                else if (e.Parameter.ToString().Equals("5"))
                {

                    // sql_number stores null when tr_id is not numeric. JSProperties carry the
                    // redirect flag and URL back to the client with the callback result.
                    Session["offer_tr_id"] = sql_number(tr_id.Text);
                    Session["tr_type"] = 8;
                    ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                    ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_offer.aspx";
                }

        }
        protected void account_money_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e) {

        }

        /// <summary>
        /// Marks the event cancelled and leaves grid edit mode.
        /// </summary>
        protected void CancelEditing(CancelEventArgs e) {
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }

        /// <summary>
        /// Deletions run first. If RowValidating set cpHasErrors, inserts and updates are skipped
        /// and Handled stays false. Otherwise each insert and update goes through insert_row and
        /// update_row, and Handled true stops the grid from applying the batch through its data
        /// source.
        /// </summary>
        protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e) {
            restore_fund_name();
            DB.fun db = define_db();

            DevExpress.Web.ASPxGridView myGridView = sender as DevExpress.Web.ASPxGridView;

            foreach (DevExpress.Web.Data.ASPxDataDeleteValues args in e.DeleteValues) {

                delete_row(args.Values, args.Keys);

            }
            if (myGridView.JSProperties.ContainsKey("cpHasErrors") && (bool)myGridView.JSProperties["cpHasErrors"])
            {
                e.Handled = false;
                return;

            }
                
            foreach (DevExpress.Web.Data.ASPxDataInsertValues args in e.InsertValues) {

                insert_row(args.NewValues);

            }
            foreach (DevExpress.Web.Data.ASPxDataUpdateValues args in e.UpdateValues) {

                update_row(args.NewValues, args.Keys);

            }
            e.Handled = true;
        }

        protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e) {

        }

        protected void OnInit_unit(object sender, EventArgs e) {

        }
        /// <summary>
        /// Only an integer value rebinds the combo box from its current data source; anything else
        /// leaves the list unchanged.
        /// </summary>
        protected void OnItemRequestedByValue(object source, DevExpress.Web.ListEditItemRequestedByValueEventArgs e) {
            int value = 0;
            if (e.Value == null || !int.TryParse(e.Value.ToString(), out value))
                return;

            ASPxComboBox comboBox = source as ASPxComboBox;
            comboBox.DataBind();

        }
        /// <summary>
        /// Narrows the unit list to the item in h_item_id when that value is numeric. When hf
        /// "cpVal" is '|'-separated text starting with "-1", it looks up a price from the second
        /// and third parts plus the currency and tr_type. It returns the price in cpPrice and a
        /// fixed 10 in cpQty.
        /// </summary>
        protected void OnItemsRequestedByFilterCondition(object source, DevExpress.Web.ListEditItemsRequestedByFilterConditionEventArgs e) {
            ASPxComboBox comboBox = source as ASPxComboBox;
            int country = GetCurrentCountry();
            if (country != -1) {


                SqlDataSource_units.SelectParameters["item_id"].DefaultValue = country.ToString();
                comboBox.DataSource = SqlDataSource_units;
                comboBox.DataBind();

            }
            string p = GetCurrentParam();
            if (p.Length > 0 && p.Contains("|")) {
                string[] arr = p.Split('|');
                if (arr[0] == "-1") {
                    DB.fun db = define_db();
                    Session["r_tr_id"] = "0";
                    // r_tr_id is set to "0" in the session just before it is passed to the price
                    // lookup.
                    double item_price = db.get_item_price(arr[1], curr.Value.ToString(), int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), arr[2]);
                    double qty = Convert.ToDouble(10);
                    comboBox.JSProperties["cpPrice"] = item_price;
                    comboBox.JSProperties["cpQty"] = qty;
                }
            }
        }
        /// <summary>
        /// Returns the h_item_id "cbVal" value as an int, or -1 when the key is absent or the value
        /// is not numeric.
        /// </summary>
        private int GetCurrentCountry() {
            object result = null;
            if (h_item_id.TryGet("cbVal", out result)) {
                if (is_number(result.ToString()))
                    return Convert.ToInt32(result);
                else
                    return -1;
            } else
                return -1;

        }
        /// <summary>
        /// Returns hf "cpVal" as text, or "" when the key is absent.
        /// </summary>
        private string GetCurrentParam() {
            object result = null;
            if (hf.TryGet("cpVal", out result))
                return result.ToString();
            else
                return "";

        }
        /// <summary>
        /// New rows start with the header currency, or 0 when none is chosen, and tax_id -1.
        /// sql_number accepts -1, so insert_row does not reject the row over tax.
        /// </summary>
        protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e) {
            if (curr.Value == null)
                e.NewValues["curr_name"] = 0;
            else
                e.NewValues["curr_name"] = curr.Value;
            e.NewValues["tax_id"] = -1;
        }

        /// <summary>
        /// Single-row edits are written through update_row as well.
        /// </summary>
        protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e) {
            update_row(e.NewValues, e.Keys);
        }

        /// <summary>
        /// Each empty required column gets "*Required" and validation stops. When all are filled
        /// but item_id is not a number, such as a typed name, the item column gets
        /// "&lt;text&gt;:Not found" and cpHasErrors, cpAddAccount and cpCusName go to the client.
        /// cpHasErrors also makes ASPxGridView1_BatchUpdate skip inserts and updates.
        /// </summary>
        protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e) {
            DB.fun db = define_db();
            // col_names is a field shared across calls, so it is cleared before refilling to keep
            // each name once.
            col_names.Clear();
            col_names.Add("item_id");
            col_names.Add("unit_id");
            col_names.Add("qty");
            col_names.Add("item_price");
            bool b = true;
            foreach (DevExpress.Web.GridViewColumn column in ASPxGridView1.Columns) {
                DevExpress.Web.GridViewDataColumn dataColumn = column as DevExpress.Web.GridViewDataColumn;

                if (dataColumn == null) continue;
                if (col_names.Contains(dataColumn.FieldName)) {
                    if (e.NewValues[dataColumn.FieldName] == null) {
                        e.Errors[dataColumn] = "*Required";
                        b = false;
                    }
                }
            }
            if (!b)
                return;
            if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
                return;
            if (!is_number(e.NewValues["item_id"].ToString()))
            {
                e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
                ASPxGridView1.JSProperties["cpHasErrors"] = true;
                ASPxGridView1.JSProperties["cpAddAccount"] = true;
                ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
           }
        }

        /// <summary>
        /// Keeps the first error per column; a later call for the same column leaves the existing
        /// text.
        /// </summary>
        void AddError(Dictionary<DevExpress.Web.GridViewColumn, string> errors, DevExpress.Web.GridViewColumn column, string errorText) {
            if (errors.ContainsKey(column))
                return;
            errors[column] = errorText;
        }


        /// <summary>
        /// Single-row deletes also go through delete_row.
        /// </summary>
        protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e) {
            delete_row(e.Values, e.Keys);
        }
        protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e) {

        }

        /// <summary>
        /// C1 is the absolute column-total sum, C2 the signed tax sum and C3 the absolute discount
        /// sum. The result is C1 + C2 - round(C3) when C2 is zero or more, and C1 - round(C3) when
        /// C2 is negative, because C2's amount is removed and added back. For example, C1 1000, C2
        /// 150 and C3 49.6 give 1100; with C2 -150 they give 950.
        /// </summary>
        protected double  GetTotalSummaryValue_total() {
       string []ss= new string[3];
            ss[0] =  GetTotalSummaryValue1().ToString();
            ss[1]= GetTotalSummaryValue2().ToString();
  ss[2]= GetTotalSummaryValue3().ToString();
            return  (double.Parse(ss[1]) < 0 ? double.Parse(ss[0]) - Math.Abs(double.Parse(ss[1])) : double.Parse(ss[0])) + Math.Abs(double.Parse(ss[1])) - Math.Round(double.Parse(ss[2]));
        }
        /// <summary>
        /// The total, tax and discount lines appear only when their sum does not print as "0". The
        /// net line always appears, using the same formula as GetTotalSummaryValue_total.
        /// </summary>
        protected object GetTotalSummaryValue() {
            object result = Resources.Resource.total;
            string[] ss = new string[3];
            ss[0] = GetTotalSummaryValue1().ToString();
            ss[1] = GetTotalSummaryValue2().ToString();
            ss[2] = GetTotalSummaryValue3().ToString();
            if (ss[0] != "0")
                result += @"= " + (double.Parse(ss[1]) < 0 ? double.Parse(ss[0]) - Math.Abs(double.Parse(ss[1])) : double.Parse(ss[0]));
            if (ss[1] != "0")
                result += "\n" + Resources.Resource.tax + "=   " + Math.Abs(double.Parse(ss[1]));
            if (ss[2] != "0")
                result += "\n" + Resources.Resource.discount + "   =  " + Math.Round(double.Parse(ss[2]));
            result += "\n" + Resources.Resource.net + "  =  " +  ((double.Parse(ss[1]) < 0 ? double.Parse(ss[0]) - Math.Abs(double.Parse(ss[1])) : double.Parse(ss[0])) + Math.Abs(double.Parse(ss[1])) - Math.Round(double.Parse(ss[2])));
            return result;
        }
        /// <summary>
        /// First throws when no summary item has the tag, and double.Parse needs the summary value
        /// to print as a number.
        /// </summary>
        protected object GetTotalSummaryValue1() {
            DevExpress.Web. ASPxSummaryItem item =
                ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
            return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
        }
        protected object GetTotalSummaryValue2() {
            DevExpress.Web.ASPxSummaryItem item2 =
                ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
            // Unlike the C1 and C3 sums, this one keeps its sign, and GetTotalSummaryValue_total
            // picks its formula from that sign.
            return double.Parse(ASPxGridView1.GetTotalSummaryValue(item2).ToString());
        }
        protected object GetTotalSummaryValue3() {
            DevExpress.Web.ASPxSummaryItem item3 =
                ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
            return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item3).ToString()));
        }

        /// <summary>
        /// The button is hidden while the grid is in edit mode.
        /// </summary>
        protected void btnAdd_Load(object sender, EventArgs e) {
            var button = sender as DevExpress.Web.ASPxButton;
            button.Visible = !ASPxGridView1.IsEditing;
        }
        protected void ASPxGridView1_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e) {
        }

        protected void ASPxGridView1_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e) {
            if (ASPxGridView1.IsNewRowEditing)
                return;
        }

        protected void amount_ButtonClick(object source, DevExpress.Web.ButtonEditClickEventArgs e) {

        }

        protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e) {

        }

        /// <summary>
        /// For the fund_name item the nested control must be an ASPxHyperLink. It shows the bound
        /// value as text and gets an empty NavigateUrl.
        /// </summary>
        protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e) {
            if (e.LayoutItem.FieldName.Equals("fund_name")) {


                var ho = (ASPxHyperLink)e.LayoutItem.GetNestedControl();
                ho.Text = e.NestedControlValue.ToString();
                ho.NavigateUrl = "";
            }
        }

        protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e) {

        }

       
        protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e) {
        }
        /// <summary>
        /// {0} is the company id. Rows whose parent account id text starts with 211 are left out,
        /// the customer name is exposed as doc_ref_no and the parent's account_tree name as
        /// acc_parent.
        /// </summary>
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
        /// Required field names for ASPxGridView1_RowValidating, rebuilt on each call.
        /// </summary>
        List<string> col_names = new List<string>();
        
       

        /// <summary>
        /// Price, quantity and total cells are shown through the base class's format_number; other
        /// columns keep their default text.
        /// </summary>
        protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e) {
            if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
                e.DisplayText = base.format_number(e.Value);
        }

    }
