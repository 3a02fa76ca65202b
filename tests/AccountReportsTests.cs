using System.Text.RegularExpressions;

// Account and cost-centre reports through the running site, on ledger lines written straight into transactions with the
// columns the voucher and bill saves write: a sale of 100 on credit to a customer and a receipt of 40 into a fund.
// They run in a company of their own (1200), signed in as its administrator, so no other screen's lists see their accounts.
public class AccountReportsTests
{
    const int Comp = 1200;

    static AccountReportsTests()
    {
        Site.Sql($@"insert into companies (id,name) values ({Comp},'شركة التقارير') on conflict do nothing;
            insert into branches (id,comp_id,name) values ({Comp},{Comp},'فرع التقارير') on conflict do nothing;
            insert into users (name,password,comp_id,br_id,role_id,all_br) values ('reports12','reports12',{Comp},{Comp},0,1) on conflict do nothing");
    }

    const string Uc = "ctl00$MainContent$";
    // A year of this run's own, so the period reports see only this run's lines.
    static readonly int Y = Random.Shared.Next(2100, 3000);

    // One test's accounts and lines, in a month of its own ({Y}-MM).
    record Ledger(string Month, string Customer, string Sales, string Fund, string Cc, int CustomerId, int FundId, int CcId, int DocNo);

    static Ledger MakeLedger(string month)
    {
        string tag = Guid.NewGuid().ToString("N")[..6];
        string c = "عميل " + tag, s = "مبيعات " + tag, f = "صندوق " + tag, cc = "مركز " + tag;
        Site.Sql($"insert into customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{c}',123,get_acc_no(123,{Comp})),({Comp},'{s}',41,get_acc_no(41,{Comp})),({Comp},'{f}',121,get_acc_no(121,{Comp}))");
        Site.Sql($"insert into cc_customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{cc}',1,get_acc_no_cc(1,{Comp}))");
        int id(string table, string name) => int.Parse(Site.Sql($"select id from {table} where name='{name}' and comp_id={Comp}"));
        int cid = id("customers", c), sid = id("customers", s), fid = id("customers", f), ccid = id("cc_customers", cc);
        int doc = Random.Shared.Next(100000, 999999);
        string d = $"'{Y}-{month}-";
        Site.Sql($@"insert into transactions (p_id,p_amount,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,comp_id,remarks,user_id,r_user_id,cc_cus_id)
            values ({doc},100,{cid},{sid},100,1,0,0,{doc},1,{fid},{d}10',{d}10',{Comp},'فاتورة آجلة',0,0,null),
                   ({doc},40,{cid},0,40,-1,0,0,-3,5,{fid},{d}20',{d}20',{Comp},'قبض',0,0,{ccid}),
                   ({doc},40,{fid},0,40,1,0,0,-3,5,{fid},{d}20',{d}20',{Comp},'سند قبض#{doc}',0,0,null)");
        return new Ledger(month, c, s, f, cc, cid, fid, ccid, doc);
    }

    static async Task<Site> Open(string page)
    {
        var site = new Site();
        await site.SignIn("reports12", "reports12");
        await site.Get(page);
        return site;
    }

    // The visible index of the grid row that shows the text, and that row's cells joined by '|'.
    static int Row(string html, string text) =>
        int.Parse(Regex.Match(html, "<tr[^>]*data-vi=\"(\\d+)\"[^>]*>(?:(?!</tr>).)*?" + Regex.Escape(text), RegexOptions.Singleline).Groups[1].Value);

    static string Cells(string html, string text)
    {
        var tr = Regex.Match(html, "<tr[^>]*data-vi[^>]*>((?:(?!</tr>).)*?" + Regex.Escape(text) + "(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
        Assert.True(tr.Success, "no row with " + text);
        return string.Join("|", Regex.Matches(tr.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => m.Groups[1].Value.Trim()));
    }

    static string Text(string html) => Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), "\\s+", " ");

    // A post whose redirect leads to a page another screen serves: where it went, whether or not that page is there yet.
    static async Task<string> Follow(Site site, Func<Task> post)
    {
        try { await post(); } catch (Xunit.Sdk.XunitException) { }
        return site.Url;
    }

    [Fact]
    public async Task Movement_shows_each_account_before_and_in_the_period_and_leads_to_its_statement()
    {
        var l = MakeLedger("01");
        var site = await Open("pages/report_accounts.aspx");
        string grid = Uc + "account_list1$ASPxGridView1", from = Uc + "account_list1$f_date_", to = Uc + "account_list1$t_date";
        Assert.EndsWith(l.Customer + "|0|0|100|40|60|60", Cells(site.Html, l.Customer));

        // from the 15th: the sale is before the period, the receipt in it
        await site.PostBack(grid, "toolbar|Refresh", new() { [from] = $"{Y}-01-15", [to] = $"{Y}-01-31" });
        Assert.Contains($"من تاريخ {Y}-01-15 إلى تاريخ {Y}-01-31", site.Html);
        Assert.EndsWith(l.Customer + "|100|0|0|40|-40|60", Cells(site.Html, l.Customer));
        Assert.EndsWith(l.Sales + "|0|100|0|0|0|-100", Cells(site.Html, l.Sales));

        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = Row(site.Html, l.Customer).ToString() });
        Assert.EndsWith("pages/report_customer_details.aspx", site.Url);
        Assert.Matches($"<option value=\"{l.CustomerId}\" selected=\"selected\">\\s*{l.Customer}", site.Html);
        Assert.EndsWith("|100|0|100", Cells(site.Html, "فاتورة آجلة"));
        Assert.Contains("( مدين 60  )", site.Html);
    }

    [Fact]
    public async Task Movement_deletes_an_account_only_while_no_line_uses_it()
    {
        var l = MakeLedger("08");
        string spare = "حساب فارغ " + Guid.NewGuid().ToString("N")[..6];
        Site.Sql($"insert into customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{spare}',123,get_acc_no(123,{Comp}))");
        var site = await Open("pages/report_accounts.aspx");
        string grid = Uc + "account_list1$ASPxGridView1";
        string Key(string name) => Site.Sql($"select id||';'||id_no from customers where name='{name}'");

        await site.PostBack(grid, "delete|" + Key(l.Customer));
        Assert.Equal("1", Site.Sql($"select count(*) from customers where name='{l.Customer}'"));
        await site.PostBack(grid, "delete|" + Key(spare));
        Assert.Equal("0", Site.Sql($"select count(*) from customers where name='{spare}'"));
    }

    [Fact]
    public async Task Statement_keeps_a_running_balance_opens_the_document_and_prints()
    {
        var l = MakeLedger("02");
        var site = await Open($"pages/report_customer_details.aspx?id={l.CustomerId}&name={Uri.EscapeDataString(l.Customer)}");
        string uc = Uc + "customer_details_list1$", grid = uc + "ASPxGridView1", panel = uc + "ASPxCallbackPanel1";
        Assert.EndsWith("|100|0|100", Cells(site.Html, "فاتورة آجلة"));
        Assert.EndsWith(l.Fund + "|0|40|60", Cells(site.Html, ">قبض<"));

        // a period with nothing in it
        await site.PostBack(panel, "100", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = $"{Y}-03-01", [uc + "t_date"] = $"{Y}-03-31" });
        Assert.Contains("No data to display", site.Html);
        // the receipt's period: its running balance still counts the sale before it
        await site.PostBack(panel, "100", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = $"{Y}-02-15", [uc + "t_date"] = "" });
        Assert.DoesNotContain("فاتورة آجلة", site.Html);
        Assert.EndsWith("|0|40|60", Cells(site.Html, ">قبض<"));

        await site.PostBack(panel, "200", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = "", [uc + "t_date"] = "" });
        Assert.Contains("\"cp_redirect_url\":\"print_account.aspx\"", site.Html);
        string pdf = await site.Get("pages/print_account.aspx");
        Assert.StartsWith("%PDF", pdf);

        await site.Get($"pages/report_customer_details.aspx?id={l.CustomerId}&name=x");
        string url = await Follow(site, () => site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, ">قبض<").ToString() }));
        Assert.EndsWith("add_doc.aspx?t=5", url);
    }

    [Fact]
    public async Task Cash_box_shows_a_funds_day_with_its_balance()
    {
        var l = MakeLedger("03");
        var site = await Open("pages/report_customer_details2.aspx");
        string uc = Uc + "customer_details_cash1$", grid = uc + "ASPxGridView1";
        await site.PostBack(grid, "custom|-1", new() { [uc + "ASPxComboBox1"] = l.FundId.ToString(), [uc + "ASPxCalendar1"] = $"{Y}-03-20" });
        Assert.Contains("حركة حساب    " + l.Fund + $" : {Y}-03-20", site.Html);
        Assert.EndsWith("|40|0|40", Cells(site.Html, "سند قبض#" + l.DocNo));
        Assert.Contains("( مدين 40  )", site.Html);
        // a day the fund did not move
        await site.PostBack(grid, "custom|-1", new() { [uc + "ASPxComboBox1"] = l.FundId.ToString(), [uc + "ASPxCalendar1"] = $"{Y}-03-21" });
        Assert.Contains("No data to display", site.Html);
    }

    [Fact]
    public async Task Trial_balance_shows_balances_under_their_parents_and_no_difference()
    {
        var l = MakeLedger("04");
        var site = await Open("pages/report_trail_balance.aspx");
        string uc = Uc + "trail_balance1$", grid = uc + "ASPxGridView1";
        await site.PostBack(grid, "toolbar|Refresh", new() { [uc + "f_date"] = $"{Y}-04-01", [uc + "t_date"] = $"{Y}-04-30" });
        Assert.Equal(l.Customer + "|60|0|60|0", Cells(site.Html, l.Customer));
        Assert.Equal(l.Sales + "|0|100|0|100", Cells(site.Html, l.Sales));
        Assert.Equal("العملاء|60|0|60|0", Cells(site.Html, "العملاء"));
        Assert.Contains("الفارق 0", site.Html);

        // a group row leads nowhere; an account's row to its statement
        await site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, "العملاء").ToString() });
        Assert.EndsWith("pages/report_trail_balance.aspx", site.Url);
        await site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, l.Customer).ToString() });
        Assert.EndsWith("pages/report_customer_details.aspx", site.Url);
        Assert.Contains("( مدين 60  )", site.Html);
    }

    // The background recalculation of item costs: start it, then ask until it is done.
    static async Task Calculate(Site site, string panel)
    {
        Assert.Contains("startCalc();", site.Html);
        await site.PostBack(panel, "start");
        for (int i = 0; i < 60 && !site.Html.Contains("\"cpStatus\":\"done\""); i++)
        {
            Assert.DoesNotContain("\"cpStatus\":\"error\"", site.Html);
            await Task.Delay(500);
            await site.PostBack(panel, "poll");
        }
        Assert.Contains("\"cpStatus\":\"done\"", site.Html);
    }

    [Fact]
    public async Task Income_statement_waits_for_the_cost_calculation_and_shows_the_net_profit()
    {
        var l = MakeLedger("05");
        var site = await Open("pages/report_total_accounts.aspx");
        string uc = Uc + "total_accounts1$", grid = uc + "ASPxGridView1";
        await Calculate(site, uc + "cpCalc");
        await site.PostBack(grid, "toolbar|Refresh", new() { [uc + "f_date"] = $"{Y}-05-01", [uc + "t_date"] = $"{Y}-05-31" });
        Assert.Contains($"تقرير قائمة الدخل  :  من تاريخ {Y}-05-01 إلى تاريخ {Y}-05-31", site.Html);
        Assert.Equal(l.Sales + "|100|0", Cells(site.Html, l.Sales));
        Assert.DoesNotContain(l.Customer, site.Html);
        Assert.Contains("صافي الربح  : 100", site.Html);
        Assert.Equal("100", Site.Sql($"select get_accounts_total_report({Comp},'{Y}-05-01','{Y}-05-31')"));
    }

    [Fact]
    public async Task Balance_sheet_balances_assets_against_liabilities_and_the_unposted_profit()
    {
        var l = MakeLedger("06");
        var site = await Open("pages/report_balance_sheet.aspx");
        string uc = Uc + "balance_sheet1$";
        await Calculate(site, uc + "cpCalc");
        await site.PostBack(uc + "ASPxCallbackPanel1", "100", new() { [uc + "f_date"] = $"{Y}-06-01", [uc + "t_date"] = $"{Y}-06-30" });
        string text = Text(site.Html);
        Assert.Contains($"تقرير المركز المالي : من تاريخ {Y}-06-01 إلى تاريخ {Y}-06-30", text);
        Assert.Contains("العملاء 60", text);
        Assert.Contains("النقدية 40", text);
        Assert.Contains("أرباح/خسائر (غير مرحلة) 100", text);
        Assert.Contains("إجمالي الأصول: 100 ", text);
        Assert.Contains("إجمالي الخصوم وحقوق الملكية: 100 ", text);
    }

    [Fact]
    public async Task Cost_centres_show_their_movement_statement_and_print()
    {
        var l = MakeLedger("07");
        var site = await Open("pages/report_costs.aspx");
        string grid = Uc + "cost_list1$ASPxGridView1";
        await site.PostBack(grid, "refresh", new() { [Uc + "cost_list1$ASPxComboBox1"] = Comp.ToString() });
        Assert.EndsWith(l.Cc + "|0|0|0|40|-40|-40", Cells(site.Html, l.Cc));
        // a used cost centre stays
        await site.PostBack(grid, "delete|" + Site.Sql($"select id||';'||id_no from cc_customers where name='{l.Cc}'"));
        Assert.Equal("1", Site.Sql($"select count(*) from cc_customers where name='{l.Cc}'"));

        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = Row(site.Html, l.Cc).ToString() });
        Assert.EndsWith("pages/report_cost_details.aspx", site.Url);
        Assert.Matches($"<option value=\"{l.CcId}\" selected=\"selected\">\\s*{l.Cc}", site.Html);
        Assert.EndsWith(l.Customer + "|0|40|-40", Cells(site.Html, ">قبض<"));
        Assert.Contains("( دائن -40  )", site.Html);

        string uc = Uc + "cost_details_list1$";
        await site.PostBack(uc + "ASPxCallbackPanel1", "200", new() { [uc + "cus_name"] = l.CcId.ToString(), [uc + "f_date_"] = $"{Y}-07-01", [uc + "t_date"] = "" });
        Assert.Contains("\"cp_redirect_url\":\"print_cost.aspx\"", site.Html);
        Assert.StartsWith("%PDF", await site.Get("pages/print_cost.aspx"));
    }
}
