// Currencies and rates, settings, companies and branches, users and roles, backup, upgrade notice: through the running site.
using System.Net;
using System.Reflection;

/// <summary>
/// xUnit runs the tests of one named collection one after another, never in parallel with each
/// other, so tests in the "printers" collection do not overlap.
/// </summary>
[Collection("printers")]
public class SettingsTests
{
    /// <summary>
    /// These are the UniqueID prefixes of the currency, settings and roles user controls inside
    /// MainContent. A control id joined to one gives the name posted as __EVENTTARGET or as a form
    /// field.
    /// </summary>
    const string Cur = "ctl00$MainContent$currency1$", Set = "ctl00$MainContent$setting_others1$", Roles = "ctl00$MainContent$roles2_1$";
    /// <summary>
    /// The first 8 hex digits of a new GUID, with no dashes, keep names made by this run apart from
    /// rows left by earlier runs.
    /// </summary>
    static string Uid() => Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// Wrapping an INSERT ... RETURNING in a WITH turns the statement into a select, so psql prints
    /// only the returned values, one row per line.
    /// </summary>
    static string Returning(string insert) => Site.Sql($"with r as ({insert}) select * from r");

    // The browser's session id, as the site keeps it with the rows a user is writing (tr_p_temps.session_id).
    static string SessionId(Site site)
    {
        // Site keeps its HttpClient private, so reflection reads it. HttpClient derives from
        // HttpMessageInvoker, whose private _handler is the HttpClientHandler made in Site's
        // constructor.
        var http = typeof(Site).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site);
        var handler = (HttpClientHandler)typeof(HttpMessageInvoker).GetField("_handler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(http);
        // The CookieCollection indexer gives null when there is no such cookie, so this throws
        // unless a page has already been loaded in this session.
        return handler.CookieContainer.GetCookies(new Uri(Site.Root))["ASP.NET_SessionId"].Value;
    }

    [Fact]
    public async Task Currencies_and_rates_are_added_on_the_currency_page()
    {
        // The unique name lets the lookup by name below return only this currency's row.
        string name = "عملة " + Uid();
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/currency.aspx");
        // "addnew" opens the grid's new-row editor, and "insert" then posts the editor's fields.
        await site.PostBack(Cur + "ASPxGridView1", "addnew");
        await site.PostBack(Cur + "ASPxGridView1", "insert", new() { [Cur + "ASPxGridView1$name"] = name, [Cur + "ASPxGridView1$code_name"] = "XC" });
        string id = Site.Sql($"select id from currency where name='{name}'");

        await site.PostBack(Cur + "ASPxGridView2", "custom|" + id);
        await site.PostBack(Cur + "ASPxGridView2", "addnew");
        // The rate is posted negative, but the check after the popup expects it stored as 3.75.
        await site.PostBack(Cur + "ASPxGridView2", "insert", new() { [Cur + "ASPxGridView2$f_date"] = "2024-01-01", [Cur + "ASPxGridView2$price"] = "-3.75" });
        Assert.Contains("2024-01-01", site.Html);

        var popup = new Dictionary<string, string> { [Cur + "add_curr_price$curr_name_"] = name, [Cur + "add_curr_price$curr_price_date_"] = "2024-02-01",
            [Cur + "add_curr_price$curr_price_value"] = "3.8", [Cur + "add_curr_price$ASPxPopupControl_add_curr"] = "1" };
        await site.PostBack(Cur + "add_curr_price$ASPxCallbackPanel_add_curr", "1", popup);
        // After a successful save, the popup is rendered hidden with display:none.
        Assert.Matches("id=\"[^\"]*ASPxPopupControl_add_curr\" class=\"dxpc\" style=\"display:none;\"", site.Html);
        // Adding the 2024-02-01 rate closes the earlier period on the day before it, 2024-01-31.
        // The newest row has no t_date, and psql prints that null as an empty field.
        Assert.Equal("2024-01-01|2024-01-31|3.75\n2024-02-01||3.8", Site.Sql($"select f_date,t_date,price from currency_price where curr_id={id} order by f_date"));

        // The same date again: the insert is refused and the popup stays open.
        await site.PostBack(Cur + "add_curr_price$ASPxCallbackPanel_add_curr", "1", popup);
        // With no style attribute, the popup is rendered open: the refused insert keeps the popup
        // showing.
        Assert.Matches("id=\"[^\"]*ASPxPopupControl_add_curr\" class=\"dxpc\">", site.Html);
        Assert.Equal("2", Site.Sql($"select count(*) from currency_price where curr_id={id}"));
    }

