using System.Data.Odbc;

namespace DB
{
    public partial class fun
    {
        // Rebuilds items_cost_calc, the stock and cost ledger of the reports. It throws on failure, so a background
        // calculation can show the error.
        public void recreate_items_calc()
        {
            using (OdbcConnection conn = open())
            using (OdbcCommand cmd = new OdbcCommand("select recreate_items_calc()", conn) { CommandTimeout = 600 })
                cmd.ExecuteNonQuery();
        }
    }
}
