/*
 * Drives the voucher, journal and opening-balance pages over HTTP through Site: a test signs in,
 * loads a page, posts callbacks to named controls with form fields, and then reads the returned
 * HTML, the final URL or the database. The helpers below build control names, seed customers and
 * posted transaction rows with Site.Sql, and use regular expressions to pull grid keys, visible
 * indexes, column totals and error texts out of the HTML. Lines typed into a batch grid are
 * checked in tr_p_temps before the final save callback. Most tests give their accounts unique
 * names, so their queries see only rows they wrote.
 */
using System.Text.RegularExpressions;

// Receipt and payment vouchers, journal entries and opening balances: editors, lists and prints, through the running site.
// Saves and deletes end on contact_us (no licence); lists, prints and opened entries use rows written here into transactions.
public class VouchersTests
{
    /// <summary>
    /// These are control name prefixes with '$' between naming containers. A batch field is
    /// addressed as grid + "$batch$" + row + "$" + column, where row is newN for an unsaved line or
    /// the key of a saved one.
    /// </summary>
    const string Doc = "ctl00$MainContent$doc_in1$", DocGrid = Doc + "ASPxGridView1", DocCp = Doc + "ASPxCallbackPanel1";
    const string Daily = "ctl00$MainContent$daily_edit1$", DailyGrid = Daily + "ASPxGridView1";
    const string Open = "ctl00$MainContent$opening_edit1$";

    /// <summary>
    /// Appends a space and the first eight hex digits of a new GUID, so "x" becomes for example "x
    /// 3f2a9c1b". This keeps names from earlier runs from clashing.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Returns a new Site that is signed in with SignIn's default user and already showing the
    /// page.
    /// </summary>
    static async Task<Site> Page(string page)
    {
        var site = new Site();
        await site.SignIn();
        await site.Get(page);
        return site;
    }

    /// <summary>
    /// Creates a customer of company 1 under parent account 121 and returns its id. Site.Sql gives
    /// one line per row, so the first line is the returned id.
    /// </summary>
    static string Account(string name) => Site.Sql($"insert into customers(comp_id,name,acc_p_id) values(1,'{name}',121) returning id").Split('\n')[0];

    /// <summary>
    /// The result is one past the largest p_id plus a random 0 to 999, so two calls that read the
    /// same maximum seldom clash. An empty table gives 1 to 1000.
    /// </summary>
    static string NextPid() => Site.Sql("select coalesce(max(p_id),0)+1+floor(random()*1000) from transactions");

    // A posted document as the savers write it: its lines (account, amount, "in"), plus the fund's counter line for a voucher.
    static string Posted(int billId, int trType, string remarks, params (string acc, int amount, int sign)[] lines)
    {
        string pid = NextPid();
        // Sums the amounts on one side: sign 1 when billId is -2, otherwise the first line's sign.
        // For example, (a,100,-1),(b,50,-1) under -3 gives 150, and (e,200,1),(f,200,-1) under -2
        // gives 200.
        int total = lines.Where(l => l.sign == (billId == -2 ? 1 : lines[0].sign)).Sum(l => l.amount);
        var rows = lines.Select(l => (l.acc, l.amount, l.sign)).ToList();
        // Only for billId -3, a row on account -3 takes the whole total with the first line's sign
        // reversed. The two-line example thus becomes three rows, the third being 150 with sign 1.
        if (billId == -3) rows.Add(("-3", total, -lines[0].sign));
        // Every row shares the pid, total, dates and remarks. out gets the line's amount and the
        // "in" column, quoted because in is an SQL keyword, gets its sign. cash_id is -3 only for
        // billId -3.
        Site.Sql("insert into transactions(p_id,p_amount,date_,p_date,p_remarks,p_ref_no,cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id,user_id,r_user_id,comp_id,pay_id) values "
            + string.Join(",", rows.Select(r => $"({pid},{total},'2026-02-03','2026-02-03','{remarks}',{pid},{r.acc},{r.amount},{r.sign},0,0,{billId},'{remarks}',{trType},{(billId == -3 ? "-3" : "null")},0,0,1,0)")));
        return pid;
    }

