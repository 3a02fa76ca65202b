/*
 * Exercises the site's account and cost-centre report pages end to end. Each test writes its
 * accounts, bills and vouchers straight into the database through Site.Sql, signs in through Open,
 * posts back to a report's grid or callback panel, and checks the rendered HTML. Cells and Row
 * find a grid row by text inside a tr that carries data-vi, and Text flattens a page so phrases
 * can be matched across elements. Calculate drives the background cost recalculation that the
 * income statement and balance sheet tests run first. The random year Y, with months of each
 * test's own, keeps each period free of other tests' lines.
 */
using System.Text.RegularExpressions;

// Account and cost-centre reports through the running site, on documents written straight into their tables with the
// columns the bill and voucher saves write: a sale of 100 on credit to a customer (the bill posts itself) and a receipt of 40 into a fund.
// They run in a company of their own (1200), signed in as its administrator, so no other screen's lists see their accounts.
public class AccountReportsTests
{
    /// <summary>
    /// Used both as the company id and as its branch id, so the user, bills and vouchers all point
    /// at the same pair.
    /// </summary>
    const int Comp = 1200;

    /// <summary>
    /// Runs once before the first test touches the class; on conflict do nothing lets reruns
    /// against the same database pass over rows already there.
    /// </summary>
    static AccountReportsTests()
    {
        // The user row is what Open signs in with, and every other insert here files its rows
        // under this company and branch.
        Site.Sql($@"insert into companies (id,name) values ({Comp},'شركة التقارير') on conflict do nothing;
            insert into branches (id,comp_id,name) values ({Comp},{Comp},'فرع التقارير') on conflict do nothing;
            insert into users (name,password,comp_id,br_id,role_id,all_br) values ('reports12','reports12',{Comp},{Comp},0,1) on conflict do nothing;
            insert into customers (id,comp_id,name,acc_p_id,acc_no) select id,{Comp},name,acc_p_id,acc_no from customers where comp_id=1 and id in (-4,-5,-6) on conflict do nothing");
    }

    /// <summary>
    /// Site.Sql returns the query's output as text, so the first line is the new item's id; the
    /// Guid in the name keeps each item distinct.
    /// </summary>
    static string NewItem() => Site.Sql($"insert into items (name,comp_id,o_br_id,unit_id,item_type_id) values ('صنف {Guid.NewGuid():N}',{Comp},{Comp},0,0) returning id").Split('\n')[0];

    // A bill as the editor's save writes it: its header and one line of the item (tr_type 1 sale, 2 purchase).
    static int Bill(int tr_type, int bill_type, int party, int fund, string date, string item, decimal qty, decimal price, decimal tax = 0, int is_back = 0, string cc = "null", string remarks = "")
    {
        // The id comes from Random rather than a sequence, ranging from 100000 to int.MaxValue -
        // 1; bill_no2 takes its last five digits, e.g. 1234567 gives 34567.
        int id = Random.Shared.Next(100000, int.MaxValue);
        // A purchase's price goes in cost_price and a sale's in sls_u_price, the column each side
        // of the editor saves.
        string col = tr_type == 2 ? "cost_price" : "sls_u_price";
        // The amount is qty × price + tax, e.g. 2 × 10 + 3 = 23. The fund goes in cash_id and the
        // cost centre in cc_cus_id, where the default "null" is spliced in as the SQL literal.
        // Date and remarks are interpolated into the SQL unescaped, so they must hold no single
        // quote.
        Site.Sql($@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,
            cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,cc_cus_id,time_) values({id},{tr_type},'{date}','{date}',{qty * price + tax},1,0,{tax},{party},2,{bill_type},{id % 100000},'{remarks}',0,{Comp},
            {fund},{is_back},0,{Comp},0,0,'',{cc},'10:00:00');
            insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,{col},curr_id,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
            values ({id},{item},0,{qty},{qty},{qty},{price},0,0,1,0,-1,{tax},1,0)");
        // The sales test looks for this id as value="…" after opening the bill's row from a
        // statement.
        return id;
    }

    /// <summary>
    /// Prefix of the posted names of controls inside the page's MainContent placeholder; each test
    /// appends the user control's id and the control's own.
    /// </summary>
    const string Uc = "ctl00$MainContent$";
    // A year of this run's own, so the period reports see only this run's lines.
    static readonly int Y = Random.Shared.Next(2100, 3000);

    // One test's accounts and lines, in a month of its own ({Y}-MM).
    record Ledger(string Month, string Customer, string Fund, string Cc, int CustomerId, int FundId, int CcId, int DocNo);
    /// <summary>
    /// The account that sales post to, as it appears in the trial balance and income statement
    /// rows.
    /// </summary>
    const string Sales = "حساب المبيعات";

    /// <summary>
    /// Produces the standard ledger used by most tests: a credit sale of 100 on the 10th and a
    /// receipt of 40 on the 20th, leaving the customer 60 in debit.
    /// </summary>
    static Ledger MakeLedger(string month)
    {
        // Six hex characters of a Guid make the three names unique, so the lookups by name below
        // find exactly one row.
        string tag = Guid.NewGuid().ToString("N")[..6];
        string c = "عميل " + tag, f = "صندوق " + tag, cc = "مركز " + tag;
        // The customer goes under parent account 123 and the fund under 121, each taking its
        // number from get_acc_no for this company.
        Site.Sql($"insert into customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{c}',123,get_acc_no(123,{Comp})),({Comp},'{f}',121,get_acc_no(121,{Comp}))");
        // A cost centre under parent 1, numbered by get_acc_no_cc; only the receipt below carries
        // it.
        Site.Sql($"insert into cc_customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{cc}',1,get_acc_no_cc(1,{Comp}))");
        // int.Parse fails if no row matches, so a name that was not saved stops the test here.
        int id(string table, string name) => int.Parse(Site.Sql($"select id from {table} where name='{name}' and comp_id={Comp}"));
        int cid = id("customers", c), fid = id("customers", f), ccid = id("cc_customers", cc);
        // tr_type 1 with bill_type 2 is the credit sale: 2 × 50 = 100, and its remarks are the
        // text the statement tests find the sale's row by.
        Bill(1, 2, cid, fid, $"{Y}-{month}-10", NewItem(), 2, 50, remarks: "فاتورة آجلة");
        // DocNo is kept because the fund's line is found by its remarks, "سند قبض#" followed by
        // this number.
        return new Ledger(month, c, f, cc, cid, fid, ccid, Receipt(cid, fid, $"{Y}-{month}-20", 40, ccid));
    }

    // A receipt voucher as doc_in's save writes it: the account's line credited (with its cost centre), the fund's debited.
    static int Receipt(int account, int fund, string date, int amount, int cc)
    {
        // The same number is the p_id of both lines, tying the two halves of the voucher together.
        int doc = Random.Shared.Next(100000, 999999);
        // The account's line has in = -1 and carries the cost centre; the fund's has in = 1 and
        // none. Both use bill_id -3 and tr_type 5, and the account line's remarks are exactly
        // "قبض", which the tests match as >قبض< to hit that cell alone.
        Site.Sql($@"insert into transactions (p_id,p_amount,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,tr_type,cash_id,date_,p_date,comp_id,remarks,user_id,r_user_id,cc_cus_id)
            values ({doc},{amount},{account},0,{amount},-1,0,0,-3,5,{fund},'{date}','{date}',{Comp},'قبض',0,0,{cc}),
                   ({doc},{amount},{fund},0,{amount},1,0,0,-3,5,{fund},'{date}','{date}',{Comp},'سند قبض#{doc}',0,0,null)");
        return doc;
    }

    /// <summary>
    /// A new Site for each call, so each page starts from its own signed-in session.
    /// </summary>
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

    /// <summary>
    /// Returns the first row whose cells contain the text, with each td's inner HTML trimmed and
    /// joined by '|', e.g. "name|0|0|100|40|60|60" for a movement row.
    /// </summary>
    static string Cells(string html, string text)
    {
        // The tempered (?!</tr>) tokens keep the match inside a single row, so the text must
        // appear within the row that gets captured.
        var tr = Regex.Match(html, "<tr[^>]*data-vi[^>]*>((?:(?!</tr>).)*?" + Regex.Escape(text) + "(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline);
        Assert.True(tr.Success, "no row with " + text);
        return string.Join("|", Regex.Matches(tr.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => m.Groups[1].Value.Trim()));
    }

    /// <summary>
    /// Tags become spaces, entities are decoded and whitespace runs collapse to one space, so a
    /// label and its figure in separate elements read as "العملاء 60".
    /// </summary>
    static string Text(string html) => Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), "\\s+", " ");

    // A post whose redirect leads to a page another screen serves: where it went, whether or not that page is there yet.
    static async Task<string> Follow(Site site, Func<Task> post)
    {
        // Only xUnit assertion failures are swallowed; any other exception still fails the test,
        // and site.Url keeps the redirect target.
        try { await post(); } catch (Xunit.Sdk.XunitException) { }
        return site.Url;
    }

    [Fact]
    public async Task Movement_shows_each_account_before_and_in_the_period_and_leads_to_its_statement()
    {
        var l = MakeLedger("01");
        var site = await Open("pages/report_accounts.aspx");
        string grid = Uc + "account_list1$ASPxGridView1", from = Uc + "account_list1$f_date_", to = Uc + "account_list1$t_date";
        // No period given: nothing before it, 100 debit and 40 credit within, a period balance of
        // 60 and a closing balance of 60.
        Assert.EndsWith(l.Customer + "|0|0|100|40|60|60", Cells(site.Html, l.Customer));

        // from the 15th: the sale is before the period, the receipt in it
        await site.PostBack(grid, "toolbar|Refresh", new() { [from] = $"{Y}-01-15", [to] = $"{Y}-01-31" });
        Assert.Contains($"من تاريخ {Y}-01-15 إلى تاريخ {Y}-01-31", site.Html);
        // From the 15th, the sale moves into the opening columns (100 debit), leaving only the
        // receipt's 40 credit in the period: -40, while the closing balance stays 60.
        Assert.EndsWith(l.Customer + "|100|0|0|40|-40|60", Cells(site.Html, l.Customer));

        // Posting the row's visible index as the grid's value selects it, and Edit opens that
        // account's statement.
        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = Row(site.Html, l.Customer).ToString() });
        Assert.EndsWith("pages/report_customer_details.aspx", site.Url);
        Assert.Matches($"<option value=\"{l.CustomerId}\" selected=\"selected\">\\s*{l.Customer}", site.Html);
        Assert.EndsWith("|100|0|100", Cells(site.Html, "فاتورة آجلة"));
        // The closing line reads debit 60: the 100 sale less the 40 receipt.
        Assert.Contains("( مدين 60  )", site.Html);

