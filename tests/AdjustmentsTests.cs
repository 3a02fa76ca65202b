/*
 * Tests stock adjustments, stock counts, their lists and the inventory check by driving signed-in
 * Site sessions and checking both the rendered HTML and the database by SQL. NewItem and NewDoc
 * write items, bills or bills2 headers and their line rows straight to the database, giving lists,
 * prints and the check known data. Line instead posts editor rows through the grid's batch update,
 * which the site stores in items_temp. Names carry a Guid suffix, and Lines and the SQL checks
 * select by the test's own item ids, so concurrent tests do not see each other's rows.
 */
using System.Net;
using System.Text.RegularExpressions;

// Stock adjustments, stock counts and the inventory check, through the running site. Saves and deletes of the editors
// are behind the licence: unlicensed they end on the contact page. Lists, prints and the check read rows written here.
public class AdjustmentsTests
{
    /// <summary>
    /// Control UniqueID prefixes of the adjustment editor, count editor and check page; the grid
    /// and field names are appended to them.
    /// </summary>
    const string Adj = "ctl00$MainContent$adj_edit1$", Inv = "ctl00$MainContent$inv_edit1$", Check = "ctl00$MainContent$inv_check_edit1$";
    const string AdjList = "ctl00$MainContent$adj_list1$ASPxGridView1", InvList = "ctl00$MainContent$inv_list1$ASPxGridView1";

    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];

    // An item of company 1 with unit 0 (حبة) as its base unit and an opening stock in branch 0; returns its id.
    static string NewItem(string name, int qty = 0, decimal cost = 0) =>
        Site.Sql($"insert into items(name,comp_id,o_br_id,unit_id,item_type_id,o_qty,o_cost,o_date) values('{name}',1,0,0,0,{qty},{cost},'2025-01-01') returning id").Split('\n')[0];

    // A document as the editors' saves write it (bills for adjustments, bills2 for counts) with lines (item, qty, price); returns its id.
    static string NewDoc(string table, int tr_type, string date, int adj_id, string remarks, params (string item, int qty, decimal price)[] lines)
    {
        // The id is max(id)+1 plus a random 0 to 999, so documents made at the same time by
        // concurrent tests are less likely to share an id. The adj_id column and its value are
        // written only for bills.
        string id = Site.Sql($@"insert into {table}(id,tr_type,date_,amount,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id,r_user_id{(table == "bills" ? ",adj_id" : "")})
            select coalesce(max(id),0)+1+floor(random()*1000)::int,{tr_type},'{date}',0,2,0,coalesce(max(id),0)+1,'{remarks}',0,0,0,1,0,0{(table == "bills" ? "," + adj_id : "")} from {table} returning id").Split('\n')[0];
        string lineTable = table == "bills" ? "bill_transactions" : "bill_transactions2";
        foreach (var l in lines)
            Site.Sql($"insert into {lineTable}(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit) values({id},{l.item},0,{l.qty},{l.qty},{l.qty},{l.price},0,'',0,1,0)");
        return id;
    }

    static async Task<Site> Open(string page, string user = "admin")
    {
        var site = new Site();
        await site.SignIn(user, user);
        await site.Get(page);
        return site;
    }

    // Posts a new line of a batch grid (and the branch the header shows); the grid saves it to items_temp.
    static Task Line(Site site, string uc, string item, string qty, string price = null, string unit = "حبة")
    {
        string g = uc + "ASPxGridView1$batch$new$";
        // The header's branch is posted as "0" with every line; one test below posts it empty to
        // make the request fail.
        var fields = new Dictionary<string, string> { [uc + "br_name"] = "0", [g + "item_id"] = item, [g + "unit_id"] = unit, [g + "qty"] = qty };
        if (price != null) fields[g + "item_price"] = price;
        return site.PostBack(uc + "ASPxGridView1", "batchupdate", fields);
    }

    /// <summary>
    /// Counts items_temp rows for the given item ids; since items are made per test, this counts
    /// only that test's editor lines.
    /// </summary>
    static string Lines(params string[] items) => Site.Sql($"select count(*) from items_temp where item_id in ({string.Join(",", items)})");

    // The visible index of the grid row showing text.
    static string Row(Site site, string text)
    {
        // The tempered (?!</tr>) token stops the match from running into a later row, so the index
        // belongs to the row that holds text; Singleline lets it cross newlines.
        var m = Regex.Match(site.Html, "<tr[^>]*data-vi=\"(\\d+)\"(?:(?!</tr>).)*?" + Regex.Escape(text), RegexOptions.Singleline);
        Assert.True(m.Success, "no row with " + text);
        return m.Groups[1].Value;
    }

    [Fact]
    public async Task An_adjustment_takes_two_lines_with_their_total_refuses_one_without_quantity_and_saves_behind_the_licence()
    {
        string a = NewItem(Unique("سكر")), b = NewItem(Unique("ملح"));
        var site = await Open("pages/add_adj.aspx?id=new");
        await Line(site, Adj, a, "3", "7.5");
        await Line(site, Adj, b, "2", "4");
        // The total is 3 × 7.5 + 2 × 4 = 22.5 + 8 = 30.5.
        Assert.Contains("الإجمالي= 30.5", site.Html);

        // A line with an empty quantity shows "*Required" and adds no row, so the count stays at
        // 2.
        await Line(site, Adj, a, "", "1");
        Assert.Contains("*Required", site.Html);
        Assert.Equal("2", Lines(a, b));

        // Saving through panel callback "1" ends on the contact page, and no bill_transactions
        // rows exist for these items.
        await site.PostBack(Adj + "ASPxCallbackPanel1", "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bill_transactions where item_id in ({a},{b})"));
    }

    [Fact]
    public async Task A_line_in_a_larger_unit_keeps_its_price_per_base_unit_and_a_marked_line_is_deleted()
    {
        // on conflict do update makes returning yield the id on reruns too, when the unit already
        // exists.
        string a = NewItem(Unique("زيت")), box = Site.Sql("insert into units(name,code) values('كرتون','كرتون') on conflict (name) do update set code=excluded.code returning id").Split('\n')[0];
        // One box holds 12 base units of this item.
        Site.Sql($"insert into unit_item(item_id,unit_id,u_val) values({a},{box},12)");
        var site = await Open("pages/add_adj.aspx?id=new");
        // Two boxes at 24 each: items_temp keeps the price per base unit, 24 / 12 = 2, with u_val
        // 12, and the total is 2 × 24 = 48.
        await Line(site, Adj, a, "2", "24", "كرتون");
        Assert.Equal("2|12", Site.Sql($"select round(price,2)::float||'|'||u_val::int from items_temp where item_id={a}"));
        Assert.Contains("الإجمالي= 48", site.Html);

        string key = Site.Sql($"select no_ from items_temp where item_id={a}");
        // The batch delete posts the line's no_ key, which removes it from items_temp.
        await site.PostBack(Adj + "ASPxGridView1", "batchupdate", new() { [Adj + "br_name"] = "0", [Adj + "ASPxGridView1$batch$delete"] = key });
        Assert.Equal("0", Lines(a));
    }

    // Lines saved with the branch box cleared: the editor's stock balance fails that request alone, the site keeps serving.
    [Theory]
    [InlineData("pages/add_adj.aspx?id=new", Adj)]
    [InlineData("pages/add_inv.aspx?id=new", Inv)]
    public async Task Lines_saved_without_a_branch_fail_that_request_only(string page, string uc)
    {
        var site = await Open(page);
        await site.PostBack(uc + "ASPxGridView1", "batchupdate", new() { [uc + "br_name"] = "" });
        Assert.Contains("callbackError", site.Html);
        // Loading the page again after the failed callback shows the site still answers.
        await site.Get(page);
    }

    [Fact]
    public async Task The_adjustment_list_opens_a_document_in_the_editor_prints_and_exports_it()
    {
        string a = NewItem(Unique("دقيق")), b = NewItem(Unique("رز")), remarks = Unique("تسوية");
        // The lines total 5 × 3 + 1 × 10 = 25; adj_id 2 is expected to show the adjustment kind's
        // label in the list.
        string id = NewDoc("bills", 4, "2025-02-01", 2, remarks, (a, 5, 3), (b, 1, 10));
        var site = await Open("pages/report_adj.aspx");
        string index = Row(site, remarks);
        Assert.Contains("تسوية بالزيادة", site.Html);

        // Edit posts the row's visible index as the grid's value. The editor then shows the
        // remarks, checks kind 2, loads both lines into items_temp and shows a total of 25.
        await site.PostBack(AdjList, "toolbar|Edit", new() { [AdjList] = index });
        Assert.EndsWith("/pages/add_adj.aspx", site.Url);
        Assert.Contains($"value=\"{remarks}\"", site.Html);
        Assert.Contains("name=\"" + Adj + "ASPxRadioButtonList2\" value=\"2\" checked", site.Html);
        Assert.Equal("2", Lines(a, b));
        Assert.Contains("الإجمالي= 25", site.Html);

        await site.PostBack(Adj + "ASPxCallbackPanel1", "-1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);

        await site.Get("pages/report_adj.aspx");
        // Print answers with a cp_redirect_url to the print page rather than the file, so the PDF
        // is fetched with a separate GET.
        await site.PostBack(AdjList, "toolbar|Print", new() { [AdjList] = Row(site, remarks) });
        Assert.Contains("\"cp_redirect_url\":\"print_adj.aspx\"", site.Html);
        await site.Get("pages/print_adj.aspx");
        Assert.StartsWith("%PDF", site.Html);

        await site.Get("pages/report_adj.aspx");
        await site.PostBack(AdjList, "toolbar|ExportToXLSX");
        Assert.StartsWith("PK", site.Html);
    }

    // A storekeeper (every right on adjustments, counts and offers, not an administrator) deletes the admin's document from its list:
    // the delete is refused and the document keeps its lines.
    [Theory]
    [InlineData("bills", 4, "pages/report_adj.aspx", AdjList)]
    [InlineData("bills2", 7, "pages/report_inv.aspx", InvList)]
    [InlineData("bills2", 8, "pages/report_offer.aspx", "ctl00$MainContent$offer_list1$ASPxGridView1")]
    public async Task A_document_the_user_may_not_delete_keeps_its_lines(string table, int tr_type, string page, string list)
    {
        // Sets up, once, a role with every privilege row of pages 7, 8 and 13 and a user "store"
        // in it; the guards leave existing rows alone on reruns.
        Site.Sql("insert into roles(name) select 'أمين المخزن' where not exists (select 1 from roles where name='أمين المخزن');" +
            "insert into role_privilege select r.id, p.id from roles r, page_privilege p where r.name='أمين المخزن' and p.page_id in (7,8,13)" +
            " and not exists (select 1 from role_privilege x where x.role_id=r.id);" +
            "insert into users(name,password,comp_id,br_id,role_id) select 'store','store',1,0,id from roles where name='أمين المخزن' on conflict do nothing");
        string remarks = Unique("مستند المدير"), id = NewDoc(table, tr_type, "2025-05-01", 1, remarks, (NewItem(Unique("تمر")), 2, 3));
        var site = await Open(page, "store");
        await site.PostBack(list, "toolbar|Delete", new() { [list] = Row(site, remarks) });
        // After the refused delete, the single line is still in the document's line table and the
        // row is still listed.
        Assert.Equal("1", Site.Sql($"select count(*) from {(table == "bills" ? "bill_transactions" : "bill_transactions2")} where bill_id={id}"));
        Assert.Contains(remarks, site.Html);
    }

    [Fact]
    public async Task A_stock_count_takes_lines_without_prices_refuses_one_without_quantity_and_saves_behind_the_licence()
    {
        string a = NewItem(Unique("عدس")), b = NewItem(Unique("فول"));
        var site = await Open("pages/add_inv.aspx?id=new");
        await Line(site, Inv, a, "4");
        await Line(site, Inv, b, "6");
        // The third line for b has no quantity and is refused, leaving two lines.
        await Line(site, Inv, b, "");
        Assert.Contains("*Required", site.Html);
        Assert.Equal("2", Lines(a, b));

        await site.PostBack(Inv + "ASPxCallbackPanel1", "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bill_transactions2 where item_id in ({a},{b})"));
    }

    [Fact]
    public async Task The_count_list_opens_prints_and_posts_a_count()
    {
        string a = NewItem(Unique("حمص")), b = NewItem(Unique("برغل")), remarks = Unique("جرد");
        // A count's lines carry a price of 0.
        NewDoc("bills2", 7, "2025-03-01", 0, remarks, (a, 3, 0), (b, 2, 0));
        var site = await Open("pages/report_inv.aspx");
        await site.PostBack(InvList, "toolbar|Edit", new() { [InvList] = Row(site, remarks) });
        Assert.EndsWith("/pages/add_inv.aspx", site.Url);
        Assert.Contains($"value=\"{remarks}\"", site.Html);
        Assert.Equal("2", Lines(a, b));

        await site.Get("pages/report_inv.aspx");
        await site.PostBack(InvList, "toolbar|Print", new() { [InvList] = Row(site, remarks) });
        Assert.Contains("\"cp_redirect_url\":\"print_inv.aspx\"", site.Html);
        await site.Get("pages/print_inv.aspx");
        Assert.StartsWith("%PDF", site.Html);

        await site.Get("pages/report_inv.aspx");
        await site.PostBack(InvList, "toolbar|Post", new() { [InvList] = Row(site, remarks) });
        // Posting a count from its list leads to the check page.
        Assert.EndsWith("/pages/add_inv_check.aspx", site.Url);
    }

    // A company whose first branch is not branch 0: the check opens on that branch's count.
    [Fact]
    public async Task The_check_opens_on_the_first_branch_of_a_company_of_its_own()
    {
        // Company 1300 has branch 1300 only, and user inv13 belongs to it with all_br 1, so the
        // check's first branch is 1300 rather than 0.
        Site.Sql(@"insert into companies (id,name) values (1300,'شركة الجرد') on conflict do nothing;
            insert into branches (id,comp_id,name) values (1300,1300,'فرع الجرد') on conflict do nothing;
            insert into users (name,password,comp_id,br_id,role_id,all_br) values ('inv13','inv13',1300,1300,0,1) on conflict do nothing");
        string item(string name) => Site.Sql($"insert into items(name,comp_id,o_br_id,unit_id,item_type_id) values('{Unique(name)}',1300,1300,0,0) returning id").Split('\n')[0];
        string a = item("أرز"), b = item("عدس");
        // The header and its lines go in one batch, and the lines attach to the highest id of
        // company 1300 in the table. The first output line is the header id, and every line costs
        // 2.
        string doc(string table, int tr_type, string lines) => Site.Sql($@"insert into {table}(id,tr_type,date_,amount,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id,r_user_id)
            select coalesce(max(id),0)+1+floor(random()*1000)::int,{tr_type},'2025-04-01',0,2,1,1,'',0,1300,0,1300,0,0 from {table} returning id;
            insert into {(table == "bills" ? "bill_transactions" : "bill_transactions2")}(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,unit_id,u_val,base_unit)
            select (select max(id) from {table} where comp_id=1300), i, 0, q, q, q, 2, 0, 0, 1, 0 from (values {lines}) l(i, q)").Split('\n')[0];
        // Booked in branch 1300: a 10 and b 5. The count then records a 8 and b 5.
        doc("bills", 2, $"({a},10),({b},5)");
        string count = doc("bills2", 7, $"({a},8),({b},5)");

        var site = await Open("pages/add_inv_check.aspx", "inv13");
        Assert.Matches($"<option value=\"{count}\" selected", site.Html);
        // For a, the row must show counted 8, booked 10 and a difference of 8 − 10 = −2; b,
        // counted equal to its booked stock, is not listed.
        Assert.Matches($"(?s)data-key=\"{a}\".*?>8<.*?>10<.*?>-2<", site.Html);
        Assert.DoesNotContain($"data-key=\"{b}\"", site.Html);
        // Callback "5" prepares the print, and the print page then answers with a PDF.
        await site.PostBack(Check + "ASPxCallbackPanel1", "5");
        Assert.StartsWith("%PDF", await site.Get("pages/print_inv_check.aspx"));
    }

    [Fact]
    public async Task The_check_compares_counted_with_booked_stock_up_to_the_count_prints_and_posts_behind_the_licence()
    {
        // The opening stock is a 10 at cost 2 and b 4 at cost 5.
        string a = NewItem(Unique("شعير"), 10, 2), b = NewItem(Unique("ذرة"), 4, 5);
        // booked: a 10 + 5 in (adjustment kind 2) before the count; a later outgoing adjustment is not counted
        NewDoc("bills", 4, "2025-03-01", 2, "in", (a, 5, 2));
        // This outgoing line is dated after the count, so the check must leave it out of a's
        // booked stock.
        NewDoc("bills", 4, "2025-12-01", 1, "out", (a, 1, 2));
        string count = NewDoc("bills2", 7, "2025-06-01", 0, Unique("جرد"), (a, 12, 0), (b, 6, 0));

        var site = await Open("pages/add_inv_check.aspx");
        // Callback "7" with branch 0 and the count as both ends of the range fills inv_check_v_0.
        // For a: counted 12, booked 10 + 5 = 15, difference −3, cost 2. For b: counted 6, booked
        // 4, difference 2, cost 5.
        await site.PostBack(Check + "ASPxCallbackPanel1", "7", new() { [Check + "br_name"] = "0", [Check + "f_bill_no"] = count, [Check + "t_bill_no"] = count });
        Assert.Equal($"{a}|12|15|-3|2,{b}|6|4|2|5",
            Site.Sql($"select string_agg(item_id||'|'||inv_qty::float||'|'||br_qty::float||'|'||diff_qty::float||'|'||item_cost::float,',' order by item_id) from inv_check_v_0 where item_id in ({a},{b})"));
        Assert.Contains("2025-06-01", site.Html);

        await site.PostBack(Check + "ASPxCallbackPanel1", "5", new() { [Check + "br_name"] = "0", [Check + "f_bill_no"] = count, [Check + "t_bill_no"] = count });
        Assert.Contains("\"cp_redirect_url\":\"print_inv_check.aspx\"", site.Html);
        await site.Get("pages/print_inv_check.aspx");
        Assert.StartsWith("%PDF", site.Html);

        await site.Get("pages/add_inv_check.aspx");
        // Callback "1" posts the differences; it ends on the contact page and writes no bill with
        // the differences remark for item a.
        await site.PostBack(Check + "ASPxCallbackPanel1", "1", new() { [Check + "br_name"] = "0", [Check + "f_bill_no"] = count, [Check + "t_bill_no"] = count });
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bills where remarks like 'ترحيل فوارق الجرد:%' and id in (select bill_id from bill_transactions where item_id={a})"));
    }
}
