/*
 * An overload of GenerateInvoice, chosen by its dictionary argument, that prints one branch's
 * inventory check. The view name is built from p_br_id and must equal p_table before anything is
 * read. The header names the branch, the date and the first and last stock count. The totals split
 * the difference values into surplus and shortage.
 */
using System.Collections.Generic;
using System.Data;

// The inventory check's print: the branch's check view (dic["p_table"], inv_check_v_<branch>) over the stock counts
// f_bill_no..t_bill_no as of p_date: counted, booked, the difference and its value at cost.
public partial class print_pdf
{
    public void GenerateInvoice(string br_id, string comp_id, string user_id, int type, Dictionary<string, string> dic)
    {
        int br = int.Parse(dic["p_br_id"]);
        // Any other p_table prints nothing.
        if (dic["p_table"] != "inv_check_v_" + br) return;
        DataTable lines = db.get_table(string.Format(@"select item_name, coalesce(unit_item,'') unit_item, round(inv_qty,3) inv_qty, round(br_qty,3) br_qty,
            round(diff_qty,3) diff_qty, round(item_cost,2) item_cost, round(diff_qty*item_cost,2) amount from inv_check_v_{0} where br_id=? order by item_name", br), br);
        if (lines == null) return;
        DataTable head = db.get_table(@"select (select name from branches where id=?), (select bill_no2::text from bills2 where id=?), (select bill_no2::text from bills2 where id=?)",
            br, int.Parse(dic["f_bill_no"]), int.Parse(dic["t_bill_no"]));
        var pairs = new List<string[]> { new[] { "الفرع", head.Rows[0][0].ToString() }, new[] { "التاريخ", dic["p_date"] },
            new[] { "من جرد رقم", head.Rows[0][1].ToString() }, new[] { "إلى جرد رقم", head.Rows[0][2].ToString() } };
        decimal plus = 0, minus = 0;
        // Positive amounts add to plus and negative ones to minus as absolute values: 40 and −15
        // give plus 40, minus 15, net 25.
        foreach (DataRow r in lines.Rows) { decimal a = (decimal)r["amount"]; if (a > 0) plus += a; else minus -= a; }
        write_pdf("مطابقة الجرد", comp_id, pairs, lines, new[] { "الصنف", "الوحدة", "المجرود", "الرصيد الدفتري", "الفرق", "التكلفة", "قيمة الفرق" },
            new List<string[]> { new[] { "قيمة الزيادة", money(plus) }, new[] { "قيمة العجز", money(minus) }, new[] { Resources.Resource.net, money(plus - minus) } });
    }
}