    [Fact]
    public async Task A_rate_set_for_a_document_changes_only_the_entries_of_this_session_that_held_the_old_rate()
    {
        string c = Returning($"insert into currency(name) values('عملة {Uid()}') returning id");
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-01-01',2)");
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/currency.aspx");
        string sid = SessionId(site);
        // Two rows of this session hold the currency, one in curr_id and one in p_curr_id. A third
        // row of another session holds it too and must be left alone.
        Site.Sql($"insert into tr_p_temps(curr_id,p_curr_id,date_,bill_id,user_id,session_id) values({c},0,'2024-03-01',-3,0,'{sid}'),(0,{c},'2024-03-01',-3,0,'{sid}'),({c},0,'2024-03-01',-3,0,'other')");

        string tr = Cur + "add_curr_price_tr$";
        // hf_bill_id is posted in the hidden field's JSON state form with the document -3, and the
        // currency list popup is marked as shown.
        await site.PostBack(tr + "ASPxCallbackPanel_add_curr", "-1", new() { [tr + "hf_bill_id"] = "{\"cpVal\":\"-3\"}", [tr + "pcMain_curr_list"] = "1" });
        // The row key joins the currency id and its current rate 2 with ';'.
        await site.PostBack(tr + "ASPxGridView_curr_list", $"startedit|{c};2");
        await site.PostBack(tr + "ASPxGridView_curr_list", $"update|{c};2", new() { [tr + "ASPxGridView_curr_list$price"] = "2.5" });
        // Each session row holds the currency in a different column, so greatest reads the new
        // rate from whichever column has it. curr_mod 1 marks the rate as set by hand.
        Assert.Equal("2.5|1\n2.5|1", Site.Sql($"select greatest(curr_price,p_curr_price),curr_mod from tr_p_temps where session_id='{sid}'"));
        Assert.Equal("2|0", Site.Sql($"select curr_price,curr_mod from tr_p_temps where session_id='other' and curr_id={c}"));
    }

    [Fact]
    public async Task Settings_are_saved_and_a_branch_is_added()
    {
        // This snapshot of every sys_conf row as id=value pairs is what the finally block writes
        // back.
        string before = Site.Sql("select string_agg(id||'='||value_, ',' order by id) from sys_conf");
        try
        {
            var site = new Site();
            await site.SignIn();
            await site.Get("pages/others.aspx");
            Assert.Contains("value=\"-3\" checked=\"checked\"", site.Html);
            // Unchecked boxes are not posted, as in a browser: they are saved as 0.
            await site.PostBack(Set + "ASPxFormLayout1_E2", "", new() { [Set + "printer_type"] = "2", [Set + "avg_type"] = "1", [Set + "cash_type_rl"] = "-3",
                [Set + "bank_type_rl"] = "-20", [Set + "cost_center"] = "1", [Set + "thermal_remarks"] = "شكرا لزيارتكم" });
            // The ids and values are joined as id|value and ordered by id, so one string compares
            // all six settings at once.
            Assert.Equal("1|-3,8|شكرا لزيارتكم,10|2,11|1,17|0,21|1", Site.Sql("select string_agg(id||'|'||value_, ',' order by id) from sys_conf where id in (1,8,10,11,17,21)"));
            Assert.Contains("شكرا لزيارتكم", (await site.Get("pages/others.aspx")));
        }
        finally
        {
            // This runs in finally, so the settings come back even when an assertion fails. Each
            // pair is split on its first '=' via strpos, so a value holding '=' stays whole.
            Site.Sql($"update sys_conf s set value_=b.v from (select split_part(x,'=',1)::int i, substr(x, strpos(x,'=')+1) v from unnest(string_to_array('{before}', ',')) x) b where s.id=b.i");
        }

        string branch = "فرع " + Uid(), g = "ctl00$MainContent$comp_branch1$ASPxGridView2";
        var admin = new Site();
        await admin.SignIn();
        await admin.Get("pages/others.aspx");
        await admin.PostBack(g, "addnew");
        // The new-row editor renders is_active already checked.
        Assert.Matches("name=\"" + System.Text.RegularExpressions.Regex.Escape(g) + "\\$is_active\" value=\"1\" checked", admin.Html);
        await admin.PostBack(g, "insert", new() { [g + "$comp_id"] = "1", [g + "$name"] = branch, [g + "$is_active"] = "1" });
        Assert.Equal("1|1", Site.Sql($"select comp_id,is_active from branches where name='{branch}'"));
    }

