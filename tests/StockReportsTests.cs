using System.Net;
using System.Text.RegularExpressions;

// Stock balances, item movement, the other reports and their list, through the running site. The documents are rows written
// straight into bills / bill_transactions / transactions with the columns the editors' saves write (their saves stay behind
// the licence check).
public class StockReportsTests
{
    const string Balances = "ctl00$MainContent$items_balance_list1$", Details = "ctl00$MainContent$items_balance_details1$", Report = "report_other_template1$";
    const string B = Balances + "ASPxGridView1", D = Details + "ASPxGridView1", Grid = Report + "ASPxGridView1";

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

    // Starts the background calculation and asks until it is done; again when the grid has no row with text (a calculation
    // started before the rows were written ended first).
    static async Task Calc(Site site, string panel, string grid, string text)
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
            if (await Find(site, grid, text) != null) return;
        }
        Assert.Fail("no row with " + text);
    }

    // The visible index and the cells (as shown, trimmed) of the grid row showing text, turning the grid's pages; null if none.
    static async Task<(string index, string[] cells)?> Find(Site site, string grid, string text)
    {
        for (int page = 0; page < 50; page++)
        {
            var m = Regex.Match(site.Html, "<tr[^>]*data-vi=\"(\\d+)\"[^>]*>((?:(?!</tr>).)*" + Regex.Escape(text) + "(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
            if (m.Success)
                return (m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(c => WebUtility.HtmlDecode(c.Groups[1].Value).Trim()).ToArray());
            if (!site.Html.Contains("dxgvPager_next") && page > 0) return null;
            await site.PostBack(grid, "page|" + page);
        }
        return null;
    }

    static async Task<(string index, string[] cells)> Row(Site site, string grid, string text) =>
        await Find(site, grid, text) ?? throw new Xunit.Sdk.XunitException("no row with " + text);

    // The grid's footer (its totals) as text.
    static string Footer(string html) => WebUtility.HtmlDecode(Regex.Replace(Regex.Match(html, "<tr class=\"dxgvFooter\">(.*?)</tr>", RegexOptions.Singleline).Groups[1].Value, "<[^>]*>", "")).Trim();

    [Fact]
    public async Task Stock_balance_of_a_purchase_and_a_sale_leads_to_the_items_movement()
    {
        string a = Name("صنف"), cus = Customer(Name("عميل")), id = Item(a);
        string buy = Bill(2, "2026-01-05", cus, 0, (id, 10, 5, null));
        Bill(1, "2026-01-10", cus, 0, (id, 4, 8, null));
        var site = await Open("pages/report_items_balance.aspx");
        Assert.Contains("startCalc();", site.Html);
        await Calc(site, Balances, B, a);
        // opening 0, in 10, out 4, balance 6 at a cost of 5: value 30, cost of goods sold 20
        Assert.Equal(new[] { a, "الفرع الرئيسي", "حبة", "0", "10", "4", "6", "5", "30", "20" }, (await Row(site, B, a)).cells);

        // from a date after both documents: all of it is the opening balance; the band's caption says the bounds
        await site.PostBack(B, "toolbar|Refresh", new() { [Balances + "f_date_"] = "2026-03-01" });
        Assert.Equal(new[] { "6", "0", "0", "6" }, (await Row(site, B, a)).cells[3..7]);
        Assert.Contains("تقرير حركة الأصناف  :  من تاريخ 2026-03-01", WebUtility.HtmlDecode(site.Html));
        await site.PostBack(B, "toolbar|ExportToPDF");
        Assert.StartsWith("%PDF", site.Html);

        // a row leads to the item's movement in its branch, with the running balance
        await site.Get("pages/report_items_balance.aspx");
        await Calc(site, Balances, B, a);
        await site.PostBack(B, "toolbar|Edit", new() { [B] = (await Row(site, B, a)).index });
        Assert.EndsWith("pages/report_items_details.aspx", site.Url);
        Assert.Contains("حركة الصنف :" + a, site.Html);
        var bought = await Row(site, D, "مشتريات");
        Assert.Equal(new[] { "10", "50", "0", "0", "10", "5", "50" }, bought.cells[4..]);
        Assert.Equal(new[] { "0", "0", "4", "32", "6", "5", "30" }, (await Row(site, D, "مبيعات")).cells[4..]);

        await site.PostBack(D, "toolbar|ExportToPDF");
        Assert.StartsWith("%PDF", site.Html);
        await site.Get("pages/report_items_details.aspx");

        // a row opens its document: the purchase
        try { await site.PostBack(D, "custom|1", new() { [D] = bought.index }); } catch (Xunit.Sdk.XunitException) { }
        Assert.Contains("pages/add_bill.aspx?t=2", site.Url);
    }

    [Fact]
    public async Task The_items_movement_button_with_no_row_stays_on_the_balances()
    {
        var site = await Open("pages/report_items_balance.aspx");
        await site.PostBack(B, "toolbar|Edit");
        Assert.DoesNotContain("\"callbackError\":", site.Html);
        Assert.EndsWith("pages/report_items_balance.aspx", site.Url);
    }

    // A report of report_other_template.aspx, with the ledger rebuilt, showing text.
    static async Task<Site> OpenReport(string query, string text)
    {
        var site = await Open(query.StartsWith("report_") ? "pages/" + query : "pages/report_other_template.aspx?" + query);
        await Calc(site, Report, Grid, text);
        return site;
    }

    // Opens the row showing text (the grid's callback "1" on the focused row); a document's editor may be another issue's page.
    static async Task Open(Site site, string text)
    {
        try { await site.PostBack(Grid, "custom|1", new() { [Grid] = (await Row(site, Grid, text)).index }); } catch (Xunit.Sdk.XunitException) { }
    }

    [Fact]
    public async Task The_reports_list_opens_the_sales_profit_which_leads_to_the_items_sales_and_its_bill()
    {
        string a = Name("صنف"), cus = Customer(Name("عميل")), id = Item(a);
        Bill(2, "2026-01-05", cus, 0, (id, 10, 5, null));
        string sale = Bill(1, "2026-01-10", cus, 0, (id, 4, 8, null));
        var site = await Open("pages/reports_others.aspx");
        Assert.Matches("<iframe src=\"report_other_template.aspx\\?id=1&amp;name=[^\"]+\"", site.Html);
        string src = WebUtility.HtmlDecode(Regex.Match(site.Html, "<iframe src=\"([^\"]+)\"").Groups[1].Value);

        site = await OpenReport(src, a);
        // sold 4 at 8 (32) at a cost of 5 (20): profit 12, and 6 left
        Assert.Equal(new[] { "الفرع الرئيسي", a, "4", "32", "20", "12", "6" }, (await Row(site, Grid, a)).cells);
        await Open(site, a);
        Assert.Contains("report_other_template.aspx?id=2", site.Url);
        Assert.Equal(new[] { sale, "10/01/2026", "4", "8", "5", "12" }, (await Row(site, Grid, sale)).cells);
        Assert.Contains("12", Footer(site.Html));
        await Open(site, sale);
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=1\"", site.Html);
    }

    [Fact]
    public async Task The_list_selects_another_report_and_a_date_range_bounds_a_report()
    {
        var site = await Open("pages/reports_others.aspx");
        string navbar = "ctl00$MainContent$reports_others1$ASPxNavBar3";
        string index = Regex.Match(site.Html, "data-index=\"(\\d+)\"[^>]*>فواتير المشتريات<").Groups[1].Value;
        await site.PostBack(navbar, "select", new() { [navbar] = index });
        Assert.Matches("<iframe src=\"report_other_template.aspx\\?id=9&amp;t=2&amp;name=", site.Html);

        string a = Name("صنف"), cus = Customer(Name("عميل")), id = Item(a);
        Bill(2, "2026-01-05", cus, 0, (id, 10, 5, null));
        Bill(1, "2026-01-10", cus, 0, (id, 4, 8, null));
        site = await OpenReport("id=1&name=" + Uri.EscapeDataString("الأرباح"), a);
        // a range with nothing of the item in it: no row of it, and a total of the others only
        await site.PostBack(Grid, "toolbar|Refresh", new() { [Report + "f_date_"] = "2026-01-11", [Report + "t_date"] = "2026-01-31" });
        Assert.DoesNotContain(a, site.Html);
        Assert.Contains("الأرباح من تاريخ 2026-01-11 إلى تاريخ 2026-01-31", WebUtility.HtmlDecode(site.Html));
        await site.PostBack(Grid, "toolbar|Refresh", new() { [Report + "f_date_"] = "2026-01-10", [Report + "t_date"] = "2026-01-10" });
        Assert.Equal(new[] { "4", "32", "20", "12", "-4" }, (await Row(site, Grid, a)).cells[2..]);
    }

    // A range holding items A and B only (a year of its own): sorting keeps it, and the drill-down opens the row chosen in it.
    [Fact]
    public async Task A_date_range_stays_through_sorting_and_the_drill_down()
    {
        int y = random.Next(2100, 3000);
        string a = Name("صنف"), b = Name("صنف"), cus = Customer(Name("عميل")), ida = Item(a), idb = Item(b), e = $"{y + 1}-01-01";
        Bill(2, $"{y}-01-05", cus, 0, (ida, 7, 5, e), (idb, 9, 5, e));
        string sale = Bill(1, $"{y}-01-10", cus, 0, (ida, 4, 8, e));
        Bill(1, $"{y}-01-11", cus, 0, (idb, 2, 8, e));
        var range = new Dictionary<string, string> { [Report + "f_date_"] = $"{y}-01-01", [Report + "t_date"] = $"{y}-01-31" };

        var site = await OpenReport("id=1&name=r", a);
        await site.PostBack(Grid, "toolbar|Refresh", range);
        await site.PostBack(Grid, "sort|f3");
        Assert.Equal(2, Regex.Matches(site.Html, "<tr[^>]*data-vi=").Count);
        Assert.Contains($"r من تاريخ {y}-01-01 إلى تاريخ {y}-01-31", WebUtility.HtmlDecode(site.Html));
        await Open(site, a);
        Assert.Contains("report_other_template.aspx?id=2", site.Url);
        Assert.Equal(new[] { sale, $"10/01/{y}", "4", "8", "5", "12" }, (await Row(site, Grid, sale)).cells);

        site = await OpenReport("id=12&name=r", a);
        await site.PostBack(Grid, "toolbar|Refresh", range);
        await site.PostBack(Grid, "sort|f3");
        await Open(site, a);
        Assert.Contains("report_other_template.aspx?id=13", site.Url);
        Assert.Equal(new[] { "7", "0", "7" }, (await Row(site, Grid, "مشتريات")).cells[4..]);
    }

    [Fact]
    public async Task Customer_item_and_expiry_reports_drill_down_to_the_lines_and_open_their_documents()
    {
        string a = Name("صنف"), cusName = Name("عميل"), cus = Customer(cusName), id = Item(a), e = "2027-05-01";
        string br = Site.Sql($"insert into branches(id,comp_id,name) values({random.Next(13_000, 13_999_999)},1,'{Name("فرع")}') returning id").Split('\n')[0];
        Bill(2, "2026-01-05", cus, 0, (id, 10, 5, e));
        string sale = Bill(1, "2026-01-10", cus, 0, (id, 4, 8, e));
        // (a transfer's and an adjustment's editors write no cus_id; 0 here, since account_list's delete asks "not in (select cus_id from bills)")
        string move = Bill(3, "2026-01-11", "0", 0, (id, 3, 0, e)), adj = Bill(4, "2026-01-12", "0", 0, (id, 1, 0, e));
        Site.Sql($"update bills set to_br_id={br} where id={move}; update bills set adj_id=1 where id={adj}");

        // 3 (customer and item) -> 8 (its sales lines) -> the bill
        var site = await OpenReport("id=3&name=" + Uri.EscapeDataString("أرباح العملاء"), a);
        Assert.Equal(new[] { "الفرع الرئيسي", cusName, a, "4", "32", "20", "12" }, (await Row(site, Grid, a)).cells);
        await Open(site, a);
        Assert.Contains("id=8&cus=", site.Url);
        Assert.Equal(new[] { sale, "2026-01-10", "4", "8", "5", "12" }, (await Row(site, Grid, sale)).cells);
        await Open(site, sale);
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=1\"", site.Html);

        // 6 (sales by customer and item) -> 7 (its bills) -> the bill
        site = await OpenReport("id=6&t=1&name=" + Uri.EscapeDataString("مبيعات"), a);
        Assert.Equal(new[] { "الفرع الرئيسي", cusName, cusName, a, "نقدي", "4", "32" }, (await Row(site, Grid, a)).cells);
        await Open(site, a);
        Assert.Contains("report_other_template.aspx?id=7", site.Url);
        Assert.Equal(new[] { sale, "2026-01-10", "نقدي", a, "4", "32" }, (await Row(site, Grid, sale)).cells);
        await Open(site, sale);
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=1\"", site.Html);

        // 12 (by expiry date) -> 13 (the lines of that date in that branch) -> the transfer and the adjustment
        site = await OpenReport("id=12&name=" + Uri.EscapeDataString("الصلاحية"), a);
        Assert.Equal(new[] { "الفرع الرئيسي", a, "حبة", e, "10", "8", "2" }, (await Row(site, Grid, a)).cells);
        await Open(site, a);
        Assert.Contains("report_other_template.aspx?id=13", site.Url);
        Assert.Equal(new[] { "10", "0", "10" }, (await Row(site, Grid, "مشتريات")).cells[4..]);
        Assert.Equal(new[] { "0", "3", "-3" }, (await Row(site, Grid, "تحويل مخزني")).cells[4..]);
        await Open(site, "تحويل مخزني");
        Assert.Contains("\"cp_redirect_url\":\"add_move.aspx?t=3\"", site.Html);
        await Open(site, "تسوية مخزنية");
        Assert.Contains("\"cp_redirect_url\":\"add_adj.aspx?t=4\"", site.Html);
        Assert.Contains("2", Footer(site.Html));
    }

    // A posted line (bill_id: >0 a bill, -1 opening, -2 journal entry, -3 voucher), as the documents' saves write it, its rate
    // set by hand (curr_mod 1), so a rate changed meanwhile by another test's currency screen leaves it.
    static void Line(string p_id, string date, string cus, decimal out_, int in_, int bill_id, int tr_type, string remarks, int curr = 0, decimal rate = 1) =>
        Site.Sql($"insert into transactions(p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,tr_type,curr_price,p_curr_price,comp_id,r_user_id,user_id,cash_id,curr_mod) " +
            $"values({p_id},{out_},'{date}','{date}','{remarks}',{p_id},{cus},{out_},{in_},{curr},{curr},{bill_id},'{remarks}',{tr_type},{rate},{rate},1,0,0,-3,1)");

    [Fact]
    public async Task Bills_entries_and_vouchers_are_listed_and_open_their_editors()
    {
        string cusName = Name("مورد"), cus = Customer(cusName), a = Item(Name("صنف"));
        string buy = Bill(2, "2026-03-05", cus, 0, (a, 10, 5, null));
        Site.Sql($"update bills set amount=50, bill_type=2 where id={buy}");
        string p = random.Next(130_000_000, 139_999_999).ToString(), entry = Name("قيد"), voucher = Name("سند"), billLine = Name("فاتورة");
        Line(p, "2026-03-06", cus, 70, 1, -2, 0, entry);
        Line(p + "1", "2026-03-07", cus, 20, -1, -3, 5, voucher);
        Line(p + "2", "2026-03-05", cus, 50, -1, int.Parse(buy), 2, billLine);

        // 9: the purchase bills, grouped by their type
        var site = await OpenReport("id=9&t=2&name=" + Uri.EscapeDataString("المشتريات"), buy);
        Assert.Equal(new[] { "الفرع الرئيسي", buy, "2026-03-05", cusName, "آجل", "", "", "", "", "50", "ريال" }, (await Row(site, Grid, buy)).cells);
        Assert.Contains("<td colspan=\"11\">نوع الفاتورة: آجل</td>", site.Html);
        await Open(site, buy);
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=2\"", site.Html);

        // 10: the account's lines; each opens its document's editor
        site = await OpenReport("id=10&name=" + Uri.EscapeDataString("الحركة"), entry);
        var line = (await Row(site, Grid, entry)).cells;
        Assert.Equal(new[] { "06/03/2026", cusName, "قيد يومية#" + entry, "ريال" }, new[] { line[0], line[1], line[3], line[4] });
        Assert.Matches("^[\u2581-\u2587]+ 70$", line[2]);   // the amount's icon set (gauge) before it
        await Open(site, entry);
        Assert.Contains("\"cp_redirect_url\":\"add_daily.aspx\"", site.Html);
        await Open(site, voucher);
        Assert.Contains("\"cp_redirect_url\":\"add_doc.aspx?t=5\"", site.Html);
        Assert.Contains("-20", (await Row(site, Grid, voucher)).cells[2]);
        await Open(site, billLine);
        Assert.Contains("\"cp_redirect_url\":\"add_bill.aspx?t=2\"", site.Html);

        // 11: the journal entries
        site = await OpenReport("id=11&name=" + Uri.EscapeDataString("القيود"), entry);
        Assert.Equal(new[] { p, "06/03/2026", "ريال", "70", entry }, (await Row(site, Grid, entry)).cells);
        await Open(site, entry);
        Assert.Contains("\"cp_redirect_url\":\"add_daily.aspx\"", site.Html);
    }

    static decimal Number(string text) => decimal.Parse(Regex.Replace(text, "[^0-9.-]", ""), System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public async Task Net_balances_and_currency_differences_total_as_their_rules_say_and_export_with_the_total()
    {
        // a day of its own, so the period holds only these lines
        string day = $"{random.Next(2090, 2099)}-{random.Next(1, 12):00}-{random.Next(1, 28):00}", range = "&name=r";
        string bankName = Name("بنك"), bank = Customer(bankName), cash = Customer(Name("صندوق")), p = random.Next(130_000_000, 139_999_999).ToString();
        Site.Sql($"update customers set acc_p_id=122 where id={bank}");
        string curr = Site.Sql($"insert into currency(name) values('{Name("دولار")}') returning id").Split('\n')[0];
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({curr},'2020-01-01',3.75)");
        Line(p, day, bank, 100, 1, -2, 0, Name("قيد"), int.Parse(curr), 3.5m);   // 100 at 3.5: 350 in the bank, now worth 375
        Line(p, day, cash, 350, -1, -2, 0, Name("قيد"));
        var bounds = new Dictionary<string, string> { [Report + "f_date_"] = day, [Report + "t_date"] = day };

        // 4: debit / credit per account and the goods; the total is the credits less the debits
        var site = await OpenReport("id=4" + range, "البضاعة");
        await site.PostBack(Grid, "toolbar|Refresh", bounds);
        var bankRow = (await Row(site, Grid, "البنوك")).cells;
        var cashRow = (await Row(site, Grid, "النقدية")).cells;
        var goods = (await Row(site, Grid, "البضاعة")).cells;
        Assert.Equal(new[] { "350", "0" }, bankRow[1..]);
        Assert.Equal(new[] { "0", "350" }, cashRow[1..]);
        Assert.Equal("الصافي  : " + (-Number(goods[1])).ToString("0.##"), Footer(site.Html).Trim().Replace(",", ""));

        // and exports
        await site.PostBack(Grid, "toolbar|ExportToXLSX", bounds);
        Assert.StartsWith("PK", site.Html);

        // 5: the difference at today's rate, per account (bold) and per account holder; the total counts the accounts once
        site = await OpenReport("id=5" + range, bankName);
        await site.PostBack(Grid, "toolbar|Refresh", bounds);
        var account = await Row(site, Grid, "البنوك-");
        Assert.Matches("<tr[^>]*style=\"font-weight:bold;\"[^>]*data-vi=\"" + account.index + "\"|<tr[^>]*data-vi=\"" + account.index + "\"[^>]*style=\"font-weight:bold;\"", site.Html);
        Assert.Equal("-25", account.cells[4]);
        Assert.Equal("-25", (await Row(site, Grid, bankName)).cells[4]);
        Assert.Equal("فارق العملة  : -25", Footer(site.Html).Trim());
    }

    [Fact]
    public async Task Returns_take_back_their_quantity_sales_and_cost_in_the_profit_and_the_balance()
    {
        string a = Name("صنف"), cus = Customer(Name("عميل")), id = Item(a);
        Bill(2, "2026-01-05", cus, 0, (id, 10, 5, null));
        string sale = Bill(1, "2026-01-10", cus, 0, (id, 4, 8, null)), back = Bill(1, "2026-01-12", cus, 1, (id, 1, 8, null));
        Bill(2, "2026-01-13", cus, 1, (id, 2, 5, null));

        // 4 sold and 1 back: 3 for 24 at a cost of 15, profit 9; 10 - 4 + 1 - 2 left
        var site = await OpenReport("id=1&name=r", a);
        Assert.Equal(new[] { "3", "24", "15", "9", "5" }, (await Row(site, Grid, a)).cells[2..]);
        await Open(site, a);
        Assert.Equal(new[] { "-1", "8", "5", "-3" }, (await Row(site, Grid, back)).cells[2..]);
        Assert.Contains("9", Footer(site.Html));

        site = await Open("pages/report_items_balance.aspx");
        await Calc(site, Balances, B, a);
        Assert.Equal(new[] { "0", "11", "6", "5", "5", "25", "15" }, (await Row(site, B, a)).cells[3..]);
    }
}