        // another account chosen in the list is the one shown, and printed
        string uc = Uc + "customer_details_list1$";
        // Callback parameter "100" redraws the statement for the chosen account; "200", used
        // below, prepares printing and answers with cp_redirect_url.
        await site.PostBack(uc + "ASPxCallbackPanel1", "100", new() { [uc + "cus_name"] = l.FundId.ToString() });
        Assert.Contains("حركة حساب    " + l.Fund, site.Html);
        Assert.DoesNotContain("فاتورة آجلة", site.Html);
        // The fund's side of the receipt: 40 debit, with a running balance of 40.
        Assert.EndsWith("|40|0|40", Cells(site.Html, "سند قبض#" + l.DocNo));
        await site.PostBack(uc + "ASPxCallbackPanel1", "200", new() { [uc + "cus_name"] = l.FundId.ToString() });
        Assert.Contains("\"cp_redirect_url\":\"print_account.aspx\"", site.Html);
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

        // The key posted to delete is id;id_no. The customer with lines is refused and still
        // counts 1, while the spare account with none is removed.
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
        // The receipt's row names the fund as its other side, credits 40, and runs the balance
        // down from 100 to 60.
        Assert.EndsWith(l.Fund + "|0|40|60", Cells(site.Html, ">قبض<"));

        // a period with nothing in it
        await site.PostBack(panel, "100", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = $"{Y}-03-01", [uc + "t_date"] = $"{Y}-03-31" });
        Assert.Contains("No data to display", site.Html);
        // Nothing is selected in an empty grid, so Edit must do nothing rather than raise a
        // callback error.
        await site.PostBack(grid, "toolbar|Edit"); // no row to open: the statement stays, with no error
        Assert.DoesNotContain("\"callbackError\"", site.Html);
        // the receipt's period: its running balance still counts the sale before it
        await site.PostBack(panel, "100", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = $"{Y}-02-15", [uc + "t_date"] = "" });
        Assert.DoesNotContain("فاتورة آجلة", site.Html);
        Assert.EndsWith("|0|40|60", Cells(site.Html, ">قبض<"));

        await site.PostBack(panel, "200", new() { [uc + "cus_name"] = l.CustomerId.ToString(), [uc + "f_date_"] = "", [uc + "t_date"] = "" });
        Assert.Contains("\"cp_redirect_url\":\"print_account.aspx\"", site.Html);
        // A PDF begins with %PDF, so this checks the print page serves the document rather than an
        // HTML page.
        string pdf = await site.Get("pages/print_account.aspx");
        Assert.StartsWith("%PDF", pdf);

        // The page is reloaded so the custom command runs on a fresh, unfiltered grid.
        await site.Get($"pages/report_customer_details.aspx?id={l.CustomerId}&name=x");
        string url = await Follow(site, () => site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, ">قبض<").ToString() }));
        // t=5 matches the receipt's tr_type 5.
        Assert.EndsWith("add_doc.aspx?t=5", url);
    }

    [Fact]
    public async Task Cash_box_shows_a_funds_day_with_its_balance()
    {
        var l = MakeLedger("03");
        var site = await Open("pages/report_customer_details2.aspx");
        string uc = Uc + "customer_details_cash1$", grid = uc + "ASPxGridView1";
        // custom|-1 with a fund and a day shows that day's lines; the receipt was dated the 20th
        // of this ledger's month 03.
        await site.PostBack(grid, "custom|-1", new() { [uc + "ASPxComboBox1"] = l.FundId.ToString(), [uc + "ASPxCalendar1"] = $"{Y}-03-20" });
        Assert.Contains("حركة حساب    " + l.Fund + $" : {Y}-03-20", site.Html);
        Assert.EndsWith("|40|0|40", Cells(site.Html, "سند قبض#" + l.DocNo));
        Assert.Contains("( مدين 40  )", site.Html);
        // a day the fund did not move
        await site.PostBack(grid, "custom|-1", new() { [uc + "ASPxComboBox1"] = l.FundId.ToString(), [uc + "ASPxCalendar1"] = $"{Y}-03-21" });
        Assert.Contains("No data to display", site.Html);
        await site.PostBack(grid, "toolbar|Edit"); // no row to open: the cash box stays, with no error
        Assert.DoesNotContain("\"callbackError\"", site.Html);
    }

    [Fact]
    public async Task Trial_balance_shows_balances_under_their_parents_and_no_difference()
    {
        var l = MakeLedger("04");
        var site = await Open("pages/report_trail_balance.aspx");
        string uc = Uc + "trail_balance1$", grid = uc + "ASPxGridView1";
        await site.PostBack(grid, "toolbar|Refresh", new() { [uc + "f_date"] = $"{Y}-04-01", [uc + "t_date"] = $"{Y}-04-30" });
        // The customer's 100 debit less 40 credit shows as 60 debit in both pairs of columns.
        Assert.Equal(l.Customer + "|60|0|60|0", Cells(site.Html, l.Customer));
        Assert.Equal(Sales + "|0|100|0|100", Cells(site.Html, Sales));
        // The parent group row sums its accounts active in April, which in this year are only this
        // test's customer.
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
        // The page must emit startCalc(); the test then starts the job and polls every 500 ms, up
        // to 60 times (about 30 seconds), failing at once on an error status.
        Assert.Contains("startCalc();", site.Html);
        await site.PostBack(panel, "start");
        for (int i = 0; i < 60 && !site.Html.Contains("\"cpStatus\":\"done\""); i++)
        {
            Assert.DoesNotContain("\"cpStatus\":\"error\"", site.Html);
            await Task.Delay(500);
            await site.PostBack(panel, "poll");
        }
        // Reached either when the job finished or when the polls ran out, which then fails here.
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
        Assert.Equal(Sales + "|100|0", Cells(site.Html, Sales));
        Assert.DoesNotContain(l.Customer, site.Html);
        // The page's net profit of 100, the credit sale, must agree with the database function
        // over the same period.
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
        // Assets are customers 60 plus cash 40, which the unposted profit of 100 balances on the
        // other side.
        Assert.Contains("العملاء 60", text);
        Assert.Contains("النقدية 40", text);
        Assert.Contains("أرباح/خسائر (غير مرحلة) 100", text);
        // The trailing space stops "100" from also matching a larger figure such as "1000".
        Assert.Contains("إجمالي الأصول: 100 ", text);
        Assert.Contains("إجمالي الخصوم وحقوق الملكية: 100 ", text);
    }

    // A purchase of 10 × 5 on credit, a credit sale of 4 × 8 and a receipt of 20: the bills reach the statements, the
    // income statement (closing stock 30 → profit 12) and the balance sheet, which balances.
    [Fact]
    public async Task Sales_and_purchases_post_to_the_statements_the_income_statement_and_the_balance_sheet()
    {
        string tag = Guid.NewGuid().ToString("N")[..6], c = "عميل " + tag, sup = "مورد " + tag, f = "صندوق " + tag;
        // The supplier account sits under parent 221, the customer under 123 and the fund under
        // 121.
        Site.Sql($"insert into customers (comp_id,name,acc_p_id,acc_no) values ({Comp},'{c}',123,get_acc_no(123,{Comp})),({Comp},'{sup}',221,get_acc_no(221,{Comp})),({Comp},'{f}',121,get_acc_no(121,{Comp}))");
        int id(string name) => int.Parse(Site.Sql($"select id from customers where name='{name}' and comp_id={Comp}"));
        string item = NewItem();
        // Purchase 10 × 5 = 50 on the 5th and sale 4 × 8 = 32 on the 6th, both of the same item,
        // so 6 units costing 30 stay in stock.
        int purchase = Bill(2, 2, id(sup), id(f), $"{Y}-09-05", item, 10, 5, remarks: "شراء " + tag), sale = Bill(1, 2, id(c), id(f), $"{Y}-09-06", item, 4, 8, remarks: "بيع " + tag);
        // A receipt of 20 with cost centre 0.
        Receipt(id(c), id(f), $"{Y}-09-07", 20, 0);

        var site = await Open($"pages/report_customer_details.aspx?id={id(c)}&name=x");
        string grid = Uc + "customer_details_list1$ASPxGridView1";
        Assert.EndsWith("|32|0|32", Cells(site.Html, "بيع " + tag));
        // 32 - 20 = 12 left in debit.
        Assert.EndsWith("|0|20|12", Cells(site.Html, ">قبض<"));
        Assert.Contains("( مدين 12  )", site.Html);
        await site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, "بيع " + tag).ToString() });
        Assert.EndsWith("pages/add_bill.aspx?t=1", site.Url);
        Assert.Contains($"value=\"{sale}\"", site.Html);
        await site.Get($"pages/report_customer_details.aspx?id={id(sup)}&name=x");
        // The purchase credits the supplier 50, so the running balance is -50.
        Assert.EndsWith("|0|50|-50", Cells(site.Html, "شراء " + tag));
        await site.PostBack(grid, "custom|1", new() { [grid] = Row(site.Html, "شراء " + tag).ToString() });
        Assert.Contains($"value=\"{purchase}\"", site.Html);

        site = await Open("pages/report_total_accounts.aspx");
        string uc = Uc + "total_accounts1$";
        // The recalculation also prepares this page's figures; the balance sheet below reads after
        // it without calling it again.
        await Calculate(site, uc + "cpCalc");
        await site.PostBack(uc + "ASPxGridView1", "toolbar|Refresh", new() { [uc + "f_date"] = $"{Y}-09-01", [uc + "t_date"] = $"{Y}-09-30" });
        Assert.Equal(Sales + "|32|0", Cells(site.Html, Sales));
        Assert.Equal("حساب المشتريات|0|50", Cells(site.Html, "حساب المشتريات"));
        // 32 sales less the cost of goods sold (50 purchased minus 30 closing stock = 20) gives
        // 12.
        Assert.Contains("صافي الربح  : 12", site.Html);

        site = await Open("pages/report_balance_sheet.aspx");
        uc = Uc + "balance_sheet1$";
        await site.PostBack(uc + "ASPxCallbackPanel1", "100", new() { [uc + "f_date"] = $"{Y}-09-01", [uc + "t_date"] = $"{Y}-09-30" });
        string text = Text(site.Html);
        Assert.Contains("أرباح/خسائر (غير مرحلة) 12", text);
        // 62 is the customer's 12 plus the fund's 20 plus the stock of 30, matched by the
        // supplier's 50 plus the profit of 12.
        Assert.Contains("إجمالي الأصول: 62 ", text);
        Assert.Contains("إجمالي الخصوم وحقوق الملكية: 62 ", text);
    }

    // A cash sale of 20 + VAT 3 with a cost centre, and a sale return of 8 on credit: the fund, VAT and the centre take their sides.
    [Fact]
    public async Task A_cash_sale_moves_the_fund_its_tax_the_vat_account_its_cost_centre_and_a_return_goes_back()
    {
        var l = MakeLedger("10");
        // bill_type 1 is the cash sale: 2 × 10 + tax 3 = 23, carrying the cost centre.
        Bill(1, 1, l.CustomerId, l.FundId, $"{Y}-11-03", NewItem(), 2, 10, tax: 3, cc: l.CcId.ToString());
        // The credit return of 1 × 8 (is_back 1) credits the customer 8 and reduces sales by 8.
        Bill(1, 2, l.CustomerId, l.FundId, $"{Y}-11-04", NewItem(), 1, 8, is_back: 1);
        var site = await Open("pages/report_trail_balance.aspx");
        string uc = Uc + "trail_balance1$";
        await site.PostBack(uc + "ASPxGridView1", "toolbar|Refresh", new() { [uc + "f_date"] = $"{Y}-11-01", [uc + "t_date"] = $"{Y}-11-30" });
        Assert.Equal(l.Fund + "|23|0|23|0", Cells(site.Html, l.Fund));
        Assert.Equal(l.Customer + "|0|8|0|8", Cells(site.Html, l.Customer));
        // Sales net 20 - 8 = 12 in credit, and the fund takes the full 23 while VAT holds the 3.
        Assert.Equal(Sales + "|0|12|0|12", Cells(site.Html, Sales));
        Assert.Equal("ضريبة القيمة المضافة|0|3|0|3", Cells(site.Html, "ضريبة القيمة المضافة"));
        Assert.Contains("الفارق 0", site.Html);
        await site.Get($"pages/report_cost_details.aspx?id={l.CcId}&name=x");
        // The centre's statement covers every period: the October receipt's -40 plus this sale's
        // 20 credit makes -60.
        Assert.EndsWith(Sales + "|0|20|-60", Cells(site.Html, Sales));
    }

    [Fact]
    public async Task Cost_centres_show_their_movement_statement_and_print()
    {
        var l = MakeLedger("07");
        // A second ledger in the same month, giving another cost centre to switch to.
        var other = MakeLedger("07");
        var site = await Open("pages/report_costs.aspx");
        string grid = Uc + "cost_list1$ASPxGridView1";
        await site.PostBack(grid, "refresh", new() { [Uc + "cost_list1$ASPxComboBox1"] = Comp.ToString() });
        // The centre only has the receipt's 40 credit in the period, so both the period balance
        // and the closing balance are -40.
        Assert.EndsWith(l.Cc + "|0|0|0|40|-40|-40", Cells(site.Html, l.Cc));
        // a used cost centre stays
        await site.PostBack(grid, "delete|" + Site.Sql($"select id||';'||id_no from cc_customers where name='{l.Cc}'"));
        Assert.Equal("1", Site.Sql($"select count(*) from cc_customers where name='{l.Cc}'"));

        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = Row(site.Html, l.Cc).ToString() });
        Assert.EndsWith("pages/report_cost_details.aspx", site.Url);
        Assert.Matches($"<option value=\"{l.CcId}\" selected=\"selected\">\\s*{l.Cc}", site.Html);
        // Within the centre's statement, the receipt's row names the customer whose line carried
        // the centre.
        Assert.EndsWith(l.Customer + "|0|40|-40", Cells(site.Html, ">قبض<"));
        Assert.Contains("( دائن -40  )", site.Html);

        string uc = Uc + "cost_details_list1$";
        // another cost centre chosen in the list is the one shown
        await site.PostBack(uc + "ASPxCallbackPanel1", "100", new() { [uc + "cus_name"] = other.CcId.ToString() });
        Assert.EndsWith(other.Customer + "|0|40|-40", Cells(site.Html, ">قبض<"));
        Assert.DoesNotContain(l.Customer, site.Html);
        // Printing from 1 July onward redirects to print_cost.aspx, which must serve a PDF.
        await site.PostBack(uc + "ASPxCallbackPanel1", "200", new() { [uc + "cus_name"] = l.CcId.ToString(), [uc + "f_date_"] = $"{Y}-07-01", [uc + "t_date"] = "" });
        Assert.Contains("\"cp_redirect_url\":\"print_cost.aspx\"", site.Html);
        Assert.StartsWith("%PDF", await site.Get("pages/print_cost.aspx"));
    }
}
