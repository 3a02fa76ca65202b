// Chart of accounts, accounts tree, cost-centre tree and grid exports, through the running site.
public class AccountsTests
{
    const string Chart = "ctl00$MainContent$account_tree1$", Tree = "ctl00$MainContent$account_tree2_1$", Cc = "ctl00$MainContent$account_tree2_cc1$";

    /// <summary>
    /// Appends the first six hex digits of a fresh Guid, so each run inserts names no other test or
    /// run has and the SQL checks can find their rows by name alone; for example, prefix X gives "X
    /// 3fa9c1".
    /// </summary>
    static string Name(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..6];

    // The edit form's posted values: "<grid UniqueID>$<FieldName>".
    static Dictionary<string, string> Form(string grid, params (string field, string value)[] values)
    {
        var form = new Dictionary<string, string>();
        // The indexer assigns rather than adds, so a later pair with the same field replaces the
        // earlier one instead of throwing.
        foreach (var (field, value) in values) form[grid + "$" + field] = value;
        return form;
    }

    /// <summary>
    /// Each call builds its own Site and sign-in, so concurrent users in one test keep separate
    /// sessions; the user name is also posted as the password, matching the users these tests
    /// insert. Html holds the page's first rendering for the first postback.
    /// </summary>
    static async Task<Site> Open(string page, string user = "admin")
    {
        var site = new Site();
        await site.SignIn(user, user);
        await site.Get(page);
        return site;
    }