    [Fact]
    public async Task A_user_made_on_the_users_page_signs_in_and_sees_only_what_the_role_allows()
    {
        string role = "دور " + Uid(), user = "u" + Uid(), g = "ctl00$MainContent$users1$grid";
        var admin = new Site();
        await admin.SignIn();
        await admin.Get("pages/users.aspx");
        // "customsave" creates a role named by the text box; its id is then read from the table.
        await admin.PostBack(Roles + "ASPxCallbackPanel1", "customsave", new() { [Roles + "tbLogin"] = role });
        string rid = Site.Sql($"select id from roles where name='{role}'");
        await admin.PostBack(Roles + "ASPxCallbackPanel1", "0", new() { [Roles + "ASPxComboBox1"] = rid });
        // The batch edit posts page 14's four right columns with only p1 on. The check expects
        // exactly one role_privilege row: page 14, right 1.
        await admin.PostBack(Roles + "ASPxGridView1", "batchupdate", new() { [Roles + "ASPxComboBox1"] = rid,
            [Roles + "ASPxGridView1$batch$14$p1"] = "1", [Roles + "ASPxGridView1$batch$14$p2"] = "0", [Roles + "ASPxGridView1$batch$14$p3"] = "0", [Roles + "ASPxGridView1$batch$14$p4"] = "0" });
        Assert.Equal("14|1", Site.Sql($"select pp.page_id||'|'||pp.priv_id from role_privilege rp join page_privilege pp on pp.id=rp.page_priv_id where rp.role_id={rid}"));

        await admin.PostBack(g, "addnew");
        await admin.PostBack(g, "insert", new() { [g + "$name"] = user, [g + "$password"] = "pw", [g + "$role_id"] = rid, [g + "$comp_id"] = "1", [g + "$br_id"] = "0", [g + "$is_active"] = "1" });
        // all_br was not posted and is expected stored as 0.
        Assert.Equal("1|0", Site.Sql($"select is_active,all_br from users where name='{user}'"));

        var site = new Site();
        await site.SignIn(user, "pw");
        await site.Get("pages/currency.aspx");
        // The user stays on the currency page instead of being redirected to the login page.
        Assert.EndsWith("/pages/currency.aspx", site.Url);
        // Without the add right, the grid renders no New command.
        Assert.DoesNotContain("dxgvCommand_New", site.Html);
        foreach (var page in new[] { "pages/others.aspx", "pages/users.aspx", "pages/backup_db.aspx" })
            Assert.Contains("Account/Login.aspx?url=", (await site.Get(page)) == null ? "" : site.Url);

        // Disabled on the users page, the user can no longer sign in.
        string id = Site.Sql($"select id from users where name='{user}'");
        await admin.PostBack(g, "startedit|" + id);
        // is_active is left out of the post, as an unchecked box would be, and is saved as 0.
        await admin.PostBack(g, "update|" + id, new() { [g + "$name"] = user, [g + "$password"] = "pw", [g + "$role_id"] = rid, [g + "$comp_id"] = "1", [g + "$br_id"] = "0" });
        Assert.Equal("0", Site.Sql($"select is_active from users where name='{user}'"));
        var again = new Site();
        await again.SignIn(user, "pw");
        Assert.Contains("غير صحيحة", again.Html);
    }

    [Fact]
    public async Task A_right_ticked_in_the_per_page_grid_of_the_older_role_screen_is_saved()
    {
        string role = "دور " + Uid(), r = "ctl00$MainContent$roles1$";
        string rid = Returning($"insert into roles(name) values('{role}') returning id");
        string view = Site.Sql("select id from page_privilege where page_id=14 and priv_id=1"), add = Site.Sql("select id from page_privilege where page_id=14 and priv_id=2");
        // The role starts with the add right only, so the save below must both add view and remove
        // add.
        Site.Sql($"insert into role_privilege(role_id,page_priv_id) values({rid},{add})");
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/users.aspx");
        await site.PostBack(r + "ASPxCallbackPanel1", "0", new() { [r + "ASPxComboBox1"] = rid });
        // The page's own grid of rights sits in the row's DataItemTemplate: tick "view", untick "add", save that grid.
        string grid = System.Text.RegularExpressions.Regex.Match(site.Html, $"name=\"({System.Text.RegularExpressions.Regex.Escape(r)}ASPxGridView1\\$\\w+\\$ASPxGridView2)\\$batch\\${view}\\$enable_\"").Groups[1].Value;
        Assert.Contains($"name=\"{grid}$batch${add}$enable_\" value=\"1\" checked", site.Html);
        await site.PostBack(grid, "batchupdate", new() { [r + "ASPxComboBox1"] = rid, [$"{grid}$batch${view}$enable_"] = "1", [$"{grid}$batch${add}$enable_"] = "0" });
        Assert.Equal(view, Site.Sql($"select string_agg(page_priv_id::text, ',') from role_privilege where role_id={rid}"));
        // The re-rendered grid shows view ticked.
        Assert.Contains($"name=\"{grid}$batch${view}$enable_\" value=\"1\" checked", site.Html);

        // The system manager's role (0) keeps its rights when one is unticked.
        await site.PostBack(r + "ASPxCallbackPanel1", "0", new() { [r + "ASPxComboBox1"] = "0" });
        await site.PostBack(grid, "batchupdate", new() { [r + "ASPxComboBox1"] = "0", [$"{grid}$batch${view}$enable_"] = "0" });
        // Role 0 still holds the view right after a save that unticks it.
        Assert.Equal("1", Site.Sql($"select count(*) from role_privilege where role_id=0 and page_priv_id={view}"));
    }

