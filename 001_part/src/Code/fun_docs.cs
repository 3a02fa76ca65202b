using System;
using System.Data;
using System.Globalization;

namespace DB
{
    // Vouchers (bill_id -3), journal entries (-2) and opening balances (-1): numbers, balances and the lines being written.
    public partial class fun
    {
        // The next document number (p_id): one sequence over all posted lines, so a p_id names one document.
        public string doc_tr_id2
        {
            get { return docs_scalar("select coalesce(max(p_id),0)+1 from transactions"); }
        }

        // Another posted voucher of this type and fund already has this reference number.
        public int get_doc_tr_id_check3(string doc_ref_no, int tr_type, string tr_id, string fund_name, string comp_id)
        {
            return (int)number(@"select count(*) from transactions where bill_id=-3 and comp_id=? and tr_type=? and p_ref_no::text=?
                and p_id::text<>? and cash_id=(select id from customers where name=? and comp_id=?)",
                int.Parse(comp_id), tr_type, doc_ref_no, tr_id, fund_name, int.Parse(comp_id));
        }

        // The account's balance in that currency: its lines' amounts signed by "in".
        public double get_account_bal(string name, string comp_id, string curr_id)
        {
            return number(@"select coalesce(sum(""in""*out),0) from transactions where comp_id=? and curr_id=?
                and cus_id=(select id from customers where name=? and comp_id=?)", int.Parse(comp_id), int.Parse(curr_id), name, int.Parse(comp_id));
        }

        // The total of the lines being written for this document in this session.
        public double get_doc_account_pending(string session_id, string user_id, string tr_id, string comp_id)
        {
            return number("select coalesce(sum(out),0) from tr_p_temps where session_id=? and user_id=? and p_id::text=?",
                session_id, int.Parse(user_id), tr_id);
        }

        // The foreign currencies the lines being written use (bill_id -3 vouchers, -2 journal entries).
        public DataTable get_tr_currency_list(string bill_id, string user_id, string session_id)
        {
            return get_table(@"select distinct c.id, c.name from tr_p_temps a join currency c on c.id in (a.curr_id, a.p_curr_id)
                where a.bill_id=? and a.user_id=? and a.session_id=? and c.id<>0", int.Parse(bill_id), int.Parse(user_id), session_id);
        }

        // Statements with ? parameters ({ sql, values... } each) in one transaction; rows affected, or -1 when it was rolled back.
        public int execute_params(params object[][] statements)
        {
            try
            {
                using (var conn = open())
                {
                    var tr = conn.BeginTransaction();
                    int n = 0;
                    try
                    {
                        foreach (object[] st in statements)
                            using (var cmd = new System.Data.Odbc.OdbcCommand((string)st[0], conn, tr))
                            {
                                for (int i = 1; i < st.Length; i++) cmd.Parameters.AddWithValue("p" + i, st[i] ?? DBNull.Value);
                                n += cmd.ExecuteNonQuery();
                            }
                        tr.Commit();
                        return n;
                    }
                    catch { tr.Rollback(); throw; }
                }
            }
            catch (Exception ex)
            {
                insert_log(ex.Message + " : " + (string)statements[0][0]);
                return -1;
            }
        }

        string docs_scalar(string sql, params object[] values)
        {
            DataTable dt = get_table(sql, values);
            return dt == null || dt.Rows.Count == 0 ? null : Convert.ToString(dt.Rows[0][0], CultureInfo.InvariantCulture);
        }
    }
}
