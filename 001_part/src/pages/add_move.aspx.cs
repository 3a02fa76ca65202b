/*
 * Gates the page on permission 6 at first load and exposes static page methods for client-side
 * lookups. ProcessRequest_qty reads the item_balance table from session, converts its quantities
 * into the chosen unit and returns six strings; the other three hand item-name, unit or end-date
 * lookups to the data layer. Having no page instance, these methods reach per-user state only
 * through HttpContext.Current.Session.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
using DB;

/// <summary>
/// Summary description for move_add
/// </summary>
public partial class pages_add_move : PageBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(6); // criteria of the page is add_move

            if(!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }

    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Cleared first so a stale "1" from an earlier mobile request does not carry over.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

    [WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, Boolean is_back_,string branch_id_,string item_date_,Boolean end_date_flag)
    {
        DB.fun dbs = ControlBase.define_db2();
        double current_balance = 0, last_qty = 0, all_qty = 0;
        string end_date="",dis="";
        // Round-tripping through long keeps only a valid integer, e.g. "0042" becomes "42";
        // non-numeric input throws.
        string item_id_sql = long.Parse(item_id_).ToString();
        // Quotes are doubled for the SQL literal, e.g. "a'b" becomes "a''b"; null becomes an empty
        // string.
        string unit_name_sql = (unit_name_ ?? "").Replace("'", "''");
        string branch_id_filter = long.Parse(branch_id_).ToString();
        string item_date_filter = (item_date_ ?? "").Replace("'", "''");

        // that part handle for BRANCH ITEM QTY ONLY

        double u_val = double.Parse(dbs.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + item_id_sql + " and b.name='" + unit_name_sql + "' "));

        DataTable t = HttpContext.Current.Session["item_balance"] as DataTable;
        // Without the session table the same six-slot shape is returned, so callers can index the
        // result unchanged.
        if (t == null) return new string[] { "0", "0", "0", "", "", "" };
        DataRow[] foundRows = null;


        foundRows = t.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, branch_id_filter));
        // get current balance as last date
        foundRows = t.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}'", item_id_sql, branch_id_filter, item_date_filter));
        // Only the first row on the given date with a positive quantity counts; with none,
        // last_qty stays 0 and end_date stays empty.
        foreach (DataRow row in foundRows)
        {
           if(double.Parse(row["item_qty"].ToString())>0)
           {
              // Dividing by u_val expresses the stored quantity in the chosen unit, e.g. 24 with
              // u_val 12 gives 2.
              last_qty = double.Parse(row["item_qty"].ToString()) / u_val;
              end_date = row["item_date"] != null && row["item_date"].ToString().Length > 0 ? Convert.ToDateTime(row["item_date"]).ToString("yyyy-MM-dd") : "";
              break;
           }
        }


        foundRows = t.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, branch_id_filter));
        foreach (DataRow row in foundRows)
        {
            // Sums every date for this item and branch in the chosen unit, while dis keeps the raw
            // quantities as "\n(date)qty" lines.
            all_qty += double.Parse(row["item_qty"].ToString()) / u_val;
            dis += "\n(" + row["item_date"].ToString() + ")" + row["item_qty"].ToString();
        }

        // COALESCE makes a missing barcode come back as an empty string.
        string barcode=dbs.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id="+item_id_sql+" and b.name='"+unit_name_sql+"'");

        // Slot order: current_balance, last_qty, all_qty, end_date, dis, barcode.
        return new string[] { current_balance.ToString(), last_qty.ToString(), all_qty.ToString(), end_date, dis,barcode };
    }

    [WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {

        if (item_name_ == null || item_name_.Length == 0)
            return null;
        DB.fun dbs = ControlBase.define_db2();
        // The lookup is scoped by the comp_id held in session.
        string[] details = dbs.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());

        if (details == null) return null;
        else return details;

    }

    [WebMethod]
    public static IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetCities(item_id_);
    }

    [WebMethod]
    public static IEnumerable ProcessRequest_end_date(int br_id_, int item_id_)
    {
        return DataProvider.GetEnd_date(br_id_, item_id_);
    }
}
