/*
 * Tests the stock transfer and price offer screens over HTTP: the add_move and add_offer editors,
 * their lists, prints, exports and deletes, and the JSON page methods the editors call. Transfer
 * and OfferRows write documents straight into the database in the shape an editor's save writes.
 * The editors' own saves, unlicensed, end on contact_us and write nothing, as two tests check.
 * Line posts an editor grid row in batch mode, PageMethod calls page methods through Site's
 * private client, and Index turns a document id into the visible row index posted as the list's
 * focused row.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

// Stock transfers and price offers: the editors, lists and prints, through the running site (unlicensed: saves end on contact_us).
public class MovesOffersTests
{
    /// <summary>
    /// Prefixes of the editors' control names; grid, panel and field names are appended to them.
    /// </summary>
    const string Move = "ctl00$MainContent$move_edit1$", Offer = "ctl00$MainContent$offer_edit1$";
    const string MoveList = "ctl00$MainContent$move_list1$ASPxGridView1", OfferList = "ctl00$MainContent$offer_list1$ASPxGridView1";

    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Ids fall from 1,000,000 up to just under 2,000,000,000, inside int range and above small
    /// seeded ids; being random, ids from separate runs rarely meet.
    /// </summary>
    static int NewId() => Random.Shared.Next(1_000_000, 2_000_000_000);

    static async Task<Site> Open(string page)
    {
        var site = new Site();
        await site.SignIn();
        await site.Get(page);
        return site;
    }

    // A company of its own (1400), with no transfers or offers, and its administrator.
    const int Other = 1400;
    /// <summary>
    /// A static constructor runs once, before the class's first test. "on conflict do nothing" lets
    /// reruns leave the existing company, branch and user moves14 (all branches, role 0) in place.
    /// </summary>
    static MovesOffersTests() => Site.Sql($@"insert into companies (id,name) values ({Other},'شركة التحويلات') on conflict do nothing;
        insert into branches (id,comp_id,name) values ({Other},{Other},'فرع التحويلات') on conflict do nothing;
        insert into users (name,password,comp_id,br_id,role_id,all_br) values ('moves14','moves14',{Other},{Other},0,1) on conflict do nothing");

    // A branch of company 1; returns its id.
    static string Branch(string name) =>
        Site.Sql($"insert into branches(id,comp_id,name) values({NewId()},1,'{name}') returning id").Split('\n')[0];

    // An item with opening stock in a branch (base unit 0) and a second unit of 10; returns its id.
    static string Item(string name, string br, int qty, string e_date = "null")
    {
        // Opening stock is at cost 2, dated 2026-01-01. The barcode is the item's name, so a
        // lookup by that name works as a barcode search. e_date goes into the SQL as written, so
        // callers pass null or a quoted date.
        string id = Site.Sql($"insert into items(name,comp_id,o_br_id,o_qty,o_cost,o_date,e_date,unit_id,barcode,item_type_id) values('{name}',1,{br},{qty},2,'2026-01-01',{e_date},0,'{name}',0) returning id").Split('\n')[0];
        // The second unit is named after the item plus a suffix and is worth 10 base units, so 3
        // of it means 30.
        Site.Sql($"insert into units(name,code) values('{name}ك','x') returning id; insert into unit_item(item_id,unit_id,u_val) values({id},(select id from units where name='{name}ك'),10)");
        return id;
    }

    // Posts a new line of the editor's grid (batch mode), as the grid's save link does.
    static Task Line(Site site, string prefix, Dictionary<string, string> values)
    {
        string grid = prefix + "ASPxGridView1";
        // Each column is posted as grid$batch$new0$column, the fields of the first new row of a
        // batch edit.
        return site.PostBack(grid, "batchupdate", values.ToDictionary(v => grid + "$batch$new0$" + v.Key, v => v.Value));
    }

    static async Task<string> PageMethod(Site site, string page, string method, string json)
    {
        var http = (HttpClient)typeof(Site).GetField("http", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(site);
        // The URL is pages/page/method relative to the client's base, with a JSON body of the
        // method's arguments; the result comes back wrapped in "d".
        var r = await http.PostAsync("pages/" + page + "/" + method, new StringContent(json, Encoding.UTF8, "application/json"));
        // On failure the response body is shown as the assertion's message.
        Assert.True(r.IsSuccessStatusCode, await r.Content.ReadAsStringAsync());
        return await r.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// The key is put into the pattern unescaped; with no matching row the result is an empty
    /// string, posted as no focused row.
    /// </summary>
    static string Index(Site site, string key) => Regex.Match(site.Html, "data-vi=\"(\\d+)\" data-key=\"" + key + "\"").Groups[1].Value;

    // A transfer as the editor's save writes it: bills (tr_type 3) and its lines, the cost left null.
    static int Transfer(string from, string to, string remarks, params (string item, string unit, int qty, int u_val)[] lines)
    {
        // bill_no2 is the id modulo 100000, e.g. 1234567 gives 34567.
        int id = NewId();
        // A header of tr_type 3 from branch from (br_id) to branch to (to_br_id), with status '2'
        // and amount 0.
        Site.Sql($"insert into bills(id,tr_type,date_,amount,tran_status,to_br_id,bill_type,bill_no2,remarks,curr_id,br_id,bill_no,comp_id,user_id) values({id},3,'2026-12-01',0,'2',{to},0,{id % 100000},'{remarks}',0,{from},0,1,0)");
        foreach (var l in lines)
            Site.Sql($"insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit) values({id},{l.item},0,{l.qty},{l.qty},{l.qty},null,0,'',{l.unit},{l.u_val},0)");
        return id;
    }

    // An offer as the editor's save writes it: bills2 (tr_type 8) and bill_transactions2 with the base-unit price.
    static int OfferRows(string customer, params (string item, int qty, decimal base_price, decimal t_val, decimal d_val)[] lines)
    {
        int id = NewId();
        // The header's d_amount and tax_amount are the sums of the lines' d_val and t_val. The
        // customer's name goes in param2 with cus_id null.
        Site.Sql($"insert into bills2(id,tr_type,date_,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,param2) values({id},8,'2026-12-02',0,1,{lines.Sum(l => l.d_val)},{lines.Sum(l => l.t_val)},null,'2',0,{id % 100000},'',0,0,-3,0,0,1,0,'{customer}')");
        foreach (var l in lines)
            Site.Sql($"insert into bill_transactions2(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val) values({id},{l.item},0,{l.qty},{l.qty},{l.qty},{l.base_price},0,'',0,1,0,1,{l.t_val},1,{l.d_val})");
        return id;
    }

    [Fact]
    public async Task The_transfer_editor_adds_lines_refuses_one_without_a_quantity_and_its_save_ends_on_contact_us()
    {
        string a = Unique("سكر"), b = Unique("أرز"), br = Branch(Unique("فرع"));
        string ia = Item(a, "0", 100), ib = Item(b, "0", 50);
        var site = await Open("pages/add_move.aspx?id=0");
        // The page must set its page-method path, which the PageMethod calls against add_move.aspx
        // rely on.
        Assert.Contains("PageMethods.set_path(\"/pages/add_move.aspx\")", site.Html);

        // The first line takes the second unit of item a by name, quantity 2. Then a line for item
        // b without a quantity must be refused with *Required before the full one is posted.
        await Line(site, Move, new() { ["item_id"] = ia, ["unit_id"] = a + "ك", ["qty"] = "2" });
        await Line(site, Move, new() { ["item_id"] = ib, ["unit_id"] = "حبة" });
        Assert.Contains("*Required", site.Html);
        await Line(site, Move, new() { ["item_id"] = ib, ["unit_id"] = "حبة", ["qty"] = "5" });
        // The session is found through item a's line. Ordered by no_, the lines must be a with 2
        // of value 10, then b with 5 of value 1.
        string session = Site.Sql($"select session_id from items_temp where item_id={ia} limit 1");
        Assert.Equal($"{ia}:2:10,{ib}:5:1", Site.Sql($"select string_agg(item_id||':'||qty::int||':'||u_val::int, ',' order by no_) from items_temp where session_id='{session}'"));

        // a line ticked for deletion goes at the next save of the lines
        string key = Site.Sql($"select no_ from items_temp where session_id='{session}' and item_id={ib}");
        // The batch delete field carries the line's no_; after it only item a's line remains.
        await site.PostBack(Move + "ASPxGridView1", "batchupdate", new() { [Move + "ASPxGridView1$batch$delete"] = key });
        Assert.Equal("1", Site.Sql($"select count(*) from items_temp where session_id='{session}'"));

        // Argument 1 with the destination branch saves the transfer; unlicensed, it ends on
        // contact_us and no bill to that branch exists.
        await site.PostBack(Move + "ASPxCallbackPanel1", "1", new() { [Move + "to_br_name"] = br });
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bills where to_br_id={br}"));
    }

    [Fact]
    public async Task The_page_methods_find_an_item_by_barcode_and_give_its_units_expiry_dates_and_stock_without_the_edited_transfer()
    {
        string a = Unique("حليب"), br = Branch(Unique("فرع"));
        string ia = Item(a, "0", 100, "'2027-03-01'");
        // The transfer moves 3 units of value 10, 30 base units, from branch 0 to the new branch.
        int moved = Transfer("0", br, "", (ia, Site.Sql($"select id from units where name='{a}ك'"), 3, 10));
        var site = await Open("pages/add_move.aspx?id=0");

        // Looked up by its name (also its barcode), the item must come back as its id, name and
        // base unit name; an unknown name gives null.
        Assert.Equal($"{{\"d\":[\"{ia}\",\"{a}\",\"حبة\"]}}", await PageMethod(site, "add_move.aspx", "ProcessRequest_item_id", $"{{\"item_name_\":\"{a}\"}}"));
        Assert.Equal($"{{\"d\":null}}", await PageMethod(site, "add_move.aspx", "ProcessRequest_item_id", "{\"item_name_\":\"" + Unique("لا يوجد") + "\"}"));
        // The units come back in the order base unit, then the second unit.
        Assert.Equal($"{{\"d\":[\"حبة\",\"{a}ك\"]}}", await PageMethod(site, "add_move.aspx", "ProcessRequest_units", $"{{\"item_id_\":{ia}}}"));
        // The expiry date is held by branch 0's stock only; for the destination branch the list is
        // empty.
        Assert.Equal("{\"d\":[\"2027-03-01\"]}", await PageMethod(site, "add_move.aspx", "ProcessRequest_end_date", $"{{\"br_id_\":0,\"item_id_\":{ia}}}"));
        Assert.Equal("{\"d\":[]}", await PageMethod(site, "add_move.aspx", "ProcessRequest_end_date", $"{{\"br_id_\":{br},\"item_id_\":{ia}}}"));

        // the stock (in cartons of 10) of the source branch, ready once the page is loaded: 100 - 30 transferred; 100 while that transfer is the one edited
        string qty = "{\"item_id_\":\"" + ia + "\",\"unit_name_\":\"" + a + "ك\",\"curr_name_\":\"0\",\"tr_type_\":\"3\",\"is_back_\":false,\"branch_id_\":\"0\",\"item_date_\":\"\",\"end_date_flag\":false}";
        Assert.StartsWith("{\"d\":[\"0\",\"7\",\"7\",", await PageMethod(site, "add_move.aspx", "ProcessRequest_qty", qty));

        site = await Open("pages/report_move.aspx");
        await site.PostBack(MoveList, "toolbar|Edit", new() { [MoveList] = Index(site, moved.ToString()) });
        // After Edit from the list, the same request, unchanged, must answer 10.
        Assert.StartsWith("{\"d\":[\"0\",\"10\",\"10\",", await PageMethod(site, "add_move.aspx", "ProcessRequest_qty", qty));
    }

    [Fact]
    public async Task Reopening_a_transfer_deleted_meanwhile_may_fail_that_page_but_not_the_site()
    {
        // A transfer with a single line of 1 in the base unit.
        int id = Transfer("0", Branch(Unique("فرع")), "", (Item(Unique("بن"), "0", 5), "0", 1, 1));
        var site = await Open("pages/report_move.aspx");
        await site.PostBack(MoveList, "toolbar|Edit", new() { [MoveList] = Index(site, id.ToString()) });
        Site.Sql($"delete from bill_transactions where bill_id={id}; delete from bills where id={id}");
        try { await site.Get("pages/add_move.aspx"); } catch (Xunit.Sdk.XunitException) { } // its header is gone, so no branch for the stock: this page may fail
        // Opening the list again must still work after the one page that may have failed.
        await Open("pages/report_move.aspx");
    }

    [Fact]
    public async Task A_line_with_an_unknown_item_is_refused_and_opens_the_new_item_form_whose_item_gets_the_base_unit()
    {
        string name = Unique("قهوة");
        var site = await Open("pages/add_move.aspx?id=0");
        // The item column gets a name that matches no item, instead of an id.
        await Line(site, Move, new() { ["item_id"] = name, ["unit_id"] = "حبة", ["qty"] = "1" });
        // The name is HtmlEncoded as the page shows it; cpAddAccount true is the client's cue to
        // offer the new item form.
        Assert.Contains(WebUtility.HtmlEncode(name) + ":Not found", site.Html);
        Assert.Contains("\"cpAddAccount\":true", site.Html);

        // Posting the unknown name as the panel's argument must show the add_item popup.
        await site.PostBack(Move + "ASPxCallbackPanel1", name);
        Assert.Matches("add_item_ASPxPopupControl2\" class=\"dxpc\">", site.Html);
        // Argument 1 with the name and parent 0 creates the item; it must get exactly one unit
        // row, the base unit.
        await site.PostBack(Move + "add_item$ASPxCallbackPanel2", "1", new() { [Move + "add_item$acc_name_add"] = name, [Move + "add_item$acc_parent_add"] = "0" });
        Assert.Equal("حبة", Site.Sql($"select u.name from items i join unit_item x on x.item_id=i.id join units u on u.id=x.unit_id where i.name='{name}'"));
    }

    [Fact]
    public async Task The_transfer_list_opens_prints_exports_and_deletes_a_transfer()
    {
        string a = Unique("زيت"), b = Unique("ملح"), br = Branch(Unique("فرع")), remarks = Unique("تحويل");
        string ia = Item(a, "0", 10), ib = Item(b, "0", 10);
        int id = Transfer("0", br, remarks, (ia, "0", 2, 1), (ib, "0", 3, 1));
        var site = await Open("pages/report_move.aspx");
        Assert.Contains(remarks, site.Html);

        // Edit with the transfer's row focused must open add_move showing its remarks, its
        // destination branch selected, and both items.
        await site.PostBack(MoveList, "toolbar|Edit", new() { [MoveList] = Index(site, id.ToString()) });
        Assert.EndsWith("/pages/add_move.aspx", site.Url);
        Assert.Contains($"value=\"{remarks}\"", site.Html);
        Assert.Matches($"<option value=\"{br}\" selected=\"selected\">", site.Html);
        Assert.Contains(a, site.Html);
        Assert.Contains(b, site.Html);

        site = await Open("pages/report_move.aspx");
        // Print only returns cp_redirect_url for the client; the following Get of print_move.aspx
        // must be a PDF.
        await site.PostBack(MoveList, "toolbar|Print", new() { [MoveList] = Index(site, id.ToString()) });
        Assert.Contains("\"cp_redirect_url\":\"print_move.aspx\"", site.Html);
        await site.Get("pages/print_move.aspx");
        Assert.StartsWith("%PDF", site.Html);

        site = await Open("pages/report_move.aspx");
        // Export needs no focused row; an .xlsx is a zip, so the body starts with "PK".
        await site.PostBack(MoveList, "toolbar|ExportToXLSX");
        Assert.StartsWith("PK", site.Html);

        site = await Open("pages/report_move.aspx");
        // Deleting by key must remove both the header and its lines, giving "0|0".
        await site.PostBack(MoveList, "delete|" + id);
        Assert.Equal("0|0", Site.Sql($"select (select count(*) from bills where id={id})||'|'||(select count(*) from bill_transactions where bill_id={id})"));
    }

    // The lists of a company with no documents yet.
    [Theory]
    [InlineData("pages/report_move.aspx", MoveList)]
    [InlineData("pages/report_offer.aspx", OfferList)]
    [InlineData("pages/report_adj.aspx", "ctl00$MainContent$adj_list1$ASPxGridView1")]
    [InlineData("pages/report_docs.aspx", "ctl00$MainContent$docs_list1$ASPxGridView1")]
    [InlineData("pages/report_bills.aspx?t=1", "ctl00$MainContent$bills_list1$ASPxGridView1")]
    public async Task Edit_and_print_on_an_empty_list_do_nothing(string page, string list)
    {
        var site = new Site();
        await site.SignIn("moves14", "moves14");
        // The page is loaded again before each command so every callback starts from a fresh list.
        // Each must stay on the same page without a callbackError.
        foreach (string item in new[] { "Edit", "Print" })
        {
            await site.Get(page);
            await site.PostBack(list, "toolbar|" + item);
            Assert.EndsWith("/" + page, site.Url);
            Assert.DoesNotContain("\"callbackError\"", site.Html);
        }
    }

    [Fact]
    public async Task The_lines_of_a_transfer_or_offer_opened_before_signing_in_to_another_company_are_not_loaded_there()
    {
        string a = Unique("تمر"), ia = Item(a, "0", 10);
        // An offer and a transfer in company 1, both holding item a.
        int offered = OfferRows(Unique("عميل"), (ia, 1, 5, 0, 0)), moved = Transfer("0", Branch(Unique("فرع")), "", (ia, "0", 2, 1));
        var site = await Open("pages/report_offer.aspx");
        // Opened in company 1, both editors must show item a's line.
        await site.PostBack(OfferList, "toolbar|Edit", new() { [OfferList] = Index(site, offered.ToString()) });
        Assert.Contains(a, site.Html);
        await site.Get("pages/report_move.aspx");
        await site.PostBack(MoveList, "toolbar|Edit", new() { [MoveList] = Index(site, moved.ToString()) });
        Assert.Contains(a, site.Html);

        // The same Site signs in again as moves14 of company 1400; neither editor may then show
        // item a.
        await site.SignIn("moves14", "moves14");
        Assert.DoesNotContain(a, await site.Get("pages/add_move.aspx"));
        Assert.DoesNotContain(a, await site.Get("pages/add_offer.aspx"));
    }

    [Fact]
    public async Task The_offer_editor_prices_taxes_and_discounts_its_lines_and_its_save_ends_on_contact_us()
    {
        string a = Unique("عصير"), b = Unique("ماء");
        string ia = Item(a, "0", 0), ib = Item(b, "0", 0);
        Site.Sql($"insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id) values({ia},0,7,'2026-01-01',0)");
        var site = await Open("pages/add_offer.aspx");
        // A price of 7 per base unit must come back as 70 for the second unit of 10.
        Assert.Equal("{\"d\":[\"70\",\"0\"]}", await PageMethod(site, "add_offer.aspx", "ProcessRequest_qty",
            "{\"item_id_\":\"" + ia + "\",\"unit_name_\":\"" + a + "ك\",\"curr_name_\":\"0\",\"tr_type_\":\"8\",\"is_back_\":false,\"branch_id_\":\"0\",\"b_tr_id\":\"0\"}"));

        // Only item a's line carries tax_id 1, so it is the only taxed line.
        await Line(site, Offer, new() { ["item_id"] = ia, ["unit_id"] = a + "ك", ["qty"] = "2", ["item_price"] = "70", ["tax_id"] = "1" });
        // A line without a price must be refused with *Required before the priced one is posted.
        await Line(site, Offer, new() { ["item_id"] = ib, ["unit_id"] = "حبة", ["qty"] = "3" });
        Assert.Contains("*Required", site.Html);
        await Line(site, Offer, new() { ["item_id"] = ib, ["unit_id"] = "حبة", ["qty"] = "3", ["item_price"] = "12" });
        // 2 × 70 = 140 plus 3 × 12 = 36 gives 176; the tax of 21 is 15% of the taxed 140, and 176
        // + 21 = 197.
        Assert.Contains("الإجمالي= 176\nالضريبة=   21\nالصافي  =  197", site.Html);

        // 10% off each line; then 20 split over the two lines
        await site.PostBack(Offer + "ASPxCallbackPanel1", "2", new() { [Offer + "discount"] = "10", [Offer + "discount_type"] = "0" });
        // 10% of each line is 14 + 3.6 = 17.6, shown as 18; 197 − 17.6 = 179.4, shown as 179.
        Assert.Contains("الخصم   =  18\nالصافي  =  179", site.Html);
        await site.PostBack(Offer + "ASPxCallbackPanel1", "2", new() { [Offer + "discount"] = "20", [Offer + "discount_type"] = "1" });
        // An amount of 20 taken off the whole offer: 197 − 20 = 177.
        Assert.Contains("الخصم   =  20\nالصافي  =  177", site.Html);

        // Argument 1 saves; unlicensed, it ends on contact_us and no offer line for item a is
        // written.
        await site.PostBack(Offer + "ASPxCallbackPanel1", "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bill_transactions2 where item_id={ia}"));
    }

    [Fact]
    public async Task The_offer_list_opens_prints_and_deletes_an_offer()
    {
        string a = Unique("خبز"), b = Unique("جبن"), customer = Unique("عميل");
        string ia = Item(a, "0", 0), ib = Item(b, "0", 0);
        // Item a: 2 × 5 = 10 with tax 1.5; item b: 1 × 20 = 20 with tax 3 and discount 2.
        int id = OfferRows(customer, (ia, 2, 5, 1.5m, 0), (ib, 1, 20, 3, 2));
        var site = await Open("pages/report_offer.aspx");
        Assert.Contains(customer, site.Html);

        await site.PostBack(OfferList, "toolbar|Edit", new() { [OfferList] = Index(site, id.ToString()) });
        Assert.EndsWith("/pages/add_offer.aspx", site.Url);
        // The editor must show the offer's number, the id modulo 100000 as OfferRows stored it.
        Assert.Contains($"value=\"{id % 100000}\"", site.Html);
        // 10 + 20 = 30; tax 1.5 + 3 = 4.5; discount 2; net 30 + 4.5 − 2 = 32.5.
        Assert.Contains("الإجمالي= 30\nالضريبة=   4.5\nالخصم   =  2\nالصافي  =  32.5", site.Html);

        site = await Open("pages/report_offer.aspx");
        // Print returns cp_redirect_url, and the Get of print_offer.aspx that follows must be a
        // PDF.
        await site.PostBack(OfferList, "toolbar|Print", new() { [OfferList] = Index(site, id.ToString()) });
        Assert.Contains("\"cp_redirect_url\":\"print_offer.aspx\"", site.Html);
        await site.Get("pages/print_offer.aspx");
        Assert.StartsWith("%PDF", site.Html);

        site = await Open("pages/report_offer.aspx");
        // Deleting by key must remove the offer's header and its lines, giving "0|0".
        await site.PostBack(OfferList, "delete|" + id);
        Assert.Equal("0|0", Site.Sql($"select (select count(*) from bills2 where id={id})||'|'||(select count(*) from bill_transactions2 where bill_id={id})"));
    }
}
