using System;
using System.Data;
using System.Globalization;

namespace DB
{
    // Item prices.
    public partial class fun
    {
        // Price of one unit (by name) of an item in a currency (id or name): the latest price stored for that unit, else for any
        // unit of the item, is per base unit (item_price.ascx divides by the factor), so it is multiplied by the unit's factor.
        // 0 when the item has no price in that currency. A purchase (tr_type 2) takes the cost of its last purchase line, else
        // its opening cost, per base unit too.
        public double get_item_price(string item_id, string curr, int tr_type, bool is_back, string r_tr_id, int tr_type2, string unit_name)
        {
            DataTable dt = get_table(@"select coalesce(case when ?=2 then coalesce((select l.cost_price from bill_transactions l join bills b on b.id=l.bill_id
                  where b.tr_type=2 and l.item_id=? order by b.date_ desc, b.id desc limit 1), (select o_cost from items where id=?))
                  else (select p.sls_u_price from item_price p where p.item_id=?
                  and coalesce(p.curr_id,0)=(select id from currency where id::text=? or name=? order by id limit 1)
                  order by (p.unit_id=(select id from units where name=?)) desc nulls last, p.date_ desc nulls last limit 1) end,0)
                * coalesce((select u.u_val from unit_item u join units n on n.id=u.unit_id where u.item_id=? and n.name=?),1)",
                tr_type, long.Parse(item_id), long.Parse(item_id), long.Parse(item_id), curr, curr, unit_name ?? "", long.Parse(item_id), unit_name ?? "");
            if (dt == null || dt.Rows.Count == 0) return 0;
            return Math.Round(Convert.ToDouble(dt.Rows[0][0], CultureInfo.InvariantCulture), 4);
        }
    }
}
