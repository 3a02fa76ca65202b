namespace ASP
{
    // The application class the designer files name; the site has no Global.asax of its own.
    public class global_asax : System.Web.HttpApplication
    {
    }
}