    [Fact]
    public async Task A_backup_is_downloaded_and_dated_and_a_file_that_is_no_backup_is_not_restored()
    {
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/backup_db.aspx");
        // PostBack only sends url-encoded forms, so the multipart posts here use the page's
        // HttpClient directly.
        var http = (HttpClient)typeof(Site).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site);
        var form = new MultipartFormDataContent();
        foreach (var f in new[] { "__VIEWSTATE", "__VIEWSTATEGENERATOR", "__EVENTVALIDATION" })
        {
            var m = System.Text.RegularExpressions.Regex.Match(site.Html, $"name=\"{f}\"[^>]*value=\"([^\"]*)\"");
            // Attribute values are HTML-escaped in the markup, so they are decoded before being
            // posted.
            if (m.Success) form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[1].Value)), f);
        }
        form.Add(new StringContent("ctl00$MainContent$backup_db1$btn_save"), "__EVENTTARGET");
        form.Add(new StringContent(""), "__EVENTARGUMENT");
        var r = await http.PostAsync(site.Url, form);
        byte[] file = await r.Content.ReadAsByteArrayAsync();
        // A pg_dump custom-format archive starts with the bytes "PGDMP".
        Assert.Equal("PGDMP", System.Text.Encoding.ASCII.GetString(file, 0, 5));
        // The header may be a content header or a response header, so both places are checked.
        Assert.Matches("attachment; filename=mohaseb\\w*_\\d{4}_", r.Content.Headers.ContentDisposition?.ToString() ?? string.Join(";", r.Headers.GetValues("Content-Disposition")));
        // sys_conf row 22 must hold the local date of this backup.
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Site.Sql("select value_ from sys_conf where id=22"));

        string mark = "قبل الاستعادة " + Uid();
        // If a restore ran, this marker row would be gone; a count of 1 shows the database was
        // left as it was.
        Site.Sql($"insert into logs(log_text) values('{mark}')");
        var upload = new MultipartFormDataContent();
        foreach (var f in new[] { "__VIEWSTATE", "__VIEWSTATEGENERATOR", "__EVENTVALIDATION" })
        {
            var m = System.Text.RegularExpressions.Regex.Match(site.Html, $"name=\"{f}\"[^>]*value=\"([^\"]*)\"");
            if (m.Success) upload.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[1].Value)), f);
        }
        upload.Add(new StringContent("ctl00$MainContent$backup_db1$ASPxUploadControl2"), "__EVENTTARGET");
        upload.Add(new StringContent("upload"), "__EVENTARGUMENT");
        upload.Add(new ByteArrayContent("not a backup"u8.ToArray()), "ctl00$MainContent$backup_db1$ASPxUploadControl2", "bad.backup");
        string html = await (await http.PostAsync(site.Url, upload)).Content.ReadAsStringAsync();
        // The page shows pg_restore's own error output.
        Assert.Contains("*pg_restore: error", html);
        Assert.Equal("1", Site.Sql($"select count(*) from logs where log_text='{mark}'"));
    }

    [Fact]
    public async Task A_user_whose_backup_right_is_taken_away_can_neither_restore_nor_back_up_from_the_page_left_open()
    {
        string rid = Returning($"insert into roles(name) values('دور {Uid()}') returning id"), user = "u" + Uid();
        // The role gets every right of page 23, and the user is written straight into the table.
        Site.Sql($"insert into role_privilege(role_id,page_priv_id) select {rid},id from page_privilege where page_id=23; insert into users(name,password,comp_id,br_id,role_id) values('{user}','pw',1,0,{rid})");
        var site = new Site();
        await site.SignIn(user, "pw");
        await site.Get("pages/backup_db.aspx");
        Assert.EndsWith("/pages/backup_db.aspx", site.Url);
        // The rights are removed after the page is open, so the posts below come from a page
        // loaded while the right was still held.
        Site.Sql($"delete from role_privilege where role_id={rid}");

        var http = (HttpClient)typeof(Site).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site);
        var upload = new MultipartFormDataContent();
        // This pattern picks up __VIEWSTATE, __VIEWSTATEGENERATOR and any other __VIEWSTATE…
        // field, plus __EVENTVALIDATION.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(site.Html, "name=\"(__VIEWSTATE\\w*|__EVENTVALIDATION)\"[^>]*value=\"([^\"]*)\""))
            upload.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        upload.Add(new StringContent("ctl00$MainContent$backup_db1$ASPxUploadControl2"), "__EVENTTARGET");
        upload.Add(new ByteArrayContent("not a backup"u8.ToArray()), "ctl00$MainContent$backup_db1$ASPxUploadControl2", "bad.backup");
        var r = await http.PostAsync(site.Url, upload);
        // After redirects, RequestMessage.RequestUri is the final address.
        Assert.Contains("Account/Login.aspx?url=", r.RequestMessage.RequestUri.ToString());
        // site.Html still holds the backup page, since the upload went through the raw client and
        // did not update it.
        await site.PostBack("ctl00$MainContent$backup_db1$btn_save");
        Assert.Contains("Account/Login.aspx?url=", site.Url);
    }

    [Fact]
    public async Task The_upgrade_notice_shows_the_newest_notice_of_action_type_1()
    {
        string id = Uid();
        // One statement inserts two type-1 notices and one type-2 notice. Only the later type-1
        // row may be shown.
        Site.Sql($"insert into app_notif(action_type,action_det,remarks,url) values (1,'قديم {id}','','/old'),(1,'إصدار {id}','ملاحظات {id}','/pages/notes-{id}'),(2,'رسالة {id}','','/other')");
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/under.aspx");
        // The notice's action_det and remarks are joined with " \n ".
        Assert.Contains($"إصدار {id} \n ملاحظات {id}", site.Html);
        Assert.Contains($"src=\"/pages/notes-{id}\"", site.Html);
        Assert.DoesNotContain($"قديم {id}", site.Html);
    }

    [Fact]
    public void A_new_rate_closes_the_period_before_it_and_entries_take_the_rate_of_their_date()
    {
        string c = Returning($"insert into currency(name,code_name) values('عملة {Uid()}','C') returning id");
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-01-01',3.75),({c},'2024-03-01',3.8)");
        // The middle rate goes in last. It must end the 2024-01-01 period on 2024-01-31 and end
        // itself on 2024-02-29, the day before 2024-03-01, since 2024 is a leap year.
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-02-01',3.7)");
        Assert.Equal("2024-01-01|2024-01-31|3.75\n2024-02-01|2024-02-29|3.7\n2024-03-01||3.8",
            Site.Sql($"select f_date,t_date,price from currency_price where curr_id={c} order by f_date"));

        // Two entries dated 2024-02-10 are added, one with curr_mod 0 and one with curr_mod 1. no_
        // comes back as two lines.
        string[] no = Returning($"insert into tr_p_temps(curr_id,p_curr_id,date_,bill_id,curr_mod) values({c},0,'2024-02-10',-3,0),({c},0,'2024-02-10',-3,1) returning no_").Split('\n');
        // The entry takes 3.7, the rate of its date, and p_curr_price 1 for currency 0.
        Assert.Equal("3.7|1", Site.Sql($"select curr_price,p_curr_price from tr_p_temps where no_={no[0]}"));

        // The second entry's rate is set to 4. Then the February rate is deleted and
        // update_curr_trs() recomputes: the curr_mod 0 entry falls back to 3.75, and the curr_mod
        // 1 entry keeps 4.
        Site.Sql($"update tr_p_temps set curr_price=4 where no_={no[1]}; delete from currency_price where curr_id={c} and f_date='2024-02-01'; select update_curr_trs()");
        Assert.Equal("3.75", Site.Sql($"select curr_price from tr_p_temps where no_={no[0]}"));
        Assert.Equal("4", Site.Sql($"select curr_price from tr_p_temps where no_={no[1]}"));
        // With February's rate gone, the January period runs on to the day before March's rate.
        Assert.Equal("2024-01-01|2024-02-29", Site.Sql($"select f_date,t_date from currency_price where curr_id={c} and f_date='2024-01-01'"));
    }
}
