/*
 * Prints one voucher or journal entry from transactions, whose lines share p_id and bill_id. kind
 * is parsed to that bill_id, and the header comes from the entry's first line, only when
 * check_user accepts the user. The lines are split into debit and credit by the sign of "in". For
 * a voucher they are merged into one amount column. They are then passed with their totals to
 * write_pdf.
 */
using System;
using System.Collections.Generic;
using System.Data;

// Vouchers ("-3") and journal entries ("-2"): the document's header, its lines (account, debit or amount, credit, currency,
// remarks) and the total.
public partial class print_pdf
{
    public void GenerateDoc(string p_id, string comp_id, string user_id, string kind)
    {
        // A kind that is not a whole number throws FormatException here.
        int bill_id = int.Parse(kind);
        // A voucher's type name comes from its line's tr_type, while a journal entry looks up its
        // own bill_id in tran_type. p_id is parsed as decimal to match a numeric key.
        DataTable head = db.get_table(@"select coalesce(a.p_ref_no::text,''), to_char(a.date_,'yyyy-mm-dd'), coalesce(tt.name,''), coalesce(a.p_remarks,''),
            coalesce(f.name,''), coalesce(cu.name,'')
            from transactions a left join tran_type tt on tt.id=(case when a.bill_id=-3 then a.tr_type else a.bill_id end)
            left join customers f on f.id=a.cash_id and f.comp_id=a.comp_id left join currency cu on cu.id=a.p_curr_id
            where a.p_id=? and a.comp_id=? and a.bill_id=? and check_user(a.r_user_id,?) order by a.id limit 1",
            decimal.Parse(p_id), int.Parse(comp_id), bill_id, int.Parse(user_id));
        // With no line, or a user that check_user rejects, nothing is printed.
        if (head == null || head.Rows.Count == 0) return;
        DataRow h = head.Rows[0];
        var pairs = new List<string[]> { new[] { "رقم المستند", h[0].ToString() }, new[] { "التاريخ", h[1].ToString() } };
        if (bill_id == -3) pairs.Add(new[] { "ح/ الصندوق / البنك", h[4].ToString() });
        pairs.Add(new[] { "العملة", h[5].ToString() });
        if (h[3].ToString().Length > 0) pairs.Add(new[] { "البيان", h[3].ToString() });

        // a voucher lists its accounts without the fund's counter line; a journal entry lists debit ("in" 1) and credit ("in" -1)
        DataTable lines = db.get_table(@"select c.name, case when a.""in"">0 then a.out else 0 end, case when a.""in""<0 then a.out else 0 end,
            coalesce(cu.name,''), coalesce(a.remarks,'')
            from transactions a join customers c on c.id=a.cus_id and c.comp_id=a.comp_id left join currency cu on cu.id=a.curr_id
            where a.p_id=? and a.comp_id=? and a.bill_id=? and (a.bill_id<>-3 or a.cus_id<>a.cash_id) order by a.id",
            decimal.Parse(p_id), int.Parse(comp_id), bill_id);
        decimal debit = 0, credit = 0;
        // A positive "in" counts out as debit and a negative one as credit; a zero "in" counts on
        // neither side.
        foreach (DataRow r in lines.Rows) { debit += Convert.ToDecimal(r[1]); credit += Convert.ToDecimal(r[2]); }
        if (bill_id == -3)
        {
            // A voucher line has an amount on one side only, so debit + credit is its amount.
            // Removing column 2 leaves four columns, lined up with the four captions that
            // write_pdf reads by position.
            foreach (DataRow r in lines.Rows) r[1] = Convert.ToDecimal(r[1]) + Convert.ToDecimal(r[2]);
            lines.Columns.RemoveAt(2);
            write_pdf(h[2].ToString(), comp_id, pairs, lines, new[] { "الحساب", "المبلغ", "العملة", "البيان" },
                new List<string[]> { new[] { Resources.Resource.total, money(debit + credit) } });
            return;
        }
        // A journal entry shows its debit and credit totals apart, such as 500.00 and 500.00 for a
        // balanced entry.
        write_pdf(h[2].ToString(), comp_id, pairs, lines, new[] { "الحساب", "مدين", "دائن", "العملة", "البيان" },
            new List<string[]> { new[] { "مدين", money(debit) }, new[] { "دائن", money(credit) } });
    }
}
