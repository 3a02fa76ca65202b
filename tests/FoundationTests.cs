// Sign-in, page rights, the menu, the log and the activation screen, through the running site.
public class FoundationTests
{
    /// <summary>
    /// The wrong attempt must stay on Login.aspx and show the refusal text. SignIn with no
    /// arguments must then reach Default.aspx without that text; both attempts use one Site.
    /// </summary>
    [Fact]
    public async Task Sign_in_refuses_a_wrong_password_and_lets_the_admin_in()
    {
        var site = new Site();
        await site.SignIn("admin", "wrong");
        Assert.Contains("اسم المستخدم أو كلمة المرور غير صحيحة", site.Html);
        Assert.Contains("Login.aspx", site.Url);

        await site.SignIn();
        Assert.EndsWith("/Default.aspx", site.Url);
        Assert.DoesNotContain("غير صحيحة", site.Html);
    }

    [Fact]
    public async Task A_page_opened_signed_out_leads_to_sign_in_and_back()
    {
        var site = new Site();
        // Opened signed out, the page must redirect to Login.aspx with a url= parameter naming the
        // page to return to.
        await site.Get("pages/under.aspx");
        Assert.Contains("Account/Login.aspx?url=", site.Url);

        // The form is posted with the button's own field and no event target, as a click on it
        // sends. Signing in must follow url= back to under.aspx.
        await site.PostBack("", "", new() { ["ctl00$MainContent$user_name"] = "admin", ["ctl00$MainContent$password"] = "admin", ["ctl00$MainContent$btn_login"] = "دخول" });
        Assert.EndsWith("/pages/under.aspx", site.Url);
        Assert.Contains("قيد الإنشاء", site.Html);
    }

    [Fact]
    public async Task A_signed_in_user_whose_role_lacks_the_right_is_sent_to_sign_in()
    {
        // Both inserts are guarded by not exists, so a rerun reuses the rightless role and the
        // guest user. Signing in works, but under.aspx must still be refused.
        Site.Sql("insert into roles(name) select 'بدون صلاحيات' where not exists (select 1 from roles where name='بدون صلاحيات');" +
            "insert into users(name,password,comp_id,br_id,role_id) select 'guest','guest',1,0,(select id from roles where name='بدون صلاحيات') where not exists (select 1 from users where name='guest')");
        var site = new Site();
        await site.SignIn("guest", "guest");
        await site.Get("pages/under.aspx");
        Assert.Contains("Account/Login.aspx?url=", site.Url);
    }

    [Fact]
    public async Task The_menu_leads_to_the_pages()
    {
        var site = new Site();
        await site.SignIn();
        foreach (var page in new[] { "pages/logs.aspx", "pages/contact_us.aspx", "pages/under.aspx", "pages/add_account_tree.aspx", "pages/users.aspx" })
            Assert.Contains("href=\"" + page, site.Html);
        // every page the menu links to opens (Get fails on an error page); مطابقة الجرد needs a stock count in the branch
        Site.Sql("insert into bills2(id,tr_type,date_,amount,tran_status,bill_type,bill_no2,curr_id,br_id,bill_no,comp_id,user_id,r_user_id) select coalesce(max(id),0)+1+floor(random()*1000)::int,7,'2025-01-01',0,2,0,1,0,0,0,1,0,0 from bills2");
        // Each distinct pages/ link in the menu is opened. HtmlDecode turns entities such as &amp;
        // in an href back into the query the browser would request.
        foreach (var page in System.Text.RegularExpressions.Regex.Matches(site.Html, "href=\"(pages/[^\"]+)\"").Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)).Distinct().ToList())
            await site.Get(page);
        await site.Get("pages/logs.aspx");
        Assert.Contains("السجل", site.Html);
    }

    [Fact]
    public async Task The_log_lists_what_insert_log_wrote()
    {
        // The Guid makes the text unique, so the assertion cannot pass on a row left by an earlier
        // run.
        string text = "سجل تجربة " + Guid.NewGuid().ToString("N");
        Site.Sql($"insert into logs(log_text) values('{text}')");
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/logs.aspx");
        Assert.Contains(text, site.Html);
    }

    [Fact]
    public async Task Unlicensed_activation_shows_the_machine_id_and_the_server_refuses()
    {
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/contact_us.aspx");
        // The label must hold exactly 16 uppercase hexadecimal characters.
        Assert.Matches("id=\"[^\"]*ASPxLabel2\"[^>]*>[0-9A-F]{16}<", site.Html);

        // Argument 1 sends a request with a name and a phone. Unlicensed, the panel must answer
        // with the refusal text.
        await site.PostBack("ctl00$MainContent$contacts1$ASPxCallbackPanel1", "1",
            new() { ["ctl00$MainContent$contacts1$cus_name_add"] = "عميل", ["ctl00$MainContent$contacts1$cus_gsm_add"] = "0500000000" });
        Assert.Contains("*لم يتم تسجيل الطلب*", site.Html);

        // Argument 2 must answer with the text to contact the team, and hd_valid must stay empty.
        await site.PostBack("ctl00$MainContent$contacts1$ASPxCallbackPanel1", "2");
        Assert.Contains("*تواصل مع فريق البرنامج لتجديد الإشتراك*", site.Html);
        Assert.Equal("0", Site.Sql("select count(*) from hd_valid"));
    }
}
