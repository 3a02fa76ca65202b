/*
 * Edits the sys_conf settings table, where each row is keyed by a numeric id. On first load it
 * fills the printer list from the printers installed on the server host, then fetch_date puts each
 * row's value_ into the control mapped to its id. The save button calls save_date, which writes
 * every control back with one UPDATE per id. Check boxes are stored as "0" or "1". The grid
 * handlers only set editor focus and a default for new rows.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using System.Data;
using System.Drawing.Printing;

public partial class userControls_setting_others : mohaseb.ControlBase
{
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    protected new ASP.global_asax ApplicationInstance
    {

        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session info is reset and permission 23 is checked on every request, before any settings
        // are loaded.
        base.reset_sessions_info();

        //verify pages permission
        base.VerifyPermission(23);

        if (!IsPostBack)
        {
            // Cleared before filling so the list holds only the printers currently installed.
            thermal_printer_name.Items.Clear();
            foreach (String st in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                thermal_printer_name.Items.Add(st);
            }

            // Runs after the printer list is filled, so the saved printer name is set on a combo
            // that already has its items.
            fetch_date();

        }

    }

    protected void Page_Init(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Ids with no mapping are ignored, and row order does not matter. The (int) casts require the
    /// id column to come back as a 32-bit integer, otherwise they throw.
    /// </summary>
    private void fetch_date()
    {
        DB.fun f = base.define_db();


        DataTable res = f.Get_Data("select * from sys_conf");
        if (res != null && res.Rows.Count > 0)
        {
            foreach (DataRow r in res.Rows)
            {
                if ((int)r["id"] == 10)
                    printer_type.Value = r["value_"].ToString();

                else if ((int)r["id"] == 11)
                    avg_type.Value = r["value_"].ToString();
                else if ((int)r["id"] == 1)
                    cash_type_rl.Value = r["value_"].ToString();
                else if ((int)r["id"] == 8)
                    thermal_remarks.Text = r["value_"].ToString();
                else if ((int)r["id"] == 9)
                    thermal_printer_name.Text = r["value_"].ToString();
                
                else if ((int)r["id"] == 12)
                    account_remarks.Text = r["value_"].ToString();
                
                else if ((int)r["id"] == 7)
                {
                    // Only the exact string "0" unchecks; any other value, including an empty
                    // string, checks the box. The same rule holds for every check-box setting
                    // below.
                    if (r["value_"].ToString() == "0")
                        qty_nevgative.Checked = false;
                    else
                        qty_nevgative.Checked = true;

                }

                else if ((int)r["id"] == 13)
                {
                    if (r["value_"].ToString() == "0")
                        cost_price.Checked = false;
                    else
                        cost_price.Checked = true;

                }

                else if ((int)r["id"] == 14)
                {
                    if (r["value_"].ToString() == "0")
                        doc_negative.Checked = false;
                    else
                        doc_negative.Checked = true;

                }

                else if ((int)r["id"] == 15)
                {
                    if (r["value_"].ToString() == "0")
                        item_price_edit.Checked = false;
                    else
                        item_price_edit.Checked = true;

                }

                else if ((int)r["id"] == 16)
                {
                    if (r["value_"].ToString() == "0")
                        paid_amount.Checked = false;
                    else
                        paid_amount.Checked = true;

                }


                else if ((int)r["id"] == 17)
                {
                    if (r["value_"].ToString() == "0")
                        bill_type.Checked = false;
                    else
                        bill_type.Checked = true;

                }


                else if ((int)r["id"] == 18)
                {
                    if (r["value_"].ToString() == "0")
                        qr_bill.Checked = false;
                    else
                        qr_bill.Checked = true;

                }


                else if ((int)r["id"] == 19)
                {
                    if (r["value_"].ToString() == "0")
                        print_bill.Checked = false;
                    else
                        print_bill.Checked = true;

                }

                else if ((int)r["id"] == 21)
                {
                    if (r["value_"].ToString() == "0")
                        cost_center.Checked = false;
                    else
                        cost_center.Checked = true;

                }


                else if ((int)r["id"] == 24)
                    bank_type_rl.Value = r["value_"].ToString();

                
                else if ((int)r["id"] == 25)
                {
                    if (r["value_"].ToString() == "0")
                        end_date.Checked = false;
                    else
                        end_date.Checked = true;

                }




            }
        }

    }

    /// <summary>
    /// Sends a separate UPDATE for each id, and single quotes in text values are doubled. An UPDATE
    /// changes only rows that already exist, so an id missing from sys_conf is not created.
    /// </summary>
    private void save_date()
    {
        DB.fun f = base.define_db();

        string query = "";
        // The combos and radio lists read through Value.ToString() must have a selected value
        // here.
        query = "update sys_conf set value_='" + printer_type.Value.ToString().Replace("'", "''") + "' where id=10";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + avg_type.Value.ToString().Replace("'", "''") + "' where id=11";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + cash_type_rl.Value.ToString().Replace("'", "''") + "' where id=1";
        f.excute_query_update_del(query);
        query = "update sys_conf set value_='" + thermal_remarks.Text.Replace("'", "''") + "' where id=8";
        f.excute_query_update_del(query);
        query = "update sys_conf set value_='" + thermal_printer_name.Text.Replace("'", "''") + "' where id=9";
        f.excute_query_update_del(query);
        
        
        query = "update sys_conf set value_='" + account_remarks.Text.Replace("'", "''") + "' where id=12";
        f.excute_query_update_del(query);
        
        // Writes 1 or 0, which fetch_date reads back through its "0" test.
        query = "update sys_conf set value_='" + (qty_nevgative.Checked ? 1 : 0) + "' where id=7";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (cost_price.Checked ? 1 : 0) + "' where id=13";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (doc_negative.Checked ? 1 : 0) + "' where id=14";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (item_price_edit.Checked ? 1 : 0) + "' where id=15";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (paid_amount.Checked ? 1 : 0) + "' where id=16";
        f.excute_query_update_del(query);
        
        query = "update sys_conf set value_='" + (bill_type.Checked ? 1 : 0) + "' where id=17";
        f.excute_query_update_del(query);
        
        query = "update sys_conf set value_='" + (qr_bill.Checked ? 1 : 0) + "' where id=18";
        f.excute_query_update_del(query);
        
        query = "update sys_conf set value_='" + (print_bill.Checked ? 1 : 0) + "' where id=19";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (cost_center.Checked ? 1 : 0) + "' where id=21";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + bank_type_rl.Value.ToString().Replace("'", "''") + "' where id=24";
        f.excute_query_update_del(query);

        query = "update sys_conf set value_='" + (end_date.Checked ? 1 : 0) + "' where id=25";
        f.excute_query_update_del(query);
    }

  

    /// <summary>
    /// Moves focus to the name editor when the edit form opens.
    /// </summary>
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "name")
            e.Editor.Focus();
    }
    /// <summary>
    /// New rows start with is_active set to 1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["is_active"] = 1;

    }

   

   

    /// <summary>
    /// Saves only; the controls keep their posted values and are not reloaded from the table.
    /// </summary>
    protected void ASPxFormLayout1_E2_Click(object sender, EventArgs e)
    {

        save_date();
    }
}
