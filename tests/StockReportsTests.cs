using System.Net;
using System.Text.RegularExpressions;

// Stock balances, item movement, the other reports and their list, through the running site. The documents are rows written
// straight into bills / bill_transactions / transactions with the columns the editors' saves write (their saves stay behind
// the licence check).
public class StockReportsTests
{
    const string Balances = "ctl00$MainContent$items_balance_list1$", Details = "ctl00$MainContent$items_balance_details1$", Report = "report_other_template1$";

    static readonly Random random = new();

    static string Name(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    static async Task<Site> Open(string page)
    {
        var site = new Site();
        await site.SignIn();
        await site.Get(page);
        return site;
    }

    // An item and a customer of company 1, and (with lines) a bill: (item, qty, price) lines, price per base unit.
    static string Item(string name) => Site.Sql($"insert into items(name,comp_id,o_br_id,unit_id,item_type_id) values('{name}',1,0,0,0) returning id").Split('\n')[0];

    static string Customer(string name) => Site.Sql($"insert into customers(comp_id,name,acc_p_id) values(1,'{name}',121) returning id").Split('\n')[0];

    static string Bill(int tr_type, string date, string cus, int is_back, params (string item, decimal qty, decimal price, string e_date)[] lines)
    {
        string id = random.Next(130_000_000, 139_999_999).ToString();
        Site.Sql($"insert into bills(id,tr_type,date_,cus_id,bill_type,bill_no2,br_id,comp_id,curr_id,is_back,amount,r_user_id,user_id) values({id},{tr_type},'{date}',{cus},1,{id},0,1,0,{is_back},0,0,0)");
        foreach (var l in lines)
            Site.Sql($"insert into bill_transactions(bill_id,item_id,qty,u_val,cost_price,sls_u_price,unit_id,e_date) values({id},{l.item},{l.qty},1,{(tr_type == 2 ? l.price : 0)},{(tr_type == 2 ? 0 : l.price)},0,{(l.e_date == null ? "null" : "'" + l.e_date + "'")})");
        return id;
    }

    // Starts the background calculation and asks until it is done (again when a calculation started before the rows were
    // written ended first: then the expected text is not there yet).
    static async Task Calc(Site site, string panel, string expected)
    {
        for (int run = 0; run < 5; run++)
        {
            await site.PostBack(panel + "cpCalc", "start");
            for (int i = 0; i < 120 && site.Html.Contains("\"cpStatus\":\"running\""); i++)
            {
                await Task.Delay(250);
                await site.PostBack(panel + "cpCalc", "poll");
            }
            Assert.Contains("\"cpStatus\":\"done\"", site.Html);
            if (site.Html.Contains(expected)) return;
        }
        Assert.Contains(expected, site.Html);
    }

    // The cells of the grid row that shows text (cells as shown, each trimmed), and its visible index.
    static (string index, string[] cells) Row(string html, string text)
    {
        var m = Regex.Match(html, "<tr[^>]*data-vi=\"(\\d+)\"[^>]*>((?:(?!</tr>).)*" + Regex.Escape(text) + "(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
        Assert.True(m.Success, "no row with " + text);
        return (m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(c => WebUtility.HtmlDecode(c.Groups[1].Value).Trim()).ToArray());
    }

    static string Footer(string html) => WebUtility.HtmlDecode(Regex.Match(html, "<tr class=\"dxgvFooter\">(.*?)</tr>", RegexOptions.Singleline).Groups[1].Value);

    [Fact]
    public async Task Stock_balance_of_a_purchase_and_a_sale_leads_to_the_items_movement()
    {
        string a = Name("صنف"), cus = Customer(Name("عميل")), id = Item(a);
        string buy = Bill(2, "2026-01-05", cus, 0, (id, 10, 5, null));
        Bill(1, "2026-01-10", cus, 0, (id, 4, 8, null));
        var site = await Open("pages/report_items_balance.aspx");
        Assert.Contains("startCalc();", site.Html);
        await Calc(site, Balances, a);
        // opening 0, in 10, out 4, balance 6 at a cost of 5: value 30, cost of goods sold 20
        var row = Row(site.Html, a);
        Assert.Equal(new[] { a, "الفرع الرئيسي", "حبة", "0", "10", "4", "6", "5", "30", "20" }, row.cells);

        await site.PostBack(Balances + "ASPxGridView1", "toolbar|Edit", new() { [Balances + "ASPxGridView1"] = row.index });
        Assert.EndsWith("pages/report_items_details.aspx", site.Url);
        Assert.Contains("حركة الصنف :" + a, site.Html);
        Assert.Equal(new[] { "10", "50", "0", "0", "10", "5", "50" }, Row(site.Html, "مشتريات").cells[4..]);
        Assert.Equal(new[] { "0", "0", "4", "32", "6", "5", "30" }, Row(site.Html, "مبيعات").cells[4..]);

        // a row opens its document: the purchase
        string index = Row(site.Html, "مشتريات").index;
        try { await site.PostBack(Details + "ASPxGridView1", "custom|1", new() { [Details + "ASPxGridView1"] = index }); } catch (Xunit.Sdk.XunitException) { }
        Assert.Contains("pages/add_bill.aspx?t=2", site.Url);
    }
}
