using System;
using System.Data;
using System.Globalization;

namespace DB
{
    public partial class fun
    {
        // The bill_id of the ledger lines that no bill wrote: vouchers, journal entries, opening balances.
        public const int doc = -3;
        public const int daily = -2;
        public const int opening = -1;

        // An opening-balance line of an account statement (p_id = the line's id): the row the opening-entry screen takes.
        public DataTable get_open_tr(string p_id, string comp_id)
        {
            return get_table(@"select a.id _id, a.cus_id b_id, coalesce(o.name,'') other_account, a.date_,
  greatest(a.out,0) cr, greatest(-a.out,0) db, coalesce(a.remarks,'') org_remarks,
  coalesce(c.name,'') curr_name, coalesce(f.name,'') fund_name
  from transactions a left join customers o on o.id=a.t_cus_id and o.comp_id=a.comp_id left join currency c on c.id=a.curr_id
  left join customers f on f.id=a.cash_id and f.comp_id=a.comp_id where a.id=?::int and a.comp_id=?::int and a.bill_id=-1", p_id, comp_id);
        }

        // The same for a cost-centre statement's line.
        public DataTable get_cc_open_tr(string p_id, string comp_id)
        {
            return get_open_tr(p_id, comp_id);
        }

        // The day that many days from a yyyy-MM-dd date, as yyyy-MM-dd.
        public static string get_prev_day(string date, int days)
        {
            return DateTime.Parse(date, CultureInfo.InvariantCulture).AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
