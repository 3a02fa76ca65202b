using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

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
            thermal_remarks = get_thermal_remarks();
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

        // The footer of the thermal receipt as the JSON print reads it: read with the bill's totals (get_bill_info2).
        public string thermal_remarks;

        // The factor of an item's unit (by name); 1 for its base unit or a unit it does not have.
        public double get_item_u_val(string item_id, string unit_name, string comp_id)
        {
            return number(@"select coalesce((select u.u_val from unit_item u join units n on n.id=u.unit_id join items i on i.id=u.item_id
                where u.item_id=? and n.name=? and i.comp_id=?),1)", long.Parse(item_id), unit_name, int.Parse(comp_id));
        }

        // The average cost of an item's base unit on a date: its opening stock and the purchases up to then.
        public double get_item_cost(string item_id, string date, string comp_id)
        {
            return number(@"select coalesce(sum(q*p)/nullif(sum(q),0),0) from (
                select o_qty q, coalesce(o_cost,0) p from items where id=? and coalesce(o_qty,0)>0
                union all
                select l.qty*coalesce(l.u_val,1), l.cost_price from bills b join bill_transactions l on l.bill_id=b.id
                where l.item_id=? and b.tr_type=2 and coalesce(b.is_back,0)=0 and b.comp_id=? and b.date_<=cast(? as date)) s",
                long.Parse(item_id), long.Parse(item_id), int.Parse(comp_id), date);
        }

        // The rate of a currency on a date (1 for the local one).
        public double get_currency_price(string curr_id, string date)
        {
            return number("select get_curr_price(?, cast(? as date))", int.Parse(curr_id), date);
        }

        // Entries already posted under this document number and type for another document.
        public int get_doc_tr_id_check2(string doc_ref_no, int tr_type, string tr_id, string comp_id)
        {
            return (int)number("select count(*) from transactions where p_ref_no::text=? and tr_type=? and p_id::text<>? and comp_id=?",
                doc_ref_no, tr_type, tr_id, int.Parse(comp_id));
        }

        // Bills of this type already under this number.
        public int get_bill_tr_id_check2(string doc_ref_no, int tr_type, string comp_id)
        {
            return (int)number("select count(*) from bills where bill_no2::text=? and tr_type=? and comp_id=?", doc_ref_no, tr_type, int.Parse(comp_id));
        }

        // One row for the e-invoice and its QR code: the company, the bill's time, discount, tax, tax rate and amount due.
        public DataTable get_bill_info_qr(string comp_id, string tr_id, string tr_type)
        {
            return get_table(@"select b.id, c.name comp_name, coalesce(c.tax_no,'') tax_no, to_char(b.date_,'yyyy-mm-dd') date_, coalesce(b.time_,'00:00:00') time_,
                round(coalesce(b.d_amount,0),2) d_amount, round(coalesce(b.tax_amount,0),2) tax_amount,
                coalesce((select max(t.value_) from bill_transactions l join tax t on t.id=l.tax_id where l.bill_id=b.id),0) tax_per,
                round(x.total-coalesce(b.d_amount,0)+coalesce(b.tax_amount,0),2) tot_amount
                from bills b join companies c on c.id=b.comp_id,
                lateral (select coalesce(sum(l.qty*(l.cost_price+l.sls_u_price)*coalesce(l.u_val,1)),0) total from bill_transactions l where l.bill_id=b.id) x
                where b.id=? and b.comp_id=? and b.tr_type=?", int.Parse(tr_id), int.Parse(comp_id), int.Parse(tr_type));
        }

        // The bill's lines: item, quantity, unit price, tax rate, discount and tax.
        public invoice_item[] get_bill_info_items(string comp_id, string tr_id, string tr_type)
        {
            DataTable dt = get_table(@"select i.name, l.qty, (l.cost_price+l.sls_u_price)*coalesce(l.u_val,1) price, coalesce(t.value_,0) tax_per,
                coalesce(l.d_val,0) d_val, coalesce(l.t_val,0) t_val
                from bills b join bill_transactions l on l.bill_id=b.id join items i on i.id=l.item_id left join tax t on t.id=l.tax_id
                where b.id=? and b.comp_id=? and b.tr_type=? order by i.name", int.Parse(tr_id), int.Parse(comp_id), int.Parse(tr_type));
            var items = new List<invoice_item>();
            foreach (DataRow r in dt.Rows)
                items.Add(new invoice_item("", r["name"].ToString(), "", (decimal)r["qty"], Math.Round((decimal)r["price"], 2), (decimal)r["tax_per"],
                    (decimal)r["d_val"], (decimal)r["t_val"]));
            return items.ToArray();
        }

        // The simplified tax invoice's QR payload: TLV of seller name (1), VAT number (2), time stamp (3), total with VAT (4), VAT (5).
        public byte[] generate_qr(string comp_id, string tr_id, string tr_type)
        {
            DataTable dt = get_bill_info_qr(comp_id, tr_id, tr_type);
            DataRow r = dt.Rows[0];
            var tlv = new List<byte>();
            string[] values = { r["comp_name"].ToString(), r["tax_no"].ToString(), r["date_"] + "T" + r["time_"] + "Z",
                ((decimal)r["tot_amount"]).ToString("0.00", CultureInfo.InvariantCulture), ((decimal)r["tax_amount"]).ToString("0.00", CultureInfo.InvariantCulture) };
            for (int i = 0; i < values.Length; i++)
            {
                byte[] v = Encoding.UTF8.GetBytes(values[i]);
                tlv.Add((byte)(i + 1));
                tlv.Add((byte)v.Length);
                tlv.AddRange(v);
            }
            return tlv.ToArray();
        }

        private double number(string sql, params object[] values)
        {
            DataTable dt = get_table(sql, values);
            return dt == null || dt.Rows.Count == 0 || dt.Rows[0][0] is DBNull ? 0 : Convert.ToDouble(dt.Rows[0][0], CultureInfo.InvariantCulture);
        }
    }
}
