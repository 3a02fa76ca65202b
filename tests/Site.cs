/*
 * Drives the running site over HTTP as a browser would for the tests. Each instance holds one
 * cookie-keeping HttpClient. Get and PostBack pass every response through Read, which records the
 * final URL and HTML and fails the test on a non-success status. PostBack rebuilds the form from
 * the inputs of the last HTML, so a page must be loaded first; SignIn is a Get of the login page
 * followed by a postback of its fields. Sql runs one statement through psql against the same
 * database and returns its trimmed output.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

// A browser's part: keeps the cookies, loads pages and posts a control's event back with the page's fields.
public class Site
{
    /// <summary>
    /// SessionId in SettingsTests also uses this root to look up the session cookie.
    /// </summary>
    public static readonly string Root = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
    readonly HttpClient http;
    public string Url { get; private set; }
    public string Html { get; private set; }

    public Site()
    {
        // Each Site has its own CookieContainer, so each instance is a separate browser session.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };
    }

    public async Task<string> Get(string path)
    {
        return await Read(await http.GetAsync(path));
    }

    // Posts the form of the page last loaded: its fields, the given ones, and the event's target and argument.
    public async Task<string> PostBack(string target, string argument = "", Dictionary<string, string> fields = null)
    {
        // The fields come from the last HTML, which is null until a page has been loaded.
        var form = Fields(Html);
        // Given fields override the scraped values of the same name.
        if (fields != null) foreach (var f in fields) form[f.Key] = f.Value;
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        return await Read(await http.PostAsync(Url, new FormUrlEncodedContent(form)));
    }

    public async Task SignIn(string user = "admin", string password = "admin")
    {
        await Get("Account/Login.aspx");
        // The target is empty: posting the login button's name and caption as a field is how the
        // server sees that button clicked.
        await PostBack("", "", new() { ["ctl00$MainContent$user_name"] = user, ["ctl00$MainContent$password"] = password, ["ctl00$MainContent$btn_login"] = "دخول" });
    }

    async Task<string> Read(HttpResponseMessage r)
    {
        // HttpClient follows redirects, so this is the address finally shown, not the one asked
        // for.
        Url = r.RequestMessage.RequestUri.ToString();
        Html = await r.Content.ReadAsStringAsync();
        // Html is stored before the check, and the failure message carries the status, the URL and
        // the body.
        Assert.True(r.IsSuccessStatusCode, $"{(int)r.StatusCode} {Url}\n{Html}");
        return Html;
    }

    static Dictionary<string, string> Fields(string html)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type") ?? "text";
            // Buttons are left out, since a browser sends only the one clicked. Checkboxes and
            // radios are left out even when checked, so tests must post any they want on.
            if (name == null || type is "submit" or "button" or "checkbox" or "radio") continue;
            form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
        }
        return form;
    }

    static string Attr(string tag, string name)
    {
        // The match needs whitespace before the attribute and a double-quoted value. "data-name"
        // does not match "name", and a single-quoted or unquoted value gives null.
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    // What the database holds, where no page shows it.
    public static string Sql(string sql)
    {
        // With -t and -A, psql prints rows one per line and columns joined by '|'. The password
        // goes through PGPASSWORD.
        var p = Process.Start(new ProcessStartInfo("psql", new[] { "-h", "127.0.0.1", "-U", "mohaseb", "-d", Environment.GetEnvironmentVariable("DB_NAME") ?? "mohaseb", "-tAc", sql })
        { RedirectStandardOutput = true, RedirectStandardError = true, Environment = { ["PGPASSWORD"] = "mohaseb" } });
        // Standard output is read to its end before waiting, so a large result cannot fill the
        // pipe and stall the exit.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd());
        // The trim drops psql's trailing newline, so a single value compares directly.
        return output.Trim();
    }
}
