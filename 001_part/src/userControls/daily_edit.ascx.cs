/*
 * Keeps the lines of a journal entry in a per-user, per-session staging copy while the entry is
 * edited. Page_Load empties staging and, for a saved entry, copies its posted lines in; grid batch
 * edits touch only staging. A callback then either saves, stamping the header onto the staged
 * lines and replacing the posted lines with them, or deletes the posted lines. get_user_info
 * reloads comp_id and user_id from Session before queries use them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.Web;
using DevExpress.Web.Data;
using DB;

// The journal-entry (قيد يومية) editor of add_daily.aspx, in doc_in's way: Session["daily_tr_id"] is "" for a new entry
// or the entry's p_id; its lines are written in tr_p_temps (bill_id -2; out = amount, in_ = 1 for مدين (cr_amount), -1 for
// دائن (db_amount)) and posted to transactions with bill_id and tr_type -2, as daily_list, daily_print and the account
// statements read them.
public partial class userControls_daily_edit : mohaseb.ControlBase
{
    /// <summary>
    /// These are placeholders until get_user_info copies the Session values; both go through
    /// int.Parse, so they must hold integer text.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        // Checked on every request, postbacks and callbacks included, because the call sits
        // outside the IsPostBack branch.
        VerifyPermission(3);
        if (!IsPostBack)
        {
            // Staging is emptied first, so lines left by an earlier visit do not mix with the
            // loaded entry.
            reset_table();
            string id = Session["daily_tr_id"] == null ? "" : Session["daily_tr_id"].ToString();
            if (id.Length > 0)
            {
                // p_id is compared as text because the id comes from Session as a string; each
                // copied row gets the current session_id and user_id, and ordering by id keeps the
                // posted order.
                define_db().execute_params(new object[] { @"insert into tr_p_temps(p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,t_cus_id,out,in_,
    curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id,curr_price,p_curr_price,curr_mod,session_id,user_id,cc_cus_id,p_cc_cus_id)
  select p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id,
    curr_price,p_curr_price,curr_mod,?,?,cc_cus_id,p_cc_cus_id
  from transactions where bill_id=-2 and p_id::text=? and comp_id=? and check_user(r_user_id,?) order by id",
                    Session["session_id"], int.Parse(user_id), id, int.Parse(comp_id), int.Parse(user_id) });
                Session["daily_tr_id"] = id;
            }
            ASPxFormLayout1.DataBind();
            // An id whose binding leaves date_ empty is treated as a new entry, and the form
            // starts fresh.
            reset_fields(id.Length == 0 || date_.Value == null);
            if (get_sys_conf("21") == "1")
                ASPxGridView1.Columns["cc_cus_id"].Visible = true;
            Page.Title = "قيد يومية";
        }
    }

    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
    }

    void reset_table()
    {
        // Only this user's rows of the current session are removed, so drafts in other sessions
        // stay.
        define_db().execute_params(new object[] { "delete from tr_p_temps where check_user(user_id,?) and session_id=?", int.Parse(user_id), Session["session_id"] });
    }

    void reset_fields(bool isNew)
    {
        fun f = define_db();
        if (isNew)
        {
            Session["daily_tr_id"] = "";
            reset_table();
            tr_id.Text = f.doc_tr_id2;
            // This is the next reference number among the company's journal entries: a highest
            // p_ref_no of 41 gives 42, and no entries give 0+1 = 1.
            doc_ref_no.Text = f.get_table("select coalesce(max(p_ref_no),0)+1 from transactions where bill_id=-2 and comp_id=?", int.Parse(comp_id)).Rows[0][0].ToString();
            date_.Value = DateTime.Now.Date;
            curr.Value = 0;
            remarks.Text = "";
        }
        // entry_save reads cbVal back to choose between the add right and the edit right.
        hf_opt.Set("cbVal", isNew ? "1" : "2");
        btn_add.ClientVisible = isNew ? pageAdd : pageEdit;
        btn_delete.ClientVisible = !isNew && pageDelete;
        ASPxGridView1.DataBind();
    }

    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        // "1" saves and "-1" deletes; other non-numeric text that names no account of the company
        // opens the add-account popup with that text.
        if (e.Parameter == "1")
            entry_save();
        else if (e.Parameter == "-1")
            entry_delete();
        else if (e.Parameter.Length > 0 && is_number(e.Parameter) == false && check_cus_exist(e.Parameter, comp_id) == 0)
            add_account_screen(e.Parameter);
    }

    void entry_save()
    {
        fun f = define_db();
        if (f.check_lisence() == false)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        bool edit = hf_opt.Get("cbVal").ToString() == "2";
        if (edit ? !pageEdit : !pageAdd) { redirect_login(); return; }
        // The save is refused, with no message, unless the totals tagged C1_Sum and C2_Sum match;
        // for example, 100 against 60 + 40 passes.
        if (total("C1_Sum") != total("C2_Sum"))
            return;

        object p_id = decimal.Parse(tr_id.Text), ref_no = doc_ref_no.Value, date = date_.Date, sid = Session["session_id"];
        int uid = int.Parse(user_id), cid = int.Parse(comp_id);
        // The staged lines get the header, with p_amount set to the C1_Sum total; the posted rows
        // of this p_id are deleted and the staged rows reinserted in no_ order. An edit therefore
        // replaces the whole entry, and the delete of a new entry matches nothing.
        int r = f.execute_params(
            new object[] { @"update tr_p_temps set p_id=?,p_ref_no=?,date_=?,p_date=?,p_remarks=?,p_curr_id=?,p_amount=?,bill_id=-2,tr_type=-2,curr_mod=0
                where session_id=? and user_id=? and bill_id=-2", p_id, ref_no, date, date, remarks.Text, curr.Value ?? 0, total("C1_Sum"), sid, uid },
            new object[] { "delete from transactions where p_id=? and comp_id=? and bill_id=-2", p_id, cid },
            new object[] { @"insert into transactions(p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,
    remarks,tr_type,cash_id,curr_price,p_curr_price,curr_mod,user_id,r_user_id,comp_id,cc_cus_id,p_cc_cus_id)
  select p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id,
    curr_price,p_curr_price,curr_mod,user_id,?,?,cc_cus_id,p_cc_cus_id from tr_p_temps where session_id=? and user_id=? and bill_id=-2 order by no_",
                uid, cid, sid, uid });
        // A positive r counts as success: the entry switches to edit mode, and its staged lines
        // stay on screen.
        if (r > 0)
        {
            Session["daily_tr_id"] = tr_id.Text;
            reset_fields(false);
        }
    }

    void entry_delete()
    {
        fun f = define_db();
        if (f.check_lisence() == false)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (pageDelete == false) { redirect_login(); return; }
        // Only the posted rows are deleted; reset_fields(true) then empties staging and opens a
        // fresh entry.
        if (f.execute_params(new object[] { "delete from transactions where p_id=? and comp_id=? and bill_id=-2", decimal.Parse(tr_id.Text), int.Parse(comp_id) }) > 0)
            reset_fields(true);
    }

    decimal total(string tag)
    {
        // The summary item is found by Tag; with no match the method returns 0, so two missing
        // tags compare equal in entry_save.
        foreach (ASPxSummaryItem item in ASPxGridView1.TotalSummary)
            if (item.Tag == tag) return Convert.ToDecimal(ASPxGridView1.GetTotalSummaryValue(item));
        return 0;
    }

    void add_account_screen(string name)
    {
        // The add_account popup is reached through fixed nested IDs; if any of them is renamed,
        // FindControl returns null and the next call throws.
        ASPxCallbackPanel panel = (ASPxCallbackPanel)add_account.FindControl("ASPxCallbackPanel2");
        ASPxPopupControl popup = (ASPxPopupControl)panel.FindControl("ASPxPopupControl2");
        ASPxPanel inner = (ASPxPanel)popup.FindControl("ASPxPanel1");
        ((ASPxHiddenField)inner.FindControl("hf_comp_id")).Set("cpVal", comp_id);
        ((ASPxTextBox)inner.FindControl("acc_name_add")).Text = name;
        popup.ShowOnPageLoad = true;
        ((ASPxComboBox)inner.FindControl("acc_parent_add")).Focus();
    }

    // A line: the account (its id; other text is a name not found), the debit or the credit, the currency.
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        // Both db_amount and cr_amount may be filled, and save_row then keeps db_amount; a missing
        // amount is reported on the db_amount column.
        foreach (string name in new[] { "cus_name", "curr_name" })
            if (e.NewValues[name] == null)
                e.Errors[ASPxGridView1.Columns[name]] = "*Required";
        if (amount(e.NewValues["db_amount"]) == 0 && amount(e.NewValues["cr_amount"]) == 0)
            e.Errors[ASPxGridView1.Columns["db_amount"]] = "*Required";
        // A numeric cus_name is taken as an account id; any other text fails, and the name goes to
        // the client in cpCusName with the cpAddAccount flag.
        if (e.NewValues["cus_name"] != null && is_number(e.NewValues["cus_name"].ToString()) == false)
        {
            e.Errors[ASPxGridView1.Columns["cus_name"]] = e.NewValues["cus_name"] + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["cus_name"].ToString();
        }
    }

    static decimal amount(object v)
    {
        // A negative input counts by its size, so -50 becomes 50, and the sign never decides the
        // direction.
        return v == null ? 0 : Math.Abs(Convert.ToDecimal(v));
    }

    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["curr_name"] = curr.Value ?? 0;
    }

    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        fun f = define_db();
        // Deletes run before inserts and updates, all against staging rows keyed by no_, never
        // against transactions.
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
            f.execute_params(new object[] { "delete from tr_p_temps where no_=? and session_id=? and user_id=?", Convert.ToInt32(values.Keys["id"]), Session["session_id"], int.Parse(user_id) });
        foreach (ASPxDataInsertValues values in e.InsertValues)
            save_row(f, values.NewValues, null);
        foreach (ASPxDataUpdateValues values in e.UpdateValues)
            save_row(f, values.NewValues, values.Keys["id"]);
        // Handled stops the grid from sending the changes to its own data source.
        e.Handled = true;
    }

    void save_row(fun f, OrderedDictionary v, object key)
    {
        // The direction comes from which amount is set: db 100 gives out 100 with in_ -1; db 0
        // with cr 250 gives out 250 with in_ 1; db 100 with cr 30 keeps 100.
        decimal db = amount(v["db_amount"]), cr = amount(v["cr_amount"]);
        object[] values = { int.Parse(v["cus_name"].ToString()), db > 0 ? db : cr, db > 0 ? -1 : 1, v["curr_name"], v["remarks"], v["cc_cus_id"],
            decimal.Parse(tr_id.Text), date_.Date, curr.Value ?? 0, Session["session_id"], int.Parse(user_id) };
        // Inserts put date_ into both date_ and p_date; updates change only line fields, because
        // entry_save restamps the header.
        if (key == null)
            f.execute_params(new object[] { @"insert into tr_p_temps(cus_id,out,in_,curr_id,remarks,cc_cus_id,p_id,date_,p_date,p_curr_id,session_id,user_id,bill_id,tr_type)
                values(?,?,?,?,?,?,?,?,?,?,?,?,-2,-2)", values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7], values[7], values[8], values[9], values[10] });
        else
            f.execute_params(new object[] { @"update tr_p_temps set cus_id=?,out=?,in_=?,curr_id=?,remarks=?,cc_cus_id=? where no_=? and session_id=? and user_id=?",
                values[0], values[1], values[2], values[3], values[4], values[5], Convert.ToInt32(key), values[9], values[10] });
    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "db_amount" || e.Column.FieldName == "cr_amount")
            e.DisplayText = format_number(e.Value);
    }
}
