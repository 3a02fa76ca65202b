using System;
using System.Data;
using System.Globalization;

namespace DB
{
    // Stock of the document editors and the item lookup of their lines.
    public partial class fun
    {
        // Stock per item (column item_name: the item id) and branch in base units, from items_moves_v without the document
        // being edited (tr_id); per expiry date (item_date "yyyy-MM-dd", else "") when by_date.
        public DataTable update_item_qty_balance(int tr_id, int p_id, int br_id, int tr_type, bool is_back, bool flag, string user_id, string session_id, bool by_date)
        {
            DataTable dt = get_table(@"select item_id, br_id, case when ?=1 then coalesce(to_char(e_date,'yyyy-mm-dd'),'') else '' end item_date,
                sum(qty) item_qty from items_moves_v where br_id=? and bill_id is distinct from ? group by 1, 2, 3 order by 1, 3", by_date ? 1 : 0, br_id, tr_id);
            DataTable t = new DataTable();
            t.Columns.Add("item_name", typeof(long));
            t.Columns.Add("br_id", typeof(int));
            t.Columns.Add("item_date", typeof(string));
            t.Columns.Add("item_qty", typeof(double));
            if (dt != null)
                foreach (DataRow r in dt.Rows)
                    t.Rows.Add(Convert.ToInt64(r["item_id"]), Convert.ToInt32(r["br_id"]), r["item_date"].ToString(), Convert.ToDouble(r["item_qty"], CultureInfo.InvariantCulture));
            return t;
        }

        // The company's item with that name, barcode (its own or a unit's) or id: {id, name, base unit name}; null when none.
        public string[] get_item_id(string item_name, string comp_id)
        {
            DataTable dt = get_table(@"select i.id, i.name, coalesce(n.name,'') from items i left join units n on n.id=i.unit_id
                where i.comp_id=? and (i.name=? or i.barcode=? or i.id::text=? or exists (select 1 from unit_item u where u.item_id=i.id and u.barcode=?))
                order by (i.name=?) desc, i.id limit 1", int.Parse(comp_id), item_name, item_name, item_name, item_name, item_name);
            if (dt == null || dt.Rows.Count == 0) return null;
            return new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString(), dt.Rows[0][2].ToString() };
        }
    }
}
