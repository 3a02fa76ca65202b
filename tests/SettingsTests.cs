// Currencies and rates, settings, companies and branches, users and roles, backup, upgrade notice: through the running site.
public class SettingsTests
{
    static string Uid() => Guid.NewGuid().ToString("N").Substring(0, 8);
    static string Returning(string insert) => Site.Sql($"with r as ({insert}) select * from r");

    [Fact]
    public async Task The_upgrade_notice_shows_the_newest_notice_of_action_type_1()
    {
        string id = Uid();
        Site.Sql($"insert into app_notif(action_type,action_det,remarks,url) values (1,'قديم {id}','','/old'),(1,'إصدار {id}','ملاحظات {id}','/pages/notes-{id}'),(2,'رسالة {id}','','/other')");
        var site = new Site();
        await site.SignIn();
        await site.Get("pages/under.aspx");
        Assert.Contains($"إصدار {id} \n ملاحظات {id}", site.Html);
        Assert.Contains($"src=\"/pages/notes-{id}\"", site.Html);
        Assert.DoesNotContain($"قديم {id}", site.Html);
    }

    [Fact]
    public void A_new_rate_closes_the_period_before_it_and_entries_take_the_rate_of_their_date()
    {
        string id = Uid();
        string c = Returning($"insert into currency(name,code_name) values('عملة {id}','C{id}') returning id");
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-01-01',3.75),({c},'2024-03-01',3.8)");
        Site.Sql($"insert into currency_price(curr_id,f_date,price) values({c},'2024-02-01',3.7)");
        Assert.Equal("2024-01-01|2024-01-31|3.75\n2024-02-01|2024-02-29|3.7\n2024-03-01||3.8",
            Site.Sql($"select f_date,t_date,price from currency_price where curr_id={c} order by f_date"));

        string rows = Returning($"insert into tr_p_temps(curr_id,p_curr_id,date_,bill_id,curr_mod) values({c},0,'2024-02-10',-3,0),({c},0,'2024-02-10',-3,1) returning no_");
        string[] no = rows.Split('\n');
        Assert.Equal("3.7|1", Site.Sql($"select curr_price,p_curr_price from tr_p_temps where no_={no[0]}"));

        Site.Sql($"update tr_p_temps set curr_price=4 where no_={no[1]}; delete from currency_price where curr_id={c} and f_date='2024-02-01'; select update_curr_trs()");
        Assert.Equal("3.75", Site.Sql($"select curr_price from tr_p_temps where no_={no[0]}"));
        Assert.Equal("4", Site.Sql($"select curr_price from tr_p_temps where no_={no[1]}"));
        Assert.Equal("2024-01-01|2024-02-29", Site.Sql($"select f_date,t_date from currency_price where curr_id={c} and f_date='2024-01-01'"));
    }
}