    [Fact]
    public async Task Chart_of_accounts_adds_a_sub_account_numbered_by_get_acc_no()
    {
        var site = await Open("pages/add_account_tree.aspx");
        string grid = Chart + "ASPxGridView1", name = Name("عميل");
        Assert.Contains("الأصول المتداولة", site.Html);
        // Reads get_acc_no for parent 123 before the form is opened, as the lower bound of the
        // number the form should propose.
        long before = long.Parse(Site.Sql("select get_acc_no(123,1)"));

        await site.PostBack(grid, "toolbar|New");
        // After New opens the new-row form, this custom callback (parent 123, type 1) makes the
        // form fill in a proposed number in its acc_no input, which the regex below reads.
        await site.PostBack(grid, "custom|123|1", Form(grid, ("acc_type", "1"), ("parent_id", "123"), ("acc_name", name)));
        // the next number under 123 (other tests add accounts there at the same time)
        string next = System.Text.RegularExpressions.Regex.Match(site.Html, "name=\"" + System.Text.RegularExpressions.Regex.Escape(grid) + "\\$acc_no\"[^>]*value=\"(\\d+)\"").Groups[1].Value;
        // The proposed number must lie between the values read before and after, not equal either,
        // since other tests may take numbers under 123 in between.
        Assert.InRange(long.Parse(next), before, long.Parse(Site.Sql("select get_acc_no(123,1)")));

        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "1"), ("parent_id", "123"), ("acc_name", name), ("acc_no", next),
            ("phone", "0550000001"), ("address", "جدة"), ("email", "a@b.example"), ("vat_no", "300000000000013")));
        Assert.Contains(name, site.Html);
        // The five columns are joined with '|' so one comparison checks all of them; the posted
        // phone is expected in the gsm column.
        Assert.Equal(next + "|0550000001|جدة|a@b.example|300000000000013",
            Site.Sql($"select acc_no||'|'||gsm||'|'||address||'|'||email||'|'||vat_no from customers where name='{name}' and comp_id=1 and acc_p_id=123"));
    }

    [Fact]
    public async Task A_new_main_account_takes_the_next_number_and_only_accounts_of_the_users_own_making_can_be_renamed()
    {
        var site = await Open("pages/add_account_tree.aspx");
        string grid = Chart + "ASPxGridView1", name = Name("مصروفات"), sub = Name("مورد");
        // In PostgreSQL + binds tighter than ||, so the expected id is "31" followed by the child
        // count plus one: with four children under 31 it is "315".
        string next = Site.Sql("select '31'||count(*)+1 from account_tree where parent_id=31");
        await site.PostBack(grid, "toolbar|New");
        // Type 0 asks for a main account, which goes into account_tree rather than customers.
        await site.PostBack(grid, "custom|31|0", Form(grid, ("acc_type", "0"), ("parent_id", "31")));
        Assert.Contains("value=\"" + next + "\"", site.Html);
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "0"), ("parent_id", "31"), ("acc_name", name)));
        Assert.Equal(next, Site.Sql($"select id from account_tree where name='{name}' and parent_id=31"));

        // The first sub-account under the new account is numbered after it.
        await site.PostBack(grid, "toolbar|New");
        // The first sub-account under the new main account is expected to take its number followed
        // by 1, for example 315 gives 3151.
        await site.PostBack(grid, "custom|" + next + "|1", Form(grid, ("acc_type", "1"), ("parent_id", next)));
        Assert.Contains("value=\"" + next + "1\"", site.Html);
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "1"), ("parent_id", next), ("acc_name", sub), ("acc_no", next + "1")));
        // Sub-accounts are edited by customers.id_no rather than by acc_no, so the keys of the new
        // sub-account and of customer -3 are read for the edit callbacks.
        string subKey = Site.Sql($"select id_no from customers where name='{sub}'"), cashKey = Site.Sql("select id_no from customers where id=-3 and comp_id=1");

        // Renames four accounts: the two this test made, the built-in account 1 and customer -3.
        // The asserts after the loop expect only the first two to change.
        foreach (var (key, type, parent, newName) in new[] { (next, "0", "31", name + " ٢"), (subKey, "1", next, sub + " ٢"), ("1", "0", "0", "أصول"), (cashKey, "1", "121", "صندوق") })
        {
            await site.PostBack(grid, "startedit|" + key);
            await site.PostBack(grid, "update|" + key, Form(grid, ("acc_type", type), ("parent_id", parent), ("acc_name", newName)));
        }
        Assert.Equal("1", Site.Sql($"select count(*) from account_tree where id={next} and name='{name} ٢'"));
        Assert.Equal("1", Site.Sql($"select count(*) from customers where id_no={subKey} and name='{sub} ٢'"));
        Assert.Equal("الأصول|الصندوق", Site.Sql("select (select name from account_tree where id=1)||'|'||(select name from customers where id=-3 and comp_id=1)"));
    }

    // q has eleven accounts, q1 to q11: under q1 the counted number, q1 then 1, is q11's, so the new account takes q1 then 2.
    [Fact]
    public async Task A_main_account_whose_counted_number_another_account_has_takes_the_next_free_number()
    {
        int q = Random.Shared.Next(10000, 99999);
        // Child ids are q as text followed by k, cast to int: q=12345 gives 123451 to 1234511. The
        // last of these also reads as "123451" followed by "1".
        Site.Sql($"insert into account_tree(id,name,parent_id) select ('{q}'||k)::int, 'حساب {q} '||k, {q} from generate_series(1,11) k");
        var site = await Open("pages/add_account_tree.aspx");
        string grid = Chart + "ASPxGridView1", name = Name("مصروفات");
        await site.PostBack(grid, "toolbar|New");
        await site.PostBack(grid, "custom|" + q + "1|0", Form(grid, ("acc_type", "0"), ("parent_id", q + "1")));
        // With q=12345, the form is expected to propose 1234512.
        Assert.Contains("value=\"" + q + "12\"", site.Html);
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "0"), ("parent_id", q + "1"), ("acc_name", name)));
        Assert.Equal(q + "12", Site.Sql($"select id from account_tree where name='{name}'"));

        // The accounts tree numbers a main account the same way: under q1, q1 then 2 is taken now.
        var tree = await Open("pages/account_tree2.aspx");
        string treeGrid = Tree + "ASPxGridView1";
        await tree.PostBack(treeGrid, "addnew");
        await tree.PostBack(treeGrid, "insert", Form(treeGrid, ("acc_type", "0"), ("parent_id", q + "1"), ("acc_name", name + " ٣")));
        Assert.Equal(q + "13", Site.Sql($"select id from account_tree where name='{name} ٣'"));

        // Accounts added at once under one parent, from several signed-in users on both screens, each get a number of their own.
        string[] pages = { "pages/add_account_tree.aspx", "pages/account_tree2.aspx" }, grids = { grid, treeGrid }, news = { "toolbar|New", "addnew" };
        var users = await Task.WhenAll(Enumerable.Range(0, 8).Select(i => Open(pages[i % 2])));
        // The new-row forms are opened one after another, so every session has an open form before
        // the inserts are fired together.
        for (int i = 0; i < 8; i++) await users[i].PostBack(grids[i % 2], news[i % 2]);
        await Task.WhenAll(users.Select((user, i) => user.PostBack(grids[i % 2], "insert", Form(grids[i % 2], ("acc_type", "0"), ("parent_id", q + "2"), ("acc_name", name + " " + i)))));
        // All eight inserts under q2 go out at once; a count of eight shows that each of them
        // stored a row.
        Assert.Equal("8", Site.Sql($"select count(*) from account_tree where parent_id={q}2"));
    }

    [Fact]
    public async Task The_chart_lists_the_sub_accounts_of_the_chosen_company_and_the_detail_row_its_children()
    {
        // on conflict leaves an existing company 2 in place, so reruns do not fail.
        Site.Sql("insert into companies(id,name) values(2,'شركة ثانية') on conflict do nothing");
        var site = await Open("pages/add_account_tree.aspx");
        string grid = Chart + "ASPxGridView1";
        await site.PostBack(grid, "detail|121");
        // Newlines are replaced because . does not cross them without Singleline; the match needs
        // the DXDR_121 detail row to be followed by a child's name.
        Assert.Matches("DXDR_121.*الصندوق", site.Html.Replace("\n", " "));

        // Choosing company 2 in the combo box and calling back with -1 reloads the grid: the main
        // heading still shows, but the sub-account cell of company 1 must not.
        await site.PostBack(grid, "custom|-1", new() { [Chart + "ASPxComboBox1"] = "2" });
        Assert.Contains("الأصول المتداولة", site.Html);
        Assert.DoesNotContain("الصندوق</td>", site.Html);
    }

    [Fact]
    public async Task Users_without_the_rights_see_no_new_edit_or_import_and_no_cost_centres()
    {
        // Creates, if missing, a role holding only page 1's privilege with priv_id 1, plus a user
        // "viewer" in that role. The not exists guards make reruns leave existing rows alone.
        Site.Sql("insert into roles(name) select 'مشاهد الحسابات' where not exists (select 1 from roles where name='مشاهد الحسابات');" +
            "insert into role_privilege select r.id, p.id from roles r, page_privilege p where r.name='مشاهد الحسابات' and p.page_id=1 and p.priv_id=1" +
            " and not exists (select 1 from role_privilege x where x.role_id=r.id);" +
            "insert into users(name,password,comp_id,br_id,role_id) select 'viewer','viewer',1,0,(select id from roles where name='مشاهد الحسابات') where not exists (select 1 from users where name='viewer')");
        var site = await Open("pages/add_account_tree.aspx", "viewer");
        foreach (string item in new[] { "New", "Edit", "Import" })
            Assert.Matches("data-name=\"" + item + "\"[^>]*style=\"display:none;\"", site.Html);
        Assert.DoesNotMatch("data-name=\"ExportToPDF\"[^>]*display:none", site.Html);

        // The tree page still lists accounts but renders no new or edit captions.
        await site.Get("pages/account_tree2.aspx");
        Assert.Contains("الأصول المتداولة", site.Html);
        Assert.DoesNotContain(">جديد<", site.Html);
        Assert.DoesNotContain(">تعديل<", site.Html);

        await site.Get("pages/account_tree2_cc.aspx");
        // Without the right, the cost-centre page sends the user to the login page with a url
        // parameter.
        Assert.Contains("Account/Login.aspx?url=", site.Url);
    }

    [Fact]
    public async Task Accounts_tree_adds_under_the_chosen_node_and_the_search_leads_to_the_parent()
    {
        var site = await Open("pages/account_tree2.aspx");
        string grid = Tree + "ASPxGridView1", name = Name("بنك");
        Assert.Contains("الأصول المتداولة", site.Html);
        // Read before the insert; the stored acc_no must then equal this value exactly.
        string next = Site.Sql("select get_acc_no(122,1)");

        // Calling back with a node's name lists only that node's children: 1221 shows and another
        // main heading's cell does not.
        await site.PostBack(grid, "custom|البنوك");
        Assert.Contains("1221", site.Html);
        Assert.DoesNotContain("الأصول الثابتة</td>", site.Html);
        await site.PostBack(grid, "addnew");
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "1"), ("parent_id", "122"), ("acc_name", name), ("phone", "0110000000")));
        Assert.Equal(next + "|0110000000", Site.Sql($"select acc_no||'|'||gsm from customers where name='{name}'"));
        Assert.Contains(name + "</td>", site.Html);

        // Calling back to panel 1 with "1" redraws the tree, which now shows the new account as a
        // link.
        await site.PostBack(Tree + "ASPxCallbackPanel1", "1");
        Assert.Matches(">" + name + "</a>", site.Html);

        // The combo's filter takes the name's last six characters (the Guid part) and lists the
        // match as an option whose value is its parent's name.
        await site.PostBack(Tree + "ASPxComboBox2", "filter|" + name[^6..]);
        Assert.Matches("<option value=\"البنوك\">\\s*" + name + "\\s*<", site.Html);

        await site.PostBack(grid, "custom|" + name);   // a sub-account has no children: nothing is listed
        Assert.Contains("No data to display", site.Html);
    }

    [Fact]
    public async Task Cost_centre_tree_adds_a_group_and_a_centre_numbered_by_get_acc_no_cc()
    {
        var site = await Open("pages/account_tree2_cc.aspx");
        string grid = Cc + "ASPxGridView1", group = Name("مجموعة"), centre = Name("مركز");
        await site.PostBack(grid, "addnew");
        // Type 0 under parent 0 adds a top-level group to cc_account_tree.
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "0"), ("parent_id", "0"), ("acc_name", group)));
        string id = Site.Sql($"select id from cc_account_tree where name='{group}' and comp_id=1 and parent_id=0");

        await site.PostBack(grid, "custom|" + group);
        await site.PostBack(grid, "addnew");
        // After opening the group, the new-row form should preselect it as parent; the regex
        // accepts selected either before or after value.
        Assert.Matches("<option[^>]*selected[^>]*value=\"" + id + "\"|<option[^>]*value=\"" + id + "\"[^>]*selected", site.Html);
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "1"), ("parent_id", id), ("acc_name", centre)));
        // The first centre under the group takes the group id followed by 1.
        Assert.Equal(id + "1", Site.Sql($"select acc_no from cc_customers where name='{centre}' and acc_p_id={id} and comp_id=1"));
        Assert.Contains(centre + "</td>", site.Html);

        await site.PostBack(grid, "addnew");
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "1"), ("parent_id", id), ("acc_name", centre)));
        // The same name posted again under the same group leaves one row.
        Assert.Equal("1", Site.Sql($"select count(*) from cc_customers where name='{centre}'"));
    }

    // As in the chart: q has eleven groups, q1 to q11, and a new group under q1 takes q1 then 2, as q11 is taken.
    [Fact]
    public async Task A_cost_centre_group_whose_counted_number_another_group_has_takes_the_next_free_number()
    {
        int q = Random.Shared.Next(10000, 99999);
        // As in the chart test: with q=12345 the groups are 123451 to 1234511, all of company 1.
        Site.Sql($"insert into cc_account_tree(id,name,parent_id,comp_id) select ('{q}'||k)::int, 'مجموعة {q} '||k, {q}, 1 from generate_series(1,11) k");
        var site = await Open("pages/account_tree2_cc.aspx");
        string grid = Cc + "ASPxGridView1", name = Name("مجموعة");
        await site.PostBack(grid, "addnew");
        await site.PostBack(grid, "insert", Form(grid, ("acc_type", "0"), ("parent_id", q + "1"), ("acc_name", name)));
        Assert.Equal(q + "12", Site.Sql($"select id from cc_account_tree where name='{name}' and comp_id=1"));

        // Groups added at once under one parent, from several signed-in users, each get a number of their own.
        var users = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => Open("pages/account_tree2_cc.aspx")));
        // Forms are opened one after another, then the eight inserts under q2 are sent together; a
        // count of eight shows each stored a row.
        foreach (var user in users) await user.PostBack(grid, "addnew");
        await Task.WhenAll(users.Select((user, i) => user.PostBack(grid, "insert", Form(grid, ("acc_type", "0"), ("parent_id", q + "2"), ("acc_name", name + " " + i)))));
        Assert.Equal("8", Site.Sql($"select count(*) from cc_account_tree where parent_id={q}2 and comp_id=1"));
    }

    [Fact]
    public async Task The_toolbar_exports_the_rows_as_pdf_xls_and_xlsx()
    {
        var site = await Open("pages/add_account_tree.aspx");
        string grid = Chart + "ASPxGridView1";
        // PostBack returns the response body; a PDF starts with "%PDF", and the body is also
        // expected to name the DejaVuSans font.
        string pdf = await site.PostBack(grid, "toolbar|ExportToPDF");
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("DejaVuSans", pdf);
        // The page is loaded again before each further export, so the next postback starts from
        // the page rather than from the file just returned.
        await site.Get("pages/add_account_tree.aspx");
        // An XLSX file is a zip archive, so it starts with "PK"; the XLS response is only checked
        // not to be an HTML page.
        Assert.StartsWith("PK", await site.PostBack(grid, "toolbar|ExportToXLSX"));
        await site.Get("pages/add_account_tree.aspx");
        Assert.DoesNotContain("<html", await site.PostBack(grid, "toolbar|ExportToXLS"));
    }
}
