using System.Collections.Generic;
using System.Data;

// The statement of an account (cost_centre false) or of a cost centre (true) over a period ("%" = no bound): its lines
// with the running balance per currency, and the debit, credit and balance of each currency.
public partial class print_pdf
{
    public void GenerateAccount(string id, string comp_id, string name, string f_date, string t_date, bool cost_centre)
    {
        DataTable lines = db.get_table(@"select to_char(date_,'yyyy-mm-dd'), org_p_id::text, org_remarks, other_account, curr_name, cr, db, bal
            from account_statement(?,?,?,?,?)", id, comp_id, f_date, t_date, cost_centre ? 1 : 0);
        var pairs = new List<string[]> { new[] { cost_centre ? "مركز التكلفة" : "الحساب", name } };
        if (f_date != "%" && f_date.Length > 0) pairs.Add(new[] { "من تاريخ", f_date });
        if (t_date != "%" && t_date.Length > 0) pairs.Add(new[] { "إلى تاريخ", t_date });
        var totals = new List<string[]>();
        DataTable sums = db.get_table(@"select curr_name, sum(cr), sum(db), (array_agg(bal order by date_ desc, _id desc))[1] from account_statement(?,?,?,?,?) group by curr_name order by 1",
            id, comp_id, f_date, t_date, cost_centre ? 1 : 0);
        foreach (DataRow r in sums.Rows)
        {
            totals.Add(new[] { "مدين " + r[0], money(r[1]) });
            totals.Add(new[] { "دائن " + r[0], money(r[2]) });
            totals.Add(new[] { "الرصيد " + r[0], money(r[3]) });
        }
        write_pdf(cost_centre ? "كشف مركز التكلفة" : "كشف حساب", comp_id, pairs, lines,
            new[] { "التاريخ", "رقم المستند", "البيان", "الحساب المقابل", "العملة", "مدين", "دائن", "الرصيد" }, totals);
    }
}
