/*
 * Serves the offer page: first load checks permission 13, PreInit picks the mobile master, and
 * three static page methods answer client calls for item price and stock, item id lookup and unit
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DB;
using System.Net.Mail;

public partial class pages_add_offer : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(13);
            if (!pageView) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (this.Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }

    }
    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_ ,string b_tr_id)
    {
        DB.fun db1 = mohaseb.ControlBase.define_db2();
        // Int32.Parse and long.Parse here and below throw FormatException on non-numeric input;
        // tr_type_ fills two argument positions.
        double price = db1.get_item_price(item_id_, curr_name_, Int32.Parse(tr_type_), is_back_, "0", Int32.Parse(tr_type_), unit_name_);
        double qty = 0;
        // u is the u_val for this item and the named unit; quotes in the name are doubled for the
        // SQL literal, and a null name becomes empty.
        double u = double.Parse(db1.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + long.Parse(item_id_) + " and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));
        System.Data.DataTable dt = HttpContext.Current.Session["item_balance"] as System.Data.DataTable;
        if (dt != null)
        {
            // Invariant formatting keeps the filter text independent of the server culture;
            // item_name is compared with the item id.
            System.Data.DataRow[] dd = dt.Select(String.Format(System.Globalization.CultureInfo.InvariantCulture, "item_name={0} and br_id={1}", long.Parse(item_id_), long.Parse(branch_id_)));
            // Stock is shown in the chosen unit: item_qty 24 with u_val 12 gives 2; no session
            // table or no matching row leaves 0.
            if (dd.Length > 0)
                qty = double.Parse(dd[0]["item_qty"].ToString()) / u;
        }
        return new string[] { price.ToString(), qty.ToString() };

    }
    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        // A null or empty name returns null before any database call; the lookup is scoped to the
        // session's comp_id.
        if (item_name_ == null || item_name_.Length == 0) return null;
        DB.fun db1 = mohaseb.ControlBase.define_db2();
        string[] s=db1.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());
        
        if (s == null) return null;
        return s;
    }
    [System.Web.Services.WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetCities( item_id_);

    }
}
