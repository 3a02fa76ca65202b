using System.Collections;
using System.Collections.Generic;
using System.Data;

// The lists the editors' page methods return: an item's units and the expiry dates of its stock in a branch.
public static class DataProvider
{
    // The names of the item's units, smallest first.
    public static IEnumerable GetCities(int item_id)
    {
        var list = new List<string>();
        foreach (DataRow r in mohaseb.ControlBase.define_db2().get_table(@"select n.name from unit_item u join units n on n.id=u.unit_id
            where u.item_id=? order by u.u_val, n.id", item_id).Rows)
            list.Add(r[0].ToString());
        return list;
    }

    // The expiry dates ("yyyy-MM-dd") of the item's stock still held in the branch, earliest first.
    public static IEnumerable GetEnd_date(int br_id, int item_id)
    {
        var list = new List<string>();
        foreach (DataRow r in mohaseb.ControlBase.define_db2().get_table(@"select to_char(e_date,'yyyy-mm-dd') from items_moves_v
            where item_id=? and br_id=? and e_date is not null group by e_date having sum(qty)>0 order by e_date", item_id, br_id).Rows)
            list.Add(r[0].ToString());
        return list;
    }
}
