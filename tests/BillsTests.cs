/*
 * Drives the bills pages through a signed-in `Site` and checks the results in the database, the
 * returned HTML and written files. Helpers seed rows directly with SQL: `NewItem` creates an item
 * with a 12-piece box unit, and `NewBill` creates a two-line bill whose totals are 80, with tax 9,
 * discount 5 and net 84. Each test opens a page, posts grid or callback requests, and reads
 * `items_temp`, `bills` or `thr_bills` back. Tests that change a `sys_conf` value use `Setting` to
 * save the old value and restore it in `finally`, so later tests see the original setting.
 */
using System.Net;
using System.Text.RegularExpressions;

// Sales and purchase bills through the site: the editor's lines, the list, the A4 print, the receipt, the thermal JSON, VAT mode.
// Bills are written straight into bills / bill_transactions (saving one needs a licence). The tests that change print or VAT
// settings (sys_conf 10, 18) are in this one class, so they run one after another, and each puts the setting back.
// Mono fills its list of printers once, unguarded: the classes whose pages reach the printers run one after another.
[Collection("printers")]
public class BillsTests
{
    /// <summary>
    /// Prefix of the bill editor's control names; every posted field and callback target is built
    /// from it.
    /// </summary>
    const string Editor = "ctl00$MainContent$bill_edit1$";
    const string Lines = Editor + "ASPxGridView1";
    const string List = "ctl00$MainContent$bills_list1$ASPxGridView1";
    /// <summary>
    /// Shared by all tests for bill ids; `Random` is not thread-safe, so `NewBill` locks it.
    /// </summary>
    static readonly Random random = new Random();

    /// <summary>
    /// Eight hex characters of a new GUID keep item and remark names distinct across runs, so
    /// lookups by name or content find only this test's rows.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];

    static async Task<Site> Open(string page)
    {
        var site = new Site();
        await site.SignIn();
        await site.Get(page);
        return site;
    }

    // An item with its base unit 0 (حبة) and a box of 12 of it; returns its id.
    static string NewItem(string name, string opening = "0")
    {
        // `Sql` returns the query's output as text, and the first line holds the returned id.
        // `o_cost` 2 is the opening cost per piece, which later tests scale by 12 for a box.
        string id = Site.Sql($"insert into items(name,comp_id,o_br_id,unit_id,item_type_id,o_qty,o_cost,o_date) values('{name}',1,0,0,0,{opening},2,'2026-01-01') returning id").Split('\n')[0];
        // The box unit is inserted only if no unit with that name exists, so repeated calls share
        // one unit and add only this item's link with `u_val` 12.
        Site.Sql($"insert into units(name,code) values('علبة12','B12') on conflict (name) do nothing; insert into unit_item(item_id,unit_id,u_val) select {id},id,12 from units where name='علبة12'");
        return id;
    }

