using System;
using System.Data;
using System.Globalization;

namespace DB
{
    // Stock balances of the document editors and the inventory check's view and postings.
    public partial class fun
    {
        // The next bills.id, set by get_inv_check_cnt for the adjustment bill it precedes.
        public int bill_tr_id;

        // Makes inv_check_v_<br_id> over the stock counts f_bill_no..t_bill_no (bills2 ids) as of date; 0 when it failed.
        public int create_inv_check_view(string br_id, string f_bill_no, string t_bill_no, string date)
        {
            DateTime d;
            object day = DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? (object)d.ToString("yyyy-MM-dd") : DBNull.Value;
            DataTable dt = get_table("select create_inv_check_view(?,?,?,cast(? as date))", int.Parse(br_id), int.Parse(f_bill_no), int.Parse(t_bill_no), day);
            return dt == null || dt.Rows.Count == 0 ? 0 : Convert.ToInt32(dt.Rows[0][0]);
        }

        // How many items of the branch's check view have a difference matching cond (" <0 ", " >0 "); sets bill_tr_id.
        public int get_inv_check_cnt(string cond, string br_id)
        {
            DataTable dt = get_table(string.Format("select count(*), next_id('bills') from inv_check_v_{0} where round(diff_qty::numeric,7) {1} and br_id=?",
                int.Parse(br_id), cond), int.Parse(br_id));
            if (dt == null || dt.Rows.Count == 0) return 0;
            bill_tr_id = Convert.ToInt32(dt.Rows[0][1]);
            return Convert.ToInt32(dt.Rows[0][0]);
        }

        // The next document number (bill_no2) of a bill type in the branch's company.
        public int get_bill_tr_id(int tr_type, int x, string br_id)
        {
            DataTable dt = get_table("select coalesce(max(bill_no2),0)+1 from bills where tr_type=? and comp_id=(select comp_id from branches where id=?)", tr_type, int.Parse(br_id));
            return dt == null || dt.Rows.Count == 0 ? 1 : Convert.ToInt32(dt.Rows[0][0]);
        }
    }
}
