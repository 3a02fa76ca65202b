// Stand-in for the vendor's licence server, which can't be reached from here.
// It answers, but always refuses: no request is registered and no activation is granted.
public static class LicenceServer
{
    public static bool Reachable()
    {
        return true;
    }

    public static bool Request(string imei, string name, string gsm)
    {
        return false;
    }

    // "0": the subscription is not renewed.
    public static string Activate(string imei)
    {
        return "0";
    }
}
