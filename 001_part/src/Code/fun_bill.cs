using System;
using System.Data;

namespace DB
{
    // What the thermal receipt (Printer.ReceiptPrint) reads of a company and a bill.
    public partial class fun
    {
        // One row: logo, name, address, gsm, tax_no of the company.
        public DataTable header_info(string comp_id)
        {
            return get_table("select logo,name,address,gsm,tax_no from companies where id=?", int.Parse(comp_id));
        }

        // One row of the bill: time_, f5 ("1" for a return), f7 (its kind), total (of the lines), d_amount, tax_amount, amount (net).
        public DataTable get_bill_info2(string tr_id)
        {
            return get_table(@"select b.time_, coalesce(b.is_back,0)::text f5, t.name f7, round(x.total,2) total, round(coalesce(b.d_amount,0),2) d_amount,
                round(coalesce(b.tax_amount,0),2) tax_amount, round(x.total-coalesce(b.d_amount,0)+coalesce(b.tax_amount,0),2) amount
                from bills b left join tran_type t on t.id=b.tr_type,
                lateral (select coalesce(sum(l.qty*(l.cost_price+l.sls_u_price)*coalesce(l.u_val,1)),0) total from bill_transactions l where l.bill_id=b.id) x
                where b.id=?", int.Parse(tr_id));
        }

        // One row a bill line: f2 bill no, f3 date, f4 customer, f5 item, f6 qty, f7 line total, f11 bill id, f13 prefix ("." none),
        // f14 unit price, f15 suffix (the unit when it is not the item's base unit).
        public DataTable get_bill_info(string tr_id)
        {
            return get_table(@"select b.bill_no2::text f2, to_char(b.date_,'yyyy-mm-dd') f3, coalesce(c.name,b.param2,'') f4, i.name f5,
                round(l.qty,3) f6, round(l.qty*(l.cost_price+l.sls_u_price)*coalesce(l.u_val,1),2) f7, b.id::text f11, '.' f13,
                round((l.cost_price+l.sls_u_price)*coalesce(l.u_val,1),2) f14,
                case when l.unit_id is distinct from i.unit_id then coalesce(' ('||u.name||')','') else '' end f15
                from bills b join bill_transactions l on l.bill_id=b.id join items i on i.id=l.item_id left join units u on u.id=l.unit_id
                left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id where b.id=? order by l.item_id", int.Parse(tr_id));
        }

        // The footer of the thermal receipt (sys_conf 8).
        public string get_thermal_remarks()
        {
            DataTable dt = get_table("select value_ from sys_conf where id=8");
            return dt == null || dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();
        }
    }
}