    // A bill as the editor's save writes it, with a line of 2 boxes at 30 (taxed 15%) and one of 4 pieces at 5; returns its id.
    static string NewBill(int tr_type, string item1, string item2, string remarks)
    {
        int id;
        // The id range starts at 100000, so `id % 100000` in `bill_no2` is a five-digit-or-shorter
        // number that differs from the id itself.
        lock (random) id = random.Next(100000, int.MaxValue);
        // Purchases store the line price as cost and sales store it as selling price; the other
        // price column is left unset.
        string price = tr_type == 2 ? "cost_price" : "sls_u_price";
        // Header totals match the lines: 2 boxes × 12 pieces × 2.5 = 60, plus 4 pieces × 5 = 20,
        // gives 80; then 80 + tax 9 − discount 5 = amount 84.
        Site.Sql($@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,
            cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,time_) values({id},{tr_type},'2026-12-01','2026-12-01',84,1,5,9,null,2,1,{id % 100000},'{remarks}',0,0,-3,0,0,1,0,0,'','10:11:12');
            insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,{price},curr_id,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id)
            values({id},{item1},0,2,2,2,2.5,0,(select id from units where name='علبة12'),12,0,1,9,1,0,1),({id},{item2},0,4,4,4,5,0,0,1,0,-1,0,1,0,null)");
        return id.ToString();
    }

    /// <summary>
    /// Fields for one row added in batch mode under the grid's `new0` key. `tax_id` -1 is the value
    /// `NewBill` also gives its untaxed line.
    /// </summary>
    static Dictionary<string, string> Line(string item, string unit, string qty, string price) => new()
    {
        [Lines + "$batch$new0$item_id"] = item, [Lines + "$batch$new0$unit_id"] = unit, [Lines + "$batch$new0$qty"] = qty,
        [Lines + "$batch$new0$item_price"] = price, [Lines + "$batch$new0$tax_id"] = "-1",
    };

    // The list's row of a bill: its visible index, turning the pages until it is shown.
    static async Task<string> Row(Site site, string id)
    {
        // Each failed match posts a page change to the next page, giving up after 50 pages with an
        // exception.
        for (int page = 0; page < 50; page++)
        {
            // The id is inserted into the pattern as it stands; it is all digits, so it needs no
            // escaping.
            var m = Regex.Match(site.Html, "data-vi=\"(\\d+)\" data-key=\"" + id + "\"");
            if (m.Success) return m.Groups[1].Value;
            await site.PostBack(List, "page|" + (page + 1));
        }
        throw new Exception("no row for bill " + id);
    }

    /// <summary>
    /// Returns the previous value so the caller can put it back in `finally`; the new value is
    /// written whether or not the row changed.
    /// </summary>
    static string Setting(int id, string value)
    {
        string old = Site.Sql($"select value_ from sys_conf where id={id}");
        Site.Sql($"update sys_conf set value_='{value}' where id={id}");
        return old;
    }

    [Fact]
    public async Task A_purchase_bill_takes_lines_in_any_unit_drops_a_deleted_one_and_its_save_asks_for_the_licence()
    {
        string a = NewItem(Unique("سكر")), b = NewItem(Unique("رز"));
        var site = await Open("pages/add_bill.aspx?t=2");
        Assert.Contains("فاتورة شراء", site.Html);
        // 30 per box is stored as 30 / 12 = 2.5 per piece, which the next query multiplies back by
        // `u_val` to get 30.00.
        await site.PostBack(Lines, "batchupdate", Line(a, "علبة12", "2", "30"));
        await site.PostBack(Lines, "batchupdate", Line(b, "حبة", "4", "5"));
        // Both lines share the editor's session, found through the first item's row.
        string session = Site.Sql($"select session_id from items_temp where item_id={a}");
        Assert.Equal($"{a}:2:30.00,{b}:4:5.00", Site.Sql($"select string_agg(item_id||':'||qty::int||':'||round(price*u_val,2),',' order by no_) from items_temp where session_id='{session}'"));
        // the base price is kept per piece; the totals under the grid
        Assert.Equal("2.5000", Site.Sql($"select round(price,4) from items_temp where item_id={a}"));
        // 2 × 30 + 4 × 5 = 80, with no tax or discount, so the net equals the total.
        Assert.Matches("الإجمالي= 80[\\s\\S]*الصافي  =  80", site.Html);

        // The grid keys its rows by `no_`, so the delete request names the row by that value.
        string key = Site.Sql($"select no_ from items_temp where item_id={b}");
        await site.PostBack(Lines, "batchupdate", new() { [Lines + "$batch$delete"] = key });
        Assert.Equal("0", Site.Sql($"select count(*) from items_temp where item_id={b}"));

        // The save request ends on the contact page, and no `bill_transactions` row exists for the
        // item afterwards.
        await site.PostBack(Editor + "ASPxCallbackPanel1", "1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("0", Site.Sql($"select count(*) from bill_transactions where item_id={a}"));
    }

    [Fact]
    public async Task A_line_is_edited_while_the_remarks_hold_a_brace()
    {
        string a = NewItem(Unique("خل"));
        var site = await Open("pages/add_bill.aspx?t=2");
        await site.PostBack(Lines, "batchupdate", Line(a, "حبة", "2", "5"));
        string key = Site.Sql($"select no_ from items_temp where item_id={a}");
        // The quantity edit targets the existing row by its key and carries remarks containing
        // braces in the same request.
        await site.PostBack(Lines, "batchupdate", new() { [Lines + $"$batch${key}$qty"] = "3", [Editor + "remarks"] = "خصم {10%}" });
        Assert.Equal("3", Site.Sql($"select qty::int from items_temp where item_id={a}"));
    }

    [Fact]
    public async Task A_line_added_with_the_branch_cleared_fails_that_request_and_the_site_stays_up()
    {
        var site = await Open("pages/add_bill.aspx?t=2");
        var fields = Line(NewItem(Unique("بن")), "حبة", "1", "5");
        // Clearing the branch name makes the batch update fail; the next request checks that the
        // page still renders.
        fields[Editor + "br_name"] = "";
        await site.PostBack(Lines, "batchupdate", fields);
        await site.Get("pages/add_bill.aspx?t=2");
        Assert.Contains("فاتورة شراء", site.Html);
    }

    [Fact]
    public async Task A_sale_line_past_the_stock_below_the_cost_or_without_an_item_is_refused_with_its_message()
    {
        // Opening stock of 24 pieces is 2 boxes, and the opening cost of 2 a piece is 24 a box.
        string a = NewItem(Unique("شاي"), "24");
        var site = await Open("pages/add_bill.aspx?t=1");
        Assert.Contains("فاتورة بيع", site.Html);
        // 3 boxes need 36 pieces against 24 in stock, so the message reports 2 boxes available.
        await site.PostBack(Lines, "batchupdate", Line(a, "علبة12", "3", "100"));
        Assert.Contains("الكمية المتاحة : 2", site.Html);
        // 10 per box is below the box cost of 2 × 12 = 24.
        await site.PostBack(Lines, "batchupdate", Line(a, "علبة12", "1", "10"));
        Assert.Contains("سعر التكلفة : 24", site.Html);
        await site.PostBack(Lines, "batchupdate", Line("", "حبة", "1", "10"));
        Assert.Contains("*Required", site.Html);
        Assert.Equal("0", Site.Sql($"select count(*) from items_temp where item_id={a}"));
        // within the stock and above the cost the line is taken
        await site.PostBack(Lines, "batchupdate", Line(a, "علبة12", "2", "40"));
        Assert.Equal("1", Site.Sql($"select count(*) from items_temp where item_id={a} and qty=2"));
    }

    [Fact]
    public async Task A_sale_line_naming_no_known_item_is_refused_as_not_found()
    {
        string name = Unique("صنف مجهول");
        var site = await Open("pages/add_bill.aspx?t=1");
        await site.PostBack(Lines, "batchupdate", Line(name, "حبة", "1", "10"));
        Assert.Contains(name + ":Not found", site.Html);
    }

    /// <summary>
    /// A popup counts as shown when its div carries the `dxpc` class and the attribute after it
    /// does not begin with `display:none`.
    /// </summary>
    static bool Shown(Site site, string popup) => Regex.IsMatch(site.Html, "id=\"ctl00_MainContent_bill_edit1_" + popup + "\" class=\"dxpc\"(?! style=\"display:none)");

    [Fact]
    public async Task A_name_not_known_opens_the_new_item_or_new_account_popup_and_a_currency_without_rate_asks_for_it()
    {
        string item = Unique("عصير"), account = Unique("عميل"), curr = Unique("عملة");
        // The new currency gets no rate row, so choosing it triggers the rate popup.
        string id = Site.Sql($"insert into currency(name,code_name) values('{curr}','XX') returning id").Split('\n')[0];
        var site = await Open("pages/add_bill.aspx?t=1");
        await site.PostBack(Editor + "ASPxCallbackPanel1", item);
        Assert.True(Shown(site, "add_item_ASPxPopupControl2"));
        Assert.Contains($"value=\"{item}\"", site.Html);

        await site.PostBack(Editor + "ASPxCallbackPanel1", "1", new() { [Editor + "ASPxRadioButtonList2"] = "2", [Editor + "cus_name"] = account });
        Assert.True(Shown(site, "add_account_ASPxPopupControl2"));
        Assert.Contains($"value=\"{account}\"", site.Html);

        await site.PostBack(Editor + "ASPxCallbackPanel1", "1", new() { [Editor + "ASPxRadioButtonList2"] = "1", [Editor + "curr"] = id });
        Assert.True(Shown(site, "add_curr_price_ASPxPopupControl_add_curr"));
        Assert.Contains($"value=\"{curr}\"", site.Html);
    }

    [Fact]
    public async Task An_item_chosen_on_a_new_line_lists_its_units_and_a_unit_brings_its_price()
    {
        string a = NewItem(Unique("قهوة"));
        Site.Sql($"insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id) values({a},0,1.5,current_date,0)");
        var site = await Open("pages/add_bill.aspx?t=1");
        // The unit combo's filter callback reads the chosen item from `h_item_id`, which is JSON
        // with a `cbVal` key.
        await site.PostBack(Editor + "cmb_unit", "filter|", new() { [Editor + "h_item_id"] = $"{{\"cbVal\":\"{a}\"}}" });
        var units = Regex.Match(site.Html, "id=\"ctl00_MainContent_bill_edit1_cmb_unit_I\"[\\s\\S]*?</select>").Value;
        Assert.Equal(new[] { "حبة", "علبة12" }, Regex.Matches(units, "<option value=\"([^\"]+)\"").Select(m => m.Groups[1].Value));
        var fields = Line(a, "علبة12", "", "");
        // `hf` carries the row, item and unit being priced; the sale price 1.5 a piece × 12 gives
        // 18 for a box.
        fields[Editor + "hf"] = $"{{\"cpVal\":\"-1|{a}|علبة12\"}}";
        fields[Editor + "h_item_id"] = "{\"cbVal\":\"-1\"}";
        await site.PostBack(Editor + "cmb_unit", "filter|علبة12", fields);
        Assert.Contains("\"cpPrice\":18", site.Html);

        // a purchase line: the opening cost (2 a piece), then the cost of the last purchase (2.5 a piece)
        site = await Open("pages/add_bill.aspx?t=2");
        // Before any purchase, the price falls back to the opening cost: 2 × 12 = 24.
        await site.PostBack(Editor + "cmb_unit", "filter|علبة12", fields);
        Assert.Contains("\"cpPrice\":24", site.Html);
        // This purchase line costs 2.5 a piece, so the box price becomes 2.5 × 12 = 30.
        NewBill(2, a, NewItem(Unique("هيل")), Unique("شراء"));
        await site.PostBack(Editor + "cmb_unit", "filter|علبة12", fields);
        Assert.Contains("\"cpPrice\":30", site.Html);
    }

    [Fact]
    public async Task A_return_keeps_its_source_bill_when_a_unit_is_picked()
    {
        // Both items open with 24 pieces, and the sale then takes 2 boxes (24 pieces) of the first
        // one.
        string a = NewItem(Unique("أرز"), "24"), id = NewBill(1, a, NewItem(Unique("ذرة"), "24"), Unique("بيع"));
        var site = await Open("pages/report_bills.aspx?t=1");
        await site.PostBack(List, "toolbar|Edit", new() { [List] = await Row(site, id) });
        var back = new Dictionary<string, string> { [Editor + "chk_is_back"] = "1" };
        // The callback marks the bill being edited as a return before the unit pick and the lines
        // are posted.
        await site.PostBack(Editor + "ASPxCallbackPanel1", "6", back);
        var fields = Line(a, "علبة12", "", "");
        fields[Editor + "hf"] = $"{{\"cpVal\":\"-1|{a}|علبة12\"}}";
        fields[Editor + "h_item_id"] = "{\"cbVal\":\"-1\"}";
        fields[Editor + "chk_is_back"] = "1";
        await site.PostBack(Editor + "cmb_unit", "filter|علبة12", fields);
        // the return's stock check leaves out its source sale (2 boxes), also when the stock is read again after the unit's pick
        var line = Line(a, "علبة12", "2", "30");
        line[Editor + "chk_is_back"] = "1";
        await site.PostBack(Lines, "batchupdate", line);
        // Posting the same line twice checks the stock again after the first line is taken; with
        // the source sale left out, 2 boxes stay available.
        await site.PostBack(Lines, "batchupdate", line);
        Assert.DoesNotContain("الكمية المتاحة", site.Html);
    }

    [Fact]
    public async Task The_list_shows_its_type_opens_a_bill_with_its_header_and_lines_and_deletes_one()
    {
        string a = NewItem(Unique("عدس")), b = NewItem(Unique("فول"));
        string remark = Unique("شراء"), sale = NewBill(1, a, b, Unique("بيع")), purchase = NewBill(2, a, b, remark);
        var site = await Open("pages/report_bills.aspx?t=2");
        Assert.Contains("إضافة فاتورة شراء", site.Html);
        // The purchase list filters by type, so the sale is not on it.
        Assert.DoesNotContain($"data-key=\"{sale}\"", site.Html);
        await site.PostBack(List, "toolbar|Edit", new() { [List] = await Row(site, purchase) });
        Assert.EndsWith("/pages/add_bill.aspx?t=2", site.Url);
        Assert.Contains(remark, site.Html);
        Assert.Contains($"value=\"{purchase}\"", site.Html);
        Assert.Matches("الإجمالي= 80[\\s\\S]*الضريبة=   9[\\s\\S]*الخصم   =  5[\\s\\S]*الصافي  =  84", site.Html);
        // deleting it from the editor asks for the licence too, and leaves it
        await site.PostBack(Editor + "ASPxCallbackPanel1", "-1");
        Assert.EndsWith("/pages/contact_us.aspx", site.Url);
        Assert.Equal("1", Site.Sql($"select count(*) from bills where id={purchase}"));

        site = await Open("pages/report_bills.aspx?t=2");
        await site.PostBack(List, "toolbar|Delete", new() { [List] = await Row(site, purchase) });
        // Deleting from the list removes the header and its two lines.
        Assert.Equal("0|0", Site.Sql($"select (select count(*) from bills where id={purchase})||'|'||(select count(*) from bill_transactions where bill_id={purchase})"));

        site = await Open("pages/report_bills.aspx?t=1");
        await site.PostBack(List, "toolbar|ExportToPDF");
        // A PDF response starts with the `%PDF` header.
        Assert.StartsWith("%PDF", site.Html);
    }

    // A user (not of the manager's role) whose role has the rights 1 to `rights` on sales, signed in.
    static async Task<Site> SignIn(string user, int rights)
    {
        // The role gets rights only while it has none, and the user is created only once, so
        // reruns reuse both rows with their first rights.
        Site.Sql($"insert into roles(name) select '{user}' where not exists (select 1 from roles where name='{user}');" +
            $"insert into role_privilege select r.id, p.id from roles r, page_privilege p where r.name='{user}' and p.page_id=15 and p.priv_id<={rights}" +
            " and not exists (select 1 from role_privilege x where x.role_id=r.id);" +
            $"insert into users(name,password,comp_id,br_id,role_id) select '{user}','{user}',1,0,(select id from roles where name='{user}') where not exists (select 1 from users where name='{user}')");
        var site = new Site();
        await site.SignIn(user, user);
        return site;
    }

    /// <summary>
    /// Gives "bills|lines" counts; "1|2" means the header and both lines are still there.
    /// </summary>
    static string Kept(string id) => Site.Sql($"select (select count(*) from bills where id={id})||'|'||(select count(*) from bill_transactions where bill_id={id})");

    [Fact]
    public async Task A_user_without_the_delete_right_deletes_no_bill_from_the_list()
    {
        var site = await SignIn("bills_viewer", 3);
        string id = NewBill(1, NewItem(Unique("لوز")), NewItem(Unique("جوز")), Unique("بيع"));
        // Making the viewer the bill's owner means a refused delete is due to the missing right,
        // not to ownership.
        Site.Sql($"update bills set r_user_id=(select id from users where name='bills_viewer') where id={id}");
        await site.Get("pages/report_bills.aspx?t=1");
        await site.PostBack(List, "toolbar|Delete", new() { [List] = await Row(site, id) });
        Assert.Equal("1|2", Kept(id));
    }

    [Fact]
    public async Task A_bill_of_another_user_that_the_list_does_not_delete_keeps_its_lines()
    {
        var site = await SignIn("bills_clerk", 4);
        // `NewBill` sets `r_user_id` to 0, so this bill belongs to someone other than the clerk.
        string id = NewBill(1, NewItem(Unique("فستق")), NewItem(Unique("كاجو")), Unique("بيع"));
        await site.Get("pages/report_bills.aspx?t=1");
        await site.PostBack(List, "toolbar|Delete", new() { [List] = await Row(site, id) });
        Assert.Equal("1|2", Kept(id));
    }

    [Fact]
    public async Task Printing_a_bill_gives_the_A4_pdf_the_receipt_or_the_thermal_json_as_set()
    {
        string a = NewItem(Unique("ملح")), b = NewItem(Unique("زيت")), id = NewBill(1, a, b, Unique("بيع"));
        var site = await Open("pages/report_bills.aspx?t=1");
        string index = await Row(site, id);
        // With the print setting as it stands, the print callback redirects to `print_bill.aspx`,
        // which returns the A4 PDF.
        await site.PostBack(List, "toolbar|Print", new() { [List] = index });
        Assert.Contains("\"cp_redirect_url\":\"print_bill.aspx\"", site.Html);
        await site.Get("pages/print_bill.aspx");
        Assert.StartsWith("%PDF", site.Html);

        string old = Setting(10, "2");
        try
        {
            await site.Get("pages/report_bills.aspx?t=1");
            await site.PostBack(List, "toolbar|Print", new() { [List] = await Row(site, id) });
            // The callback returns the file number under which the thermal JSON was stored in
            // `thr_bills`.
            string json = Site.Sql($"select json_ from thr_bills where file_name={Regex.Match(site.Html, "\"cp_print_file\":(\\d+)").Groups[1].Value}");
            Assert.Contains($"\"bill_pro\":\"مبيعات#{id}\"", json);
            // `total` is the lines' 80 and `amount` is the net 84 set by `NewBill`.
            Assert.Contains("\"total\":\"80.00\"", json);
            Assert.Contains("\"amount\":\"84.00\"", json);
            Assert.Equal(2, Regex.Matches(json, "\"name\":\"(ملح|زيت)").Count);

            Setting(10, "1");
            // The receipt is written to a folder by a queue, so the test captures the newest file
            // time first and waits for a later one.
            DateTime before = Newest();
            await site.Get("pages/report_bills.aspx?t=1");
            await site.PostBack(List, "toolbar|Print", new() { [List] = await Row(site, id) });
            // Polls every 500 ms, for at most 60 tries (30 seconds).
            for (int i = 0; i < 60 && Newest() <= before; i++) await Task.Delay(500);
            Assert.True(Newest() > before, "no PDF from the receipt queue");
        }
        finally { Setting(10, old); }
    }

    [Fact]
    public async Task A_wide_logo_is_printed_whole_at_the_top_of_the_receipt()
    {
        string a = NewItem(Unique("سكر")), b = NewItem(Unique("هيل")), id = NewBill(1, a, b, Unique("بيع"));
        // The receipt draws the logo into this file; deleting it first ensures the file read below
        // was just written.
        string logo = Path.Combine(AppContext.BaseDirectory, "../../../../001_part/src/UploadFiles/logo.jpg");
        // The company's logo: a PNG twice as wide as it is high.
        string old_logo = Site.Sql(@"with o as (select logo from companies where id=1), u as (update companies set
            logo=decode('iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAAC0lEQVR4nGNgAAMAAAcAAbKGrPQAAAAASUVORK5CYII=','base64') where id=1)
            select coalesce(encode(logo,'hex'),'') from o");
        string old = Setting(10, "1");
        try
        {
            File.Delete(logo);
            var site = await Open("pages/report_bills.aspx?t=1");
            await site.PostBack(List, "toolbar|Print", new() { [List] = await Row(site, id) });
            // The receipt draws the logo centred in the square it leaves for it: the image it drew (a PNG) is that square.
            byte[] png = File.ReadAllBytes(logo);
            // In a PNG, bytes 16 to 20 and 20 to 24 of the IHDR chunk are the width and height, so
            // equal values mean a square image.
            Assert.Equal(png[16..20], png[20..24]);
        }
        finally
        {
            Setting(10, old);
            // An empty saved value restores null; otherwise the hex is decoded back to bytes.
            Site.Sql($"update companies set logo={(old_logo == "" ? "null" : $"decode('{old_logo}','hex')")} where id=1");
        }
    }

    static DateTime Newest() =>
        Directory.Exists("/root/PDF") ? Directory.GetFiles("/root/PDF").Select(File.GetLastWriteTimeUtc).DefaultIfEmpty().Max() : default;

    [Fact]
    public async Task In_vat_mode_a_print_makes_the_qr_image_and_the_list_links_the_bills_xml()
    {
        string a = NewItem(Unique("تمر")), b = NewItem(Unique("قمح")), id = NewBill(1, a, b, Unique("بيع"));
        string file = $"300000000000003_{id}.xml", folder = Path.Combine(AppContext.BaseDirectory, "../../../../001_part/src/UploadFiles/");
        // The list builds the XML download link from `xml_file`, and the download page serves the
        // file written next.
        Site.Sql($"update bills set xml_file='{file}' where id={id}");
        File.WriteAllText(Path.Combine(folder, file), "<Invoice>" + id + "</Invoice>");
        string old = Setting(18, "1");
        try
        {
            var site = await Open("pages/report_bills.aspx?t=1");
            string index = await Row(site, id);
            // The HTML is decoded first, so an encoded `&` or other entity in the link's query
            // still matches.
            Assert.Contains($"download_.aspx?name={file}", WebUtility.HtmlDecode(site.Html));
            await site.PostBack(List, "toolbar|Print", new() { [List] = index });
            // The print writes the QR image into the same folder as the XML, named from the bill
            // id.
            Assert.True(File.Exists(Path.Combine(folder, $"{id}_1_bill.png")), "no QR image");
            await site.Get($"pages/download_.aspx?name={file}&fid={file}&&id={id}");
            Assert.Equal("<Invoice>" + id + "</Invoice>", site.Html);
        }
        finally { Setting(18, old); }
    }
}
