using System;
using DevExpress.Web;
using DB;

// The opening-balance (رصيد إفتتاحي) editor of add_open_tr.aspx, in doc_in's way: Session["opening_tr_id"] is "" for a new
// balance or the line's id, Session["tr_row"] the list's row (id, b_id, cus_name, date_, cr_amount, db_amount, remarks,
// curr_name, fund_name, cc_name; the statements' rows have no cc_name). A balance is one line of transactions with bill_id -1: the account (cus_id), its
// counter account (t_cus_id, cash_id), "in" = 1 and out = the amount, negative for a credit (cr_amount debit, db_amount credit):
// the account takes "in" * out and its counter the other side, as the reports read a line; opening_list reads the sign.
public partial class userControls_opening_edit : mohaseb.ControlBase
{
    string comp_id = "0";
    string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(4);
        if (!IsPostBack)
        {
            object[] row = Session["tr_row"] as object[];
            string id = Session["opening_tr_id"] == null ? "" : Session["opening_tr_id"].ToString();
            if (id.Length > 0 && row != null && row.Length >= 9)
            {
                tr_id.Text = id;
                cus_name.Value = Convert.ToInt32(row[1]);
                date_.Value = row[3];
                cr_amount.Value = row[4];
                db_amount.Value = row[5];
                remarks.Text = Convert.ToString(row[6]);
                curr.Text = Convert.ToString(row[7]);
                fund_name.Text = Convert.ToString(row[8]);
                if (row.Length > 9) cc_cus_id.Text = Convert.ToString(row[9]);
            }
            else
            {
                Session["opening_tr_id"] = "";
                date_.Value = DateTime.Now.Date;
                curr.Value = 0;
                fund_name.Value = -14;
            }
            btn_add.ClientVisible = id.Length == 0 ? pageAdd : pageEdit;
            btn_delete.ClientVisible = id.Length > 0 && pageDelete;
            Page.Title = "رصيد إفتتاحي";
        }
    }

    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
    }

    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter == "1")
            open_save();
        else if (e.Parameter == "-1")
            open_delete();
    }

    // The account, one amount (debit or credit), the currency and the counter account are required.
    bool check_fields()
    {
        foreach (ASPxEditBase editor in new ASPxEditBase[] { cus_name, curr, fund_name })
        {
            editor.IsValid = editor.Value != null;
            editor.ErrorText = "*Required";
        }
        db_amount.IsValid = db_amount.Number > 0 || cr_amount.Number > 0;
        db_amount.ErrorText = "*Required";
        return cus_name.IsValid && curr.IsValid && fund_name.IsValid && db_amount.IsValid;
    }

    void open_save()
    {
        if (!check_fields())
            return;
        fun f = define_db();
        if (f.check_lisence() == false)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        bool edit = tr_id.Text.Length > 0;
        if (edit ? !pageEdit : !pageAdd) { redirect_login(); return; }
        decimal amount = db_amount.Number > 0 ? db_amount.Number : cr_amount.Number;
        int cid = int.Parse(comp_id), uid = int.Parse(user_id);
        int r = f.execute_params(
            new object[] { "delete from transactions where id=? and comp_id=? and bill_id=-1", edit ? int.Parse(tr_id.Text) : 0, cid },
            new object[] { @"insert into transactions(p_id,p_amount,date_,p_date,p_remarks,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,
    tr_type,cash_id,curr_price,p_curr_price,user_id,r_user_id,comp_id,cc_cus_id)
  values((select coalesce(max(p_id),0)+1 from transactions),?,?,?,?,?,?,?,?,?,?,-1,?,-1,?,get_curr_price(?,?),get_curr_price(?,?),?,?,?,?)",
                amount, date_.Date, date_.Date, remarks.Text, cus_name.Value, fund_name.Value, db_amount.Number > 0 ? -amount : amount, 1, curr.Value, curr.Value,
                remarks.Text, fund_name.Value, curr.Value, date_.Date, curr.Value, date_.Date, uid, uid, cid, cc_cus_id.Value });
        if (r > 0)
            ASPxWebControl.RedirectOnCallback("report_opening.aspx");
    }

    void open_delete()
    {
        fun f = define_db();
        if (f.check_lisence() == false)
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (pageDelete == false) { redirect_login(); return; }
        if (f.execute_params(new object[] { "delete from transactions where id=? and comp_id=? and bill_id=-1", int.Parse(tr_id.Text), int.Parse(comp_id) }) > 0)
            ASPxWebControl.RedirectOnCallback("report_opening.aspx");
    }
}