    // The messages of a batch save that was refused (the grid's row error), or of the editors.
    static string Errors(Site site) => string.Join("|", Regex.Matches(site.Html, "class=\"(?:dxgvRowError|dxeError)\">([^<]*)<").Select(m => m.Groups[1].Value.Trim()));

    /// <summary>
    /// Returns the text of the element with the given data-tag, such as C2_Sum. With no such
    /// element the failed match yields an empty string.
    /// </summary>
    static string Total(Site site, string tag) => Regex.Match(site.Html, $"data-tag=\"{tag}\">([^<]*)<").Groups[1].Value;

    /// <summary>
    /// Only data rows carrying both data-vi and a numeric data-key count, in page order. An empty
    /// grid gives "" and a single row gives its bare key.
    /// </summary>
    static string Keys(Site site) => string.Join(",", Regex.Matches(site.Html, "<tr class=\"dxgvDataRow[^\"]*\" data-vi=\"\\d+\" data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value.Trim()));

    /// <summary>
    /// Returns the data-vi visible index of the listed row with that key. The list tests post this
    /// index as the grid's own field value with a toolbar command.
    /// </summary>
    static async Task<string> ListRow(Site site, string grid, string key)
    {
        var m = Regex.Match(site.Html, $"data-vi=\"(\\d+)\" data-key=\"{key}\"");
        Assert.True(m.Success, "no row " + key);
        return m.Groups[1].Value;
    }

    [Fact]
    public async Task A_receipt_takes_two_lines_checks_the_required_fields_and_saves_only_behind_the_licence()
    {
        string a = Unique("عميل"), b = Unique("عميل");
        string ida = Account(a), idb = Account(b);
        var site = await Page("pages/add_doc.aspx?t=5");
        Assert.Contains("سند قبض", site.Html);
        Assert.Contains(">الصندوق</a>", site.Html);
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$amount"] = "25" });
        Assert.Equal("الحساب: *Required", Errors(site)); // a line without an account
        var lines = new Dictionary<string, string>
        {
            [DocGrid + "$batch$new0$cus_name"] = a, [DocGrid + "$batch$new0$amount"] = "100", [DocGrid + "$batch$new0$curr_name"] = "0",
            [DocGrid + "$batch$new1$cus_name"] = b, [DocGrid + "$batch$new1$amount"] = "", [DocGrid + "$batch$new1$curr_name"] = "0",
        };
        // The second line's empty amount refuses the whole batch, so neither line becomes a saved
        // row and Keys stays empty.
        await site.PostBack(DocGrid, "batchupdate", lines);
        Assert.Equal("المبلغ: *Required", Errors(site));
        Assert.Equal("", Keys(site));
        Assert.Contains($"value=\"{b}\"", site.Html); // the typed line is shown again

        lines[DocGrid + "$batch$new1$amount"] = "50";
        await site.PostBack(DocGrid, "batchupdate", lines);
        Assert.Equal("", Errors(site));
        // Both lines now pass, giving a total of 100 + 50. Each temp row keeps its amount in out
        // and -1 in in_, under bill_id -3 and tr_type 5.
        Assert.Equal("150", Total(site, "C2_Sum"));
        Assert.Equal($"{ida}:100:-1,{idb}:50:-1", Site.Sql($"select string_agg(cus_id||':'||out::int||':'||in_,',' order by no_) from tr_p_temps where cus_id in ({ida},{idb}) and bill_id=-3 and tr_type=5"));

        // Callback 1 saves. The site answers with contact_us, and nothing reaches transactions for
        // either account.
        await site.PostBack(DocCp, "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from transactions where cus_id in ({ida},{idb})"));
    }

    [Fact]
    public async Task A_line_is_changed_and_deleted_in_the_batch_and_a_payment_may_not_exceed_the_fund()
    {
        string a = Unique("مورد"), ida = Account(a);
        var site = await Page("pages/add_doc.aspx?t=6");
        Assert.Contains("سند صرف", site.Html);
        Assert.Contains("إلى حسابات:", site.Html);
        var line = new Dictionary<string, string> { [DocGrid + "$batch$new0$cus_name"] = a, [DocGrid + "$batch$new0$amount"] = "999999999", [DocGrid + "$batch$new0$curr_name"] = "0" };
        // On the payment page an amount of 999999999 is refused on the amount field.
        await site.PostBack(DocGrid, "batchupdate", line);
        Assert.StartsWith("المبلغ: رصيد الصندوق المتبقي:", Errors(site));

        site = await Page("pages/add_doc.aspx?t=5");
        line[DocGrid + "$batch$new0$amount"] = "0.5";
        await site.PostBack(DocGrid, "batchupdate", line);
        // With a single saved line Keys is one key; a second row would add a comma and fail the
        // pattern.
        string key = Keys(site);
        Assert.Matches("^\\d+$", key);
        // Posting under the saved key instead of new0 edits that line, so its out becomes 0.25.
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + $"$batch${key}$amount"] = "0.25", [DocGrid + $"$batch${key}$cus_name"] = a, [DocGrid + $"$batch${key}$curr_name"] = "0" });
        Assert.Equal("0.25", Site.Sql($"select out::float from tr_p_temps where no_={key}"));
        // The batch's delete field takes the key of the line to remove.
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$delete"] = key });
        Assert.Equal("0", Site.Sql($"select count(*) from tr_p_temps where no_={key}"));
    }

    [Fact]
    public async Task An_unknown_account_is_added_from_its_popup_and_a_currency_without_rate_opens_the_rate_popup()
    {
        string name = Unique("حساب جديد");
        var site = await Page("pages/add_doc.aspx?t=5");
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = name, [DocGrid + "$batch$new0$amount"] = "10", [DocGrid + "$batch$new0$curr_name"] = "0" });
        // The unknown name is reported as not found, and the response carries cpAddAccount set to
        // true.
        Assert.Equal("الحساب: " + name + ":Not found", Errors(site));
        Assert.Contains("\"cpAddAccount\":true", site.Html);
        // Posting the typed name to the callback panel shows popup 2, whose tag has no
        // display:none, with the name already in the new account's field.
        await site.PostBack(DocCp, name);
        Assert.Matches("id=\"[^\"]*ASPxPopupControl2\"(?![^>]*display:none)", site.Html);
        Assert.Contains($"name=\"ctl00$MainContent$doc_in1$add_account$acc_name_add\" value=\"{name}\"", site.Html);
        // Callback 1 on the popup's own panel adds the account under parent 121. After that the
        // same line is accepted.
        await site.PostBack(Doc + "add_account$ASPxCallbackPanel2", "1", new() { [Doc + "add_account$acc_parent_add"] = "121" });
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = name, [DocGrid + "$batch$new0$amount"] = "10", [DocGrid + "$batch$new0$curr_name"] = "0" });
        Assert.Equal("10", Total(site, "C2_Sum"));
        Assert.Equal("1", Site.Sql($"select count(*) from customers where name='{name}' and acc_p_id=121"));

        string curr = Unique("عملة");
        string cid = Site.Sql($"insert into currency(name,code_name) values('{curr}','X') returning id").Split('\n')[0];
        site = await Page("pages/add_doc.aspx?t=5");
        // Saving with a currency that has no rate rows stays on the voucher page instead of
        // reaching contact_us, and it opens the rate popup for that currency.
        await site.PostBack(DocCp, "1", new() { [Doc + "curr"] = cid });
        Assert.EndsWith("add_doc.aspx?t=5", site.Url);
        Assert.Contains($"value=\"{curr}\"", site.Html);
        Assert.Matches("id=\"[^\"]*ASPxPopupControl_add_curr\"(?![^>]*display:none)", site.Html);
    }

    // The popup for an unknown account leaves the voucher's lines and fields as they were.
    [Fact]
    public async Task An_unknown_account_typed_under_a_saved_line_keeps_that_line()
    {
        string a = Unique("عميل"), ida = Account(a), name = Unique("حساب جديد");
        var site = await Page("pages/add_doc.aspx?t=5");
        // The first batch saves a line for a. The second carries only the unknown account as new0
        // and is refused.
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = a, [DocGrid + "$batch$new0$amount"] = "10", [DocGrid + "$batch$new0$curr_name"] = "0" });
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = name, [DocGrid + "$batch$new0$amount"] = "5", [DocGrid + "$batch$new0$curr_name"] = "0" });
        await site.PostBack(DocCp, name);
        // After the refusal and the popup callback, the earlier line is still the one temp row for
        // a.
        Assert.Equal("1", Site.Sql($"select count(*) from tr_p_temps where cus_id={ida}"));
    }

    // The voucher screen's requests leave no database connection behind (their last statements name the session).
    [Fact]
    public async Task The_voucher_screen_keeps_no_database_connection_open_after_a_request()
    {
        string a = Unique("عميل"), ida = Account(a);
        var site = await Page("pages/add_doc.aspx?t=5");
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = a, [DocGrid + "$batch$new0$amount"] = "10", [DocGrid + "$batch$new0$curr_name"] = "0" });
        // The line's session_id is the text searched for among open connections.
        string sid = Site.Sql($"select session_id from tr_p_temps where cus_id={ida}");
        await site.Get("pages/add_doc.aspx?t=5");
        // pg_stat_activity keeps the last query of idle connections. Excluding this checking
        // connection, whose own query holds the id, leaves only the site's connections.
        Assert.Equal("0", Site.Sql($"select count(*) from pg_stat_activity where pid<>pg_backend_pid() and query like '%{sid}%'"));
    }

    [Fact]
    public async Task The_rates_popup_lists_the_currencies_of_the_voucher_lines()
    {
        string curr = Unique("دولار"), a = Unique("عميل");
        Account(a);
        string cid = Site.Sql($"insert into currency(name,code_name) values('{curr}','USD') returning id").Split('\n')[0];
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({cid},'2020-01-01',3.75)");
        var site = await Page("pages/add_doc.aspx?t=5");
        // The line's currency field takes the currency id itself.
        await site.PostBack(DocGrid, "batchupdate", new() { [DocGrid + "$batch$new0$cus_name"] = a, [DocGrid + "$batch$new0$amount"] = "10", [DocGrid + "$batch$new0$curr_name"] = cid });
        // Callback -1 on the rates popup's panel is sent with hf_bill_id holding cpVal -3.
        await site.PostBack(Doc + "add_curr_price_tr$ASPxCallbackPanel_add_curr", "-1", new() { [Doc + "add_curr_price_tr$hf_bill_id"] = "{\"cpVal\":\"-3\"}" });
        // (?s) lets the pattern cross line breaks, and (?!</tr>) keeps the name and 3.75 within
        // one table row.
        Assert.Matches($"(?s){Regex.Escape(curr)}(?:(?!</tr>).)*3.75", site.Html);
    }

    [Fact]
    public async Task The_voucher_type_and_pay_type_switch_the_screen()
    {
        var site = await Page("pages/add_doc.aspx?t=5");
        // Callback 4 with the second radio list on 6 returns cp_redirect_url2 for the browser
        // instead of moving, so the test loads t=6 itself.
        await site.PostBack(DocCp, "4", new() { [Doc + "ASPxRadioButtonList2"] = "6" });
        Assert.Contains("\"cp_redirect_url2\":\"add_doc.aspx?t=6\"", site.Html);
        await site.Get("pages/add_doc.aspx?t=6");
        Assert.Contains("سند صرف", site.Html);
        Assert.DoesNotContain("رقم الشيك", site.Html);
        // Callback 14 with the third radio list on 1 brings in the bank link and field texts; 0
        // restores the fund link and drops them.
        await site.PostBack(DocCp, "14", new() { [Doc + "ASPxRadioButtonList3"] = "1" });
        Assert.Contains("رقم الشيك", site.Html);
        Assert.Contains(">البنك</a>", site.Html);
        Assert.Contains("ح/ البنك:-", site.Html);
        await site.PostBack(DocCp, "14", new() { [Doc + "ASPxRadioButtonList3"] = "0" });
        Assert.Contains(">الصندوق</a>", site.Html);
        Assert.DoesNotContain("رقم الشيك", site.Html);
    }

    [Fact]
    public async Task The_voucher_list_opens_prints_and_exports_a_voucher_and_its_delete_stays_behind_the_licence()
    {
        string a = Unique("عميل"), b = Unique("عميل"), remarks = Unique("قبض");
        // Writes three rows under pid: the two lines and the -3 row of 150.
        string pid = Posted(-3, 5, remarks, (Account(a), 100, -1), (Account(b), 50, -1));
        var site = await Page("pages/report_docs.aspx");
        const string grid = "ctl00$MainContent$docs_list1$ASPxGridView1";
        string vi = await ListRow(site, grid, pid);
        Assert.Contains(remarks, site.Html);
        // Print needs the row's visible index in the grid's field. It answers with a redirect to
        // print_doc, whose body is a PDF.
        await site.PostBack(grid, "toolbar|Print", new() { [grid] = vi });
        Assert.Contains("\"cp_redirect_url\":\"print_doc.aspx\"", site.Html);
        await site.Get("pages/print_doc.aspx");
        Assert.StartsWith("%PDF", site.Html);

        site = await Page("pages/report_docs.aspx");
        // An XLSX file is a zip archive, so the exported body starts with PK.
        await site.PostBack(grid, "toolbar|ExportToXLSX");
        Assert.StartsWith("PK", site.Html);

        site = await Page("pages/report_docs.aspx");
        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = vi });
        Assert.EndsWith("add_doc.aspx?t=5", site.Url);
        Assert.Contains(remarks, site.Html);
        // The editor shows only the two typed lines and their 150 total, not the -3 row.
        Assert.Equal("150", Total(site, "C2_Sum"));
        Assert.Equal(2, Keys(site).Split(',').Length);
        // Callback -1 ends on contact_us and leaves all three rows in place.
        await site.PostBack(DocCp, "-1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("3", Site.Sql($"select count(*) from transactions where p_id={pid} and remarks='{remarks}'"));
    }

    [Fact]
    public async Task The_journal_list_opens_and_prints_an_entry_and_the_editor_takes_debit_and_credit_lines()
    {
        string a = Unique("مصروف"), b = Unique("دائن"), remarks = Unique("قيد");
        string ida = Account(a), idb = Account(b);
        // Two rows of 80 and no extra row, since billId is -2.
        string pid = Posted(-2, -2, remarks, (ida, 80, 1), (idb, 80, -1));
        var site = await Page("pages/report_daily.aspx");
        const string grid = "ctl00$MainContent$daily_list1$ASPxGridView1";
        string vi = await ListRow(site, grid, pid);
        // The tempered pattern keeps 80 within the entry's own row.
        Assert.Matches($"(?s)data-key=\"{pid}\"(?:(?!</tr>).)*>80<", site.Html);
        await site.PostBack(grid, "toolbar|Print", new() { [grid] = vi });
        await site.Get("pages/print_daily.aspx");
        Assert.StartsWith("%PDF", site.Html);

        site = await Page("pages/report_daily.aspx");
        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = vi });
        Assert.EndsWith("add_daily.aspx", site.Url);
        Assert.Contains(remarks, site.Html);
        // Each of the two column sums shows 80.
        Assert.Equal("80", Total(site, "C1_Sum"));
        Assert.Equal("80", Total(site, "C2_Sum"));
        await site.PostBack(Daily + "ASPxCallbackPanel1", "-1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);

        site = await Page("pages/report_daily.aspx");
        string c = Unique("مصروف"), d = Unique("دائن"), idc = Account(c), idd = Account(d);
        await site.PostBack(grid, "toolbar|New");
        Assert.EndsWith("add_daily.aspx", site.Url);
        Assert.Equal("", Keys(site));
        var lines = new Dictionary<string, string>
        {
            [DailyGrid + "$batch$new0$cus_name"] = c, [DailyGrid + "$batch$new0$cr_amount"] = "30", [DailyGrid + "$batch$new0$curr_name"] = "0",
            [DailyGrid + "$batch$new1$cus_name"] = d, [DailyGrid + "$batch$new1$curr_name"] = "0",
        };
        await site.PostBack(DailyGrid, "batchupdate", lines);
        // The second line has an account but no amount on either side, so the batch is refused.
        Assert.Equal("دائن: *Required", Errors(site));
        lines[DailyGrid + "$batch$new1$db_amount"] = "30";
        await site.PostBack(DailyGrid, "batchupdate", lines);
        Assert.Equal("30", Total(site, "C1_Sum"));
        Assert.Equal("30", Total(site, "C2_Sum"));
        // The 30 typed under cr_amount for c is stored with in_ 1, and d's under db_amount with
        // in_ -1.
        Assert.Equal($"{idc}:30:1,{idd}:30:-1", Site.Sql($"select string_agg(cus_id||':'||out::int||':'||in_,',' order by no_) from tr_p_temps where cus_id in ({idc},{idd}) and bill_id=-2"));
        await site.PostBack(Daily + "ASPxCallbackPanel1", "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from transactions where cus_id in ({idc},{idd})"));
    }

    // A journal entry of 200 under مدين to E and 200 under دائن to F, and opening balances of 500 under مدين to A and 320.75
    // under دائن to B against R, as the saves write them: each statement shows the side it was typed on, the opening list too.
    [Fact]
    public async Task Journal_entries_and_opening_balances_reach_the_statements_on_the_sides_they_were_typed()
    {
        string e = Account(Unique("مصروف")), f = Account(Unique("دائن")), a = Account(Unique("افتتاحي")), b = Account(Unique("افتتاحي")), r = Account(Unique("مقابل"));
        Posted(-2, -2, Unique("قيد"), (e, 200, 1), (f, 200, -1));
        // Each opening balance is one row against r: out holds the signed amount and p_amount its
        // absolute value. bill_id and tr_type are -1, and r is both t_cus_id and cash_id.
        foreach (var (acc, amount) in new[] { (a, "500"), (b, "-320.75") })
            Site.Sql($"insert into transactions(p_id,p_amount,date_,p_date,cus_id,t_cus_id,out,\"in\",curr_id,p_curr_id,bill_id,tr_type,cash_id,user_id,r_user_id,comp_id) values({NextPid()},abs({amount}),'2026-01-01','2026-01-01',{acc},{r},{amount},1,0,0,-1,-1,{r},0,0,1)");
        // Loads an account's statement and takes the two tokens between "( " and "  )", the side
        // and then the amount.
        async Task<string> Balance(string acc) => Regex.Match((await Page($"pages/report_customer_details.aspx?id={acc}&name=x")).Html, "\\( (\\S+ \\S+)  \\)").Groups[1].Value;
        Assert.Equal("مدين 200", await Balance(e));
        Assert.Equal("دائن -200", await Balance(f));
        Assert.Equal("مدين 500", await Balance(a));
        Assert.Equal("دائن -320.75", await Balance(b));
        // r stands against both balances, so it shows the reverse of 500 - 320.75, which is
        // -179.25 under دائن.
        Assert.Equal("دائن -179.25", await Balance(r));
        var site = await Page("pages/report_opening.aspx");
        Assert.Matches("<th[^>]*>مدين</th>\\s*<th[^>]*>دائن</th>", site.Html);
        // b's row puts 0 in the first amount cell and 320.75 in the next, which the header check
        // above shows to be دائن.
        Assert.Matches($"(?s)<td[^>]*>{Regex.Escape(Site.Sql($"select name from customers where id={b}"))}</td>(?:(?!</tr>).)*<td[^>]*>0</td>\\s*<td[^>]*>320.75</td>", site.Html);
    }

    [Fact]
    public async Task An_opening_balance_opens_from_the_list_checks_its_fields_saves_behind_the_licence_and_is_deleted_from_the_list()
    {
        string a = Unique("حساب افتتاحي"), remarks = Unique("رصيد");
        string ida = Account(a);
        // An opening balance of 250 with in 1 against -14. Its id is kept to find this row in the
        // list and in the checks.
        string id = Site.Sql($"insert into transactions(p_id,p_amount,date_,p_date,cus_id,t_cus_id,out,\"in\",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id,user_id,r_user_id,comp_id) values({NextPid()},250,'2026-01-01','2026-01-01',{ida},-14,250,1,0,0,-1,'{remarks}',-1,-14,0,0,1) returning id").Split('\n')[0];
        var site = await Page("pages/report_opening.aspx");
        const string grid = "ctl00$MainContent$opening_list1$ASPxGridView1";
        string vi = await ListRow(site, grid, id);
        await site.PostBack(grid, "toolbar|Edit", new() { [grid] = vi });
        Assert.EndsWith("add_open_tr.aspx", site.Url);
        Assert.Contains($"value=\"{remarks}\"", site.Html);
        // The stored out of 250 comes back in cr_amount, and both selects preselect the account
        // and -14.
        Assert.Contains("name=\"" + Open + "cr_amount\" value=\"250\"", site.Html);
        Assert.Matches($"<option value=\"{ida}\" selected", site.Html);
        Assert.Matches("<option value=\"-14\" selected", site.Html);

        // Zero on one side and nothing on the other is refused as required.
        await site.PostBack(Open + "ASPxCallbackPanel1", "1", new() { [Open + "cr_amount"] = "0", [Open + "db_amount"] = "" });
        Assert.Equal("*Required", Errors(site));
        await site.PostBack(Open + "ASPxCallbackPanel1", "1", new() { [Open + "db_amount"] = "75" });
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        // The save ends on contact_us, so the row still holds 250 and 1.
        Assert.Equal("250:1", Site.Sql($"select out::int||':'||\"in\" from transactions where id={id}"));

        site = await Page("pages/add_open_tr.aspx");
        await site.PostBack(Open + "ASPxCallbackPanel1", "1", new() { [Open + "db_amount"] = "5" });
        Assert.Equal("*Required", Errors(site)); // no account chosen

        site = await Page("pages/report_opening.aspx");
        vi = await ListRow(site, grid, id);
        // Delete from the list does remove the row.
        await site.PostBack(grid, "toolbar|Delete", new() { [grid] = vi });
        Assert.Equal("0", Site.Sql($"select count(*) from transactions where id={id}"));
    }

    // A company of its own has no opening balances: Edit finds no row and does nothing (no error).
    [Fact]
    public async Task Edit_on_an_empty_opening_list_does_nothing()
    {
        // on conflict do nothing lets this setup of company, branch and user 1470 run again over
        // an existing database.
        Site.Sql(@"insert into companies (id,name) values (1470,'شركة بلا أرصدة') on conflict do nothing;
            insert into branches (id,comp_id,name) values (1470,1470,'فرع بلا أرصدة') on conflict do nothing;
            insert into users (name,password,comp_id,br_id,role_id,all_br) values ('open1470','open1470',1470,1470,0,1) on conflict do nothing");
        var site = new Site();
        await site.SignIn("open1470", "open1470");
        await site.Get("pages/report_opening.aspx");
        // Edit is posted without a row index, and the response must then carry no callbackError.
        await site.PostBack("ctl00$MainContent$opening_list1$ASPxGridView1", "toolbar|Edit");
        Assert.DoesNotContain("\"callbackError\"", site.Html);
    }
}
