/*
 * Drives the items, units, item prices and Excel import screens over HTTP, seeding rows straight
 * into the database with Site.Sql and checking results with more queries. Open signs in and loads
 * a page. Row finds a grid row by its text, paging the grid until it shows, and gives the visible
 * index (posted as the focused row) and the key (used in row commands). Send reaches Site's
 * private client, field reader and response reader by reflection so it can post multipart forms.
 * UploadWorkbook uses Send to upload a small .xlsx that Workbook builds in memory.
 */
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

// Items, barcode labels, units, prices and the Excel imports, through the running site.
[Collection("printers")]
public class ItemsTests
{
    /// <summary>
    /// Grid control names used as the post-back target; an editor field is posted as the grid name
    /// plus "$" and its column.
    /// </summary>
    const string Items = "ctl00$MainContent$items1$ASPxGridView1";
    const string Prices = "ctl00$MainContent$item_price1$ASPxGridView1";

    /// <summary>
    /// Eight hex characters of a new Guid are appended, e.g. "name 1a2b3c4d", so a test can find
    /// its own rows among those left by earlier runs.
    /// </summary>
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];

    static async Task<Site> Open(string page)
    {
        var site = new Site();
        await site.SignIn();
        await site.Get(page);
        return site;
    }

    // An item made in the database, with unit 0 as its base unit; returns its id.
    static string NewItem(string name, string barcode = "null") =>
        Site.Sql($"insert into items(name,comp_id,o_br_id,unit_id,barcode,item_type_id) values('{name}',1,0,0,{barcode},0) returning id").Split('\n')[0];

    /// <summary>
    /// On a name conflict the existing row is updated and returned, so repeated calls for the same
    /// unit name give the same id; Split keeps the first output line, the returned id.
    /// </summary>
    static string Unit(string name) =>
        Site.Sql($"insert into units(name,code) values('{name}','{name}') on conflict (name) do update set code=excluded.code returning id").Split('\n')[0];

    // The visible index and key of the grid row showing text, turning the grid's pages until it is shown.
    static async Task<(string index, string key)> Row(Site site, string grid, string text)
    {
        // Up to 50 pages are tried. Each miss posts a page command to show another page, and if no
        // page holds the text the method throws, failing the test.
        for (int page = 0; page < 50; page++)
        {
            // The pattern needs a row's data-vi and data-key attributes and then the text before
            // that row closes. Singleline lets the dot cross line breaks, and the lookahead keeps
            // one match from running on into a later row. The key is HtmlDecoded because it is
            // read from markup.
            var m = Regex.Match(site.Html, "<tr[^>]*data-vi=\"(\\d+)\" data-key=\"([^\"]*)\"(?:(?!</tr>).)*?" + Regex.Escape(text), RegexOptions.Singleline);
            if (m.Success) return (m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value));
            await site.PostBack(grid, "page|" + (page + 1));
        }
        throw new Exception("no row with " + text);
    }

    [Fact]
    public async Task A_new_item_gets_its_base_unit_with_the_barcode_and_its_second_unit()
    {
        string name = Unique("صابون"), box = Unit("كرتون");
        var site = await Open("pages/items.aspx");
        await site.PostBack(Items, "toolbar|New");
        await site.PostBack(Items, "insert", new()
        {
            [Items + "$name"] = name, [Items + "$item_type_id"] = "0", [Items + "$unit_id"] = "0", [Items + "$barcode"] = "B" + name.GetHashCode(),
            [Items + "$o_qty"] = "5", [Items + "$o_cost"] = "2.5", [Items + "$o_date"] = "2025-01-01", [Items + "$is_active"] = "1",
            [Items + "$unit_item_id"] = box, [Items + "$unit_item_val"] = "-12",
        });
        // Row throws if the new item never appears in the grid, so this line also checks that the
        // insert was accepted.
        await Row(site, Items, name);
        // The second unit was posted as -12, yet the rows read back ordered by u_val must be
        // "1:B<hash>,12:". The base unit gets value 1 and the posted barcode, and the second unit
        // gets 12 with no barcode, so the sign is dropped.
        Assert.Equal($"1:B{name.GetHashCode()},12:", Site.Sql($"select string_agg(u_val::int||':'||coalesce(barcode,''),',' order by u_val) from unit_item where item_id=(select id from items where name='{name}')"));
    }

    [Fact]
    public async Task An_item_with_bill_lines_is_kept_and_an_unused_one_goes_with_its_units_and_prices()
    {
        string used = Unique("مستخدم"), unused = Unique("غير مستخدم");
        string used_id = NewItem(used), unused_id = NewItem(unused);
        // A bill line with no bill is enough to mark the first item as used; only the unused item
        // gets a price row, so the later delete has to remove it too.
        Site.Sql($"insert into bill_transactions(bill_id,item_id,qty) values(null,{used_id},1); insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id) values({unused_id},0,3,current_date,0)");
        var site = await Open("pages/items.aspx");

        // Deleting a used item by its row key must make the grid report cpError, and both the item
        // and its unit row must still be there ("1|1").
        await site.PostBack(Items, "delete|" + (await Row(site, Items, used)).key);
        Assert.Contains("\"cpError\":true", site.Html);
        Assert.Equal("1|1", Site.Sql($"select (select count(*) from items where id={used_id})||'|'||(select count(*) from unit_item where item_id={used_id})"));

        await site.PostBack(Items, "delete|" + (await Row(site, Items, unused)).key);
        // The unused item must be gone together with its unit_item and item_price rows, giving
        // "0|0|0".
        Assert.Equal("0|0|0", Site.Sql($"select (select count(*) from items where id={unused_id})||'|'||(select count(*) from unit_item where item_id={unused_id})||'|'||(select count(*) from item_price where item_id={unused_id})"));
    }

    [Fact]
    public async Task The_A4_sheet_is_a_pdf_and_gives_an_item_without_barcode_one()
    {
        string name = Unique("شاي"), id = NewItem(name);
        var site = await Open("pages/items.aspx");
        // Posting the grid's own field as -1 means no focused row; the toolbar command must then
        // answer without a callbackError.
        await site.PostBack(Items, "toolbar|barcode_a4", new() { [Items] = "-1" });   // no row focused: nothing to print
        Assert.DoesNotContain("\"callbackError\":", site.Html);
        // With the item's row focused the answer body must be a PDF, and the item, made without a
        // barcode, must now hold one of exactly 14 digits.
        await site.PostBack(Items, "toolbar|barcode_a4", new() { [Items] = (await Row(site, Items, name)).index });
        Assert.StartsWith("%PDF", site.Html);
        Assert.Matches("^[0-9]{14}$", Site.Sql($"select barcode from items where id={id}"));
    }

    [Fact]
    public async Task The_thermal_label_is_printed_on_the_receipt_printer()
    {
        // The barcode is passed with its SQL quotes because NewItem puts it into the statement as
        // written.
        string name = Unique("قهوة"), id = NewItem(name, "'628100'");
        // The time of the newest PDF before printing; only a file written after it counts as this
        // print's output.
        DateTime before = Newest();
        var site = await Open("pages/items.aspx");
        await site.PostBack(Items, "toolbar|barcode_thr", new() { [Items] = (await Row(site, Items, name)).index });
        // Print_BARCODE drew the label (it logs its scaling with the page width) and the queue wrote a PDF.
        Assert.Matches("#[1-9]", Site.Sql("select log_text from logs where log_text like 'w=%#%' order by id desc limit 1"));
        // Polls every half second, at most 60 times, which waits up to 30 seconds for the print
        // queue to write its file.
        for (int i = 0; i < 60 && Newest() <= before; i++) await Task.Delay(500);
        Assert.True(Newest() > before, "no PDF from the receipt queue");
    }

    // When cups-pdf last wrote a PDF (it names them by the job's title, so a print may overwrite one).
    static DateTime Newest() =>
        Directory.Exists("/root/PDF") ? Directory.GetFiles("/root/PDF").Select(File.GetLastWriteTimeUtc).DefaultIfEmpty().Max() : default;

    [Fact]
    public async Task A_price_for_a_unit_is_kept_per_base_unit_and_an_edit_changes_that_unit_price_only()
    {
        string name = Unique("أرز"), id = NewItem(name), box = Unit("كرتون");
        // The item gets unit box worth 12 base units and a base-unit price of 4, which the later
        // edit must leave alone.
        Site.Sql($"insert into unit_item(item_id,unit_id,u_val) values({id},{box},12); insert into item_price(item_id,unit_id,sls_u_price,date_,curr_id) values({id},0,4,current_date,0)");
        var site = await Open("pages/item_price.aspx");
        await site.PostBack(Prices, "toolbar|New");
        await site.PostBack(Prices, "insert", new()
        {
            [Prices + "$item_id"] = id, [Prices + "$unit_id"] = box, [Prices + "$sls_u_price"] = "42", [Prices + "$curr_id"] = "0", [Prices + "$date_"] = "2025-01-01",
        });
        // A price of 42 entered for unit box is stored per base unit: 42 / 12 = 3.5, rounded to
        // two places so the text comparison is exact.
        Assert.Equal("3.5", Site.Sql($"select round(sls_u_price,2)::float from item_price where item_id={id} and unit_id={box}"));

        // The price grid's row key is the item id and the unit id joined by ";".
        string key = id + ";" + box;
        await site.PostBack(Prices, "startedit|" + key);
        await site.PostBack(Prices, "update|" + key, new() { [Prices + "$sls_u_price"] = "5" });
        // After startedit and update with 5, unit box's row holds 5 as posted while the base unit
        // keeps 4, giving "0|4,<box>|5".
        Assert.Equal($"0|4,{box}|5", Site.Sql($"select string_agg(unit_id||'|'||sls_u_price::float,',' order by unit_id) from item_price where item_id={id}"));
    }

    [Fact]
    public async Task Units_and_the_units_of_an_item_are_added_on_the_item_units_page()
    {
        const string Units = "ctl00$MainContent$units1$ASPxGridView1", UnitItems = "ctl00$MainContent$unit_item1$ASPxGridView1";
        string unit = Unique("ربطة"), name = Unique("خبز"), id = NewItem(name);
        var site = await Open("pages/unit_item.aspx");
        // The units grid starts a new row with the addnew command, not a toolbar item.
        await site.PostBack(Units, "addnew");
        await site.PostBack(Units, "insert", new() { [Units + "$name"] = unit, [Units + "$code"] = "R" });
        // The unit is looked up by both its name and code R; an empty answer means the insert did
        // not happen.
        string unit_id = Site.Sql($"select id from units where name='{unit}' and code='R'");
        Assert.NotEqual("", unit_id);

        await site.PostBack(UnitItems, "toolbar|New");
        // A value of -6 posted for the unit must be stored as 6, with barcode 77.
        await site.PostBack(UnitItems, "insert", new() { [UnitItems + "$item_id"] = id, [UnitItems + "$unit_id"] = unit_id, [UnitItems + "$u_val"] = "-6", [UnitItems + "$barcode"] = "77" });
        Assert.Equal("6|77", Site.Sql($"select u_val::int||'|'||barcode from unit_item where item_id={id} and unit_id={unit_id}"));
    }

    [Fact]
    public async Task An_items_workbook_with_an_empty_name_is_refused_row_by_row_and_a_good_one_becomes_items()
    {
        const string Upload = "ctl00$MainContent$excel_import1$ASPxUploadControl2", Grid = "ctl00$MainContent$excel_import1$ASPxGridView1";
        string tea = Unique("شاي"), box = Unique("صندوق");
        var site = await Open("pages/excel_import.aspx");
        // ASPxButton1 answers with a workbook file, a zip package, so the body starts with "PK".
        await site.PostBack("ctl00$MainContent$excel_import1$ASPxButton1");
        Assert.StartsWith("PK", site.Html);

        // The page is loaded again because Html now holds the downloaded file rather than a form
        // to post.
        await site.Get("pages/excel_import.aspx");
        // Nine columns are read: name, group, two numbers, a unit, a blank, price 12, a second
        // unit name and its value 24. The second row has a group but no name.
        await UploadWorkbook(site, Upload, new[] { tea, "مشروبات", "1", "2", "علبة", "", "12", box, "24" }, new[] { "", "مشروبات" });
        // The custom command with argument 1 runs the import of the uploaded rows.
        await site.PostBack(Grid, "custom|1");
        Assert.Contains("اسم الصنف فارغ", site.Html);
        // One row without a name stops the whole import: even the good row's item must not exist.
        Assert.Equal("0", Site.Sql($"select count(*) from items where name='{tea}'"));

        await UploadWorkbook(site, Upload, new[] { tea, "مشروبات", "1", "2", "علبة", "", "12", box, "24" });
        await site.PostBack(Grid, "custom|1");
        // A good workbook redirects to the items page; the item's price must be 12, and its units
        // must have values 1 (the base) and 24, giving "12|1,24".
        Assert.EndsWith("/pages/items.aspx", site.Url);
        Assert.Equal("12|1,24", Site.Sql($"select (select sls_u_price::int from item_price where item_id=i.id)||'|'||(select string_agg(u_val::int::text,',' order by u_val) from unit_item where item_id=i.id) from items i where name='{tea}'"));
    }

    [Fact]
    public async Task An_accounts_workbook_needs_a_known_parent_account_and_then_adds_the_accounts()
    {
        const string Upload = "ctl00$MainContent$excel_import_account1$ASPxUploadControl2", Grid = "ctl00$MainContent$excel_import_account1$ASPxGridView1";
        string customer = Unique("عميل"), supplier = Unique("مورد");
        var site = await Open("pages/excel_import_account.aspx");
        // Account columns: name, parent, phone, two zeros and an address; the second row names
        // parent 999, which the import must reject as unknown.
        await UploadWorkbook(site, Upload, new[] { customer, "123", "0500", "0", "0", "الرياض" }, new[] { supplier, "999" });
        await site.PostBack(Grid, "custom|1");
        Assert.Contains("الحساب الرئيسي غير موجود", site.Html);

        await UploadWorkbook(site, Upload, new[] { customer, "123", "0500", "0", "0", "الرياض" }, new[] { supplier, "الموردون" });
        // Send is used because a successful import redirects to another page; it returns the URL
        // reached.
        Assert.EndsWith("/pages/add_account_tree.aspx", await Send(site, Grid, "custom|1"));
        // The customer keeps parent 123, its phone and its address. The supplier's parent, given
        // by name, resolves to account 221 with no phone or address.
        Assert.Equal("123|0500|الرياض,221||", Site.Sql($"select string_agg(acc_p_id||'|'||coalesce(gsm,'')||'|'||coalesce(address,''),',' order by acc_p_id) from customers where name in ('{customer}','{supplier}')"));
    }

    [Fact]
    public async Task An_items_workbook_with_a_notes_column_after_the_nine_read_is_imported()
    {
        string tea = Unique("شاي");
        var site = await Open("pages/excel_import.aspx");
        // Ten columns, the last past the nine the import reads; columns eight and nine are blank,
        // so there is no second unit.
        await UploadWorkbook(site, "ctl00$MainContent$excel_import1$ASPxUploadControl2", new[] { tea, "مشروبات", "1", "2", "علبة", "", "12", "", "", "ملاحظة" });
        Assert.EndsWith("/pages/items.aspx", await Send(site, "ctl00$MainContent$excel_import1$ASPxGridView1", "custom|1"));
        Assert.Equal("1", Site.Sql($"select count(*) from items where name='{tea}'"));
    }

    [Fact]
    public async Task An_accounts_workbook_with_a_notes_column_after_the_six_read_is_imported()
    {
        string customer = Unique("عميل");
        var site = await Open("pages/excel_import_account.aspx");
        // Eight columns, two past the six the import reads; the customer must still be added with
        // parent 123 and its address.
        await UploadWorkbook(site, "ctl00$MainContent$excel_import_account1$ASPxUploadControl2", new[] { customer, "123", "0500", "0", "0", "الرياض", "", "ملاحظة" });
        Assert.EndsWith("/pages/add_account_tree.aspx", await Send(site, "ctl00$MainContent$excel_import_account1$ASPxGridView1", "custom|1"));
        Assert.Equal("123|الرياض", Site.Sql($"select acc_p_id||'|'||address from customers where name='{customer}'"));
    }

    // Posts the page's form as multipart with a workbook (a header row, then the rows) for the upload control.
    static Task UploadWorkbook(Site site, string upload, params string[][] rows) =>
        Send(site, upload, "upload", Workbook(new[] { new[] { "header" } }.Concat(rows).ToArray()));

    // Posts the page's form back (multipart, with the file for the target when given); returns where it led. The site's
    // page becomes the answer, unless that is not a page of this branch (a redirect to another screen).
    static async Task<string> Send(Site site, string target, string argument, byte[] file = null)
    {
        // Site's own HttpClient is read by reflection so the multipart post goes out through the
        // same client as the Site's other requests; Fields gives the form fields parsed from the
        // current page.
        var http = (HttpClient)typeof(Site).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site);
        var fields = (Dictionary<string, string>)typeof(Site).GetMethod("Fields", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { site.Html });
        // Setting the target and argument makes the post look like an ASP.NET post-back raised by
        // that control.
        fields["__EVENTTARGET"] = target;
        fields["__EVENTARGUMENT"] = argument;
        var form = new MultipartFormDataContent();
        foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
        // The file goes under the target's own name, the field the upload control reads, with
        // book.xlsx as its file name.
        if (file != null) form.Add(new ByteArrayContent(file), target, "book.xlsx");
        var response = await http.PostAsync(site.Url, form);
        // Any answer but 404 goes through Site's Read, which makes it the site's page; on 404 Html
        // stays the posted page.
        if (response.StatusCode != HttpStatusCode.NotFound)
            await (Task<string>)typeof(Site).GetMethod("Read", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(site, new object[] { response });
        // RequestMessage.RequestUri is the request after any redirects the client followed, so it
        // names the page finally reached.
        return response.RequestMessage.RequestUri.ToString();
    }

    // A one-sheet .xlsx of text cells.
    static byte[] Workbook(string[][] rows)
    {
        // Each cell is an inline string, so the package needs no shared-strings part.
        var sheet = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
        for (int r = 0; r < rows.Length; r++)
        {
            sheet.Append($"<row r=\"{r + 1}\">");
            for (int c = 0; c < rows[r].Length; c++)
                if (rows[r][c].Length > 0) sheet.Append($"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{WebUtility.HtmlEncode(rows[r][c])}</t></is></c>");
            sheet.Append("</row>");
        }
        sheet.Append("</sheetData></worksheet>");
        const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        // The smallest package that opens: content types, the root relationship to the workbook, a
        // workbook listing one sheet, and its relationship to sheet1.
        var parts = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
            ["_rels/.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
            ["xl/workbook.xml"] = $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/worksheets/sheet1.xml"] = sheet.ToString(),
        };
        var stream = new MemoryStream();
        // leaveOpen is true so the stream outlives the archive, whose disposal writes the zip
        // directory; ToArray runs only after that.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            foreach (var p in parts)
                using (var w = new StreamWriter(zip.CreateEntry(p.Key).Open(), new UTF8Encoding(false)))
                    w.Write(p.Value);
        return stream.ToArray();
    }
}
