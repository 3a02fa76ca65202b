/*
 * Maintains currencies and their dated prices in two grids. Selecting a currency sends its id in a
 * callback, which filters the price grid and remembers the id for new rows. Each insert, update or
 * delete of a price starts a separate thread that calls update_curr_trs in the database. Edit
 * rights follow page right 14.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using mohaseb;
using DevExpress.Web;

public partial class userControls_currency : ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        
        // Checked on every request, including callbacks, not only on the first load.
        VerifyPermission(14);


        if (!IsPostBack)
        {
            VerifyPermission(14);

            // The first grid gets only the insert and edit flags; the price grid also gets delete.
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;

            ASPxGridView2.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView2.SettingsDataSecurity.AllowEdit = pageEdit;
            ASPxGridView2.SettingsDataSecurity.AllowDelete = pageDelete;

            ASPxGridView1.DataBind();
        }

        
    }
 
    protected void ASPxGridView2_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        #region initNew
        // New price rows default to today's date and, once a currency has been chosen, to that
        // currency.
        e.NewValues["f_date"] = DateTime.Now.Date;

        DB.fun db = define_db();

        // A null or "0" session id leaves curr_id empty in the new row.
        if (Session["curr_id"] != null && !Session["curr_id"].ToString().Equals("0")
            )
        {

            e.NewValues["curr_id"] = int.Parse(Session["curr_id"].ToString());


        }

        #endregion
    }
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
       

    }
    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            
            // The callback parameter is the currency id, and both select parameters receive it. It
            // is also saved in the session for later new-row defaults.
            SqlDataSource2.SelectParameters["curr_id"].DefaultValue = e.Parameters.ToString();
            SqlDataSource2.SelectParameters["curr_id2"].DefaultValue = e.Parameters.ToString();

            

            Session["curr_id"] = e.Parameters.ToString();

            ASPxGridView2.DataBind();
        }
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("name"))
        {
            e.Editor.Focus();
        }

        // Editors that are not text boxes return here without a client KeyDown handler.
        ASPxTextBox _txt = e.Editor as ASPxTextBox;

        if (_txt == null)
            return;


        ((TextEditClientSideEvents)(_txt.ClientSideEvents)).KeyDown = "editor_KeyDown";

    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName.Equals("price"))
        {
            e.Editor.Focus();
        }

        ASPxTextBox _txt = e.Editor as ASPxTextBox;

        if (_txt == null)
            return;


        ((TextEditClientSideEvents)(_txt.ClientSideEvents)).KeyDown = "editor_KeyDown2";
    }
    protected void ASPxGridView2_RowUpdated(object sender, DevExpress.Web.Data.ASPxDataUpdatedEventArgs e)
    {
        update_curr_tr_thread();
    }
    protected void ASPxGridView2_RowInserted(object sender, DevExpress.Web.Data.ASPxDataInsertedEventArgs e)
    {
        update_curr_tr_thread();
    }
    protected void ASPxGridView2_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        update_curr_tr_thread();
    }
    private void update_curr_tr()
    {
        DB.fun db = define_db();
        string sql = @"select update_curr_trs()";
        db.excute_query_update_del(sql);
    }
    /// <summary>
    /// Each call starts its own thread, so the grid's row event returns without waiting for
    /// update_curr_trs to finish.
    /// </summary>
    private void update_curr_tr_thread()
    {

        ThreadStart ts = new ThreadStart(update_curr_tr);
        Thread _th = new Thread(ts);
        _th.Start();
    }


}
