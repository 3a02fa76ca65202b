// The DevExpress stand-in shows an error of a grid's row save in the grid's edit row, as the real grid does: through the running site.
public class StubErrorTests
{
    [Fact]
    public async Task A_rate_date_the_currency_already_has_is_refused_in_the_rates_grid_and_its_new_row_stays_open()
    {
        // Creates a currency and returns its id. The GUID in its name keeps each run's currency
        // distinct, so the rate rows below belong to this test alone.
        string c = Site.Sql($"with r as (insert into currency(name) values('عملة {Guid.NewGuid():N}') returning id) select id from r");
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-01-01',2)");
        string g = "ctl00$MainContent$currency1$ASPxGridView2";
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/currency.aspx");
        // The custom callback carries the currency id, and addnew then opens the grid's empty edit
        // row for the inserts below.
        await site.PostBack(g, "custom|" + c);
        await site.PostBack(g, "addnew");

        await site.PostBack(g, "insert", new() { [g + "$f_date"] = "2024-01-01", [g + "$price"] = "3" });
        // The message may sit directly in the row error or inside one td, so the pattern allows an
        // optional cell tag before the duplicate key text.
        Assert.Matches("class=\"dxgvRowError\"[^<]*(<td[^>]*>)?[^<]*duplicate key", site.Html);
        Assert.Contains($"name=\"{g}$price\" value=\"3\"", site.Html);
        // Site.Sql joins columns with '|' and rows with newlines, so this shows that only the
        // seeded rate is stored.
        Assert.Equal("2024-01-01|2", Site.Sql($"select f_date,price from currency_price where curr_id={c}"));

        await site.PostBack(g, "insert", new() { [g + "$f_date"] = "2024-02-01", [g + "$price"] = "3" });
        Assert.DoesNotContain("class=\"dxgvRowError\"", site.Html);
        // Once the insert is accepted, the edit row closes and its price input is gone.
        Assert.DoesNotContain($"name=\"{g}$price\"", site.Html);
        Assert.Equal("2024-01-01|2\n2024-02-01|3", Site.Sql($"select f_date,price from currency_price where curr_id={c} order by f_date"));
    }
}
