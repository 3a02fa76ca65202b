/*
 * Code-behind for an items screen: a main grid (ASPxGridView1) for items, a detail grid
 * (ASPxGridView4) for an item's extra units and barcodes, popups that add item types and units,
 * and toolbar actions that export the grid or print one item's barcode label. Each grid insert,
 * update and delete handler builds its own SQL with string.Format, runs it through the object from
 * define_db, and then sets e.Cancel so the grid does not also write through its data source.
 * Session values are loaded into the comp_id, user_id and br_id fields at the start of each
 * request and callback, and the combo box's value is used as the company id in inserts and
 * deletes. The client learns the outcome through JSProperties such as cpError and cpUpdate, and
 * the hidden field value cbVal holds the item id used by the detail grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Configuration;
using DevExpress.Web;
using System.Data;
using System.IO;
using mohaseb;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using MenuItem = DevExpress.Web.MenuItem;



public partial class userControls_items : mohaseb.ControlBase
{
    /// <summary>
    /// Defaults only; get_user_info overwrites all three from Session before any handler uses them.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
    #region ajax
    /// <summary>
    /// Session info and the permission check (9) run on every request, callbacks included. Toolbar
    /// visibility, the combo selection and the first data bind run only on the first load, because
    /// the grid and combo keep their state in later postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        base.VerifyPermission(9);
        if (!IsPostBack)
        {
            get_user_info();
            // Starts the detail grid's item id at "0", so before any item is chosen the "-1"
            // callback binds unit_item rows for item 0.
            hf.Set("cbVal", "0");
            base.VerifyPermission(9);

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible =
              this.pageAdd;

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New2").ClientVisible =
              this.pageAdd;

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible =
              this.pageAdd;

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible =
              this.pageEdit;

            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible =
             this.pageDelete;


            // The combo is bound and set to its first entry before the grid binds, so
            // ASPxComboBox1.Value is set when the insert, delete and item-type callbacks read it
            // as the company id.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;

            ASPxGridView1.DataBind();
            Page.Title = "الأصناف";
            
        }
    }
    private void get_user_info()
    {
        // The base class refreshes session data first; each ToString after it throws if that
        // Session key is missing.
        base.reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a '...' SQL literal, e.g. O'Neil becomes
    /// O''Neil. Null stays null, and string.Format then renders it as an empty string, so '{0}'
    /// becomes ''.
    /// </summary>
    private static object sql_text(object value)
    {
        if (value == null)
            return null;
        return value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Turns null, DBNull or blank input into null, and anything else into a culture-invariant
    /// decimal string for unquoted numeric slots, e.g. "12.50" gives "12.50". Input that is not
    /// numeric throws FormatException.
    /// </summary>
    private static object sql_number(object value)
    {
        if (value == null || value == DBNull.Value || value.ToString().Trim().Length == 0)
            return null;
        return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }


    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        // Puts the cursor in the name editor when the edit form opens.
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();
    }
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // A new item starts with unit 0, today's date without a time part, and is_active set to 1.
        e.NewValues["unit_id"] = 0;
        e.NewValues["o_date"] = DateTime.Now.Date;
        e.NewValues["is_active"] = 1;
    }
    /// <summary>
    /// Stored in ViewState so the value survives postbacks; returns 650 until it is set.
    /// </summary>
    private int StartLeft
    {
        get
        {
            if (ViewState["StartLeft"] == null)
                return 650;
            return (int)ViewState["StartLeft"];

        }
        set { ViewState["StartLeft"] = value; }
    }
    /// <summary>
    /// Same ViewState pattern as StartLeft, with 270 as the default.
    /// </summary>
    private int StartTop
    {
        get
        {
            if (ViewState["StartTop"] == null)
                return 270;
            return (int)ViewState["StartTop"];

        }
        set { ViewState["StartTop"] = value; }
    }
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        // Publishes the error count to the client as a string. Setting it to null when there are
        // no errors stops an earlier count from staying on the client.
        if (e.Errors.Count>0)
        {
            ASPxGridView1.JSProperties["cpError"] = e.Errors.Count.ToString();
        }
        else
            ASPxGridView1.JSProperties["cpError"] = null;
    }
    /// <summary>
    /// Keeps only the first message for a column; a later error for the same column is dropped, not
    /// overwritten.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }


    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
        // ShowOnPageLoad opens the add popup when the page renders after this postback.
        popup_add.ShowOnPageLoad = true;
    }
    protected void ASPxButton1_Click1(object sender, EventArgs e)
    {
        popup_add.ShowOnPageLoad = true;
    }
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        // "1" adds an item type and "2" adds a unit; any other non-empty parameter does nothing.
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.Equals("1"))
            {
                DB.fun db = base.define_db();
                // The item type is stored under the company chosen in ASPxComboBox1;
                // Value.ToString() throws if nothing is selected.
                string sql = string.Format("insert into item_type (name,comp_id) values('{0}','{1}')", sql_text(item_type_add.Text), sql_text(ASPxComboBox1.Value.ToString()));
                int cnt = db.excute_query_update_del(sql);
                // When no row was inserted, the popup is left open so the user can retry.
                if (cnt <= 0)
                {
                    return;
                }
                popup_add.ShowOnPageLoad = false;
            }
            else if (e.Parameter.Equals("2"))
            {
                DB.fun db = base.define_db();
                // The same text goes into both name and code, because {0} is used twice.
                string sql = string.Format("insert into units (name,code) values('{0}','{0}')", sql_text(unit_add.Text));
                int cnt = db.excute_query_update_del(sql);
                if (cnt > 0)
                    ASPxPopupControl2.ShowOnPageLoad = false;
            }
        }
    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        // Each toolbar button is matched by its Name; unknown names fall through and do nothing.
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                {
                    DB.fun db_class = new DB.fun();
                    // PDF export goes through the helper's export_pdf with this control and the
                    // Exporter; the XLS and XLSX cases write directly to the response.
                    db_class.export_pdf(this, Exporter, "بيانات الأصناف");
                    
                }
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("بيانات الأصناف");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("بيانات الأصناف");
                break;
            case "Import":
                Response.Redirect("excel_import.aspx");
                break;
            case "barcode_a4":
                // Cells per row and total cells come from appSettings and are parsed with the
                // current culture; a missing key makes float.Parse throw.
                float cnt_per_row = float.Parse(ConfigurationManager.AppSettings["a4_each_row"]);
                float cnt_all = float.Parse(ConfigurationManager.AppSettings["a4_cells_cnt"]);
                print_barcode_a4(cnt_per_row, cnt_all);
                break;
            case "barcode_thr":
                float cnt_per_row2 = float.Parse(ConfigurationManager.AppSettings["thr_each_row"]);
                float cnt_all2 = float.Parse(ConfigurationManager.AppSettings["thr_cells_cnt"]);
                // The thermal label path renders one bitmap; cnt_per_row2 and cnt_all2 are passed
                // through as parameters.
                print_barcode_bitmap(cnt_per_row2, cnt_all2);
                break;
            
        }
    }
    #endregion
    #region print
    /// <summary>
    /// Builds a one-page A4 PDF filled with copies of the focused item's label (barcode image, then
    /// barcode text, name and price with currency) and streams it to the browser as the response.
    /// </summary>
    void print_barcode_a4(float cnt_per_row,float cnt_all)
    {
        MemoryStream workStream = new MemoryStream();
        // The focused row of the main grid picks the item; with no focused row the id is empty and
        // the method returns before writing anything.
        string id = Convert.ToString(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }));
        if (id == null || id.Length == 0)
            return;
        DB.fun db = base.define_db();
        // barcode2 is the current database time as yyyymmddhh24miss text, loaded alongside the
        // item as a fallback barcode.
        DataTable dt_items = db.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,(select code_name from currency b where b.id=a.curr_id ) curr_code,to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + id);
        if (dt_items == null || dt_items.Rows.Count == 0)
            return;
        // An item without a barcode gets the timestamp value in memory and in the items table, so
        // later prints reuse the same code.
        if (dt_items.Rows[0]["barcode"].ToString().Length == 0)
        {
            dt_items.Rows[0]["barcode"] = dt_items.Rows[0]["barcode2"];
            db.excute_query_update_del(string.Format("update items set barcode='{0}' where id={1}",
                             dt_items.Rows[0]["barcode2"], dt_items.Rows[0]["id"]));
        }
        double item_price = db.get_item_price(id,"0",1,false,"0",1,dt_items.Rows[0]["unit_name"].ToString());
        float margin_top = float.Parse(ConfigurationManager.AppSettings["a4_margin_top"]);
        float margin_bottom = float.Parse(ConfigurationManager.AppSettings["a4_margin_bottom"]);
        float margin_left = float.Parse(ConfigurationManager.AppSettings["a4_margin_left"]);
        float margin_right = float.Parse(ConfigurationManager.AppSettings["a4_margin_right"]);
        // Page margins come from the four a4_margin_* settings; PdfDocument takes them in the
        // order left, right, top, bottom.
        Document pdfDoc = new Document(PageSize.A4,  margin_left,margin_right,margin_top,
                                margin_bottom);
        PdfWriter writer = PdfWriter.GetInstance(pdfDoc, workStream);

        //  Open the Document for writing
        pdfDoc.Open();

        PdfContentByte cb = writer.DirectContent;
        BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
        cb.SetFontAndSize(bf, 1.3f);

        Barcode128 barcode39 = new Barcode128();
        barcode39.TextAlignment = Element.ALIGN_CENTER;

        //The text you want to transform.
        barcode39.Code = dt_items.Rows[0]["barcode"].ToString();
        barcode39.StartStopText = false;
        barcode39.CodeType = Barcode.CODE128;
        barcode39.Extended = true;//You need to use Extended=true for the Full Ascii mode.
        // With Font null the bars are drawn without human-readable text; the code is printed in
        // the paragraph below the image.
        barcode39.Font = null;//Use this to avoid writing the text with the barcode font.
        float cell_padding = float.Parse(ConfigurationManager.AppSettings["a4_cell_padding"]);
        iTextSharp.text.Image img = barcode39.CreateImageWithBarcode(cb, iTextSharp.text.BaseColor.Black, iTextSharp.text.BaseColor.Black);
        // Fits the image to one cell's width and half a cell row's height. For example, with A4 at
        // 595×842 points, 4 per row, 40 cells and padding 2: width 595/4−2 = 146.75 and height
        // 842/(2×10)−4 = 38.1.
        img.ScaleToFit(PageSize.A4.Width / cnt_per_row-cell_padding, PageSize.A4.Height / (2 * (cnt_all / cnt_per_row))-(cell_padding*2));
        string text=dt_items.Rows[0]["barcode"].ToString() + "\n" + dt_items.Rows[0]["name"].ToString() + "\n" + item_price + " " + dt_items.Rows[0]["curr_code"].ToString()  ;
        string data = dt_items.Rows[0]["name"].ToString();
        string file_font = Server.MapPath("~/Content/times.ttf");
       
        // The embedded TrueType font with Identity-H encoding lets the Arabic item name render in
        // the PDF.
        BaseFont bf_ar = BaseFont.CreateFont(file_font, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        iTextSharp.text.Font myfont1 = new iTextSharp.text.Font(bf_ar, float.Parse(ConfigurationManager.AppSettings["a4_font_size"]), iTextSharp.text.Font.NORMAL, BaseColor.Black);

        // The table always has four columns, and right-to-left run direction keeps Arabic text in
        // the right order inside each cell.
        PdfPTable tbl = new PdfPTable(4);
        tbl.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        tbl.WidthPercentage = 100;
        PdfPCell cell = new PdfPCell();
        cell.Padding = cell_padding;
        img.Alignment = Element.ALIGN_CENTER;
        cell.AddElement(img);

        Phrase ph = new Phrase(text, myfont1);
        Chunk chunk = new Chunk();
        Paragraph p = new Paragraph(ph);
        p.Alignment = Element.ALIGN_CENTER;
        cell.AddElement(p);
        // The same cell object is added cnt_all times, so every label on the page is identical;
        // for example, 40.0 adds 40 cells.
        for (int i = 0; i < cnt_all; i++)
            tbl.AddCell(cell);
        pdfDoc.Add(tbl);

        //  Close the Documents
        pdfDoc.Close();
        writer.Close();

        Response.ContentType = "application/pdf";
        // The file name is the item's name with .pdf added.
        Response.AddHeader("content-disposition", "filename=" + data + ".pdf");
        Response.BinaryWrite(workStream.ToArray());
        // Ends the request so no page markup follows the PDF bytes.
        Response.End();

    }
    /// <summary>
    /// Renders the focused item's label as a PNG (barcode on top, text below), saves it under
    /// UploadFiles, keeps its path in Session["barcode"], and sends it to a printer when system
    /// setting 9 is not empty.
    /// </summary>
    void print_barcode_bitmap(float cnt_per_row, float cnt_all)
    {
        DB.fun db = base.define_db();
        // Cleared first so the value from an earlier print does not remain when this call returns
        // early.
        Session["barcode"] = null;
        MemoryStream workStream = new MemoryStream();
        string id = Convert.ToString(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }));
        if (id == null || id.Length == 0)
            return;

        DataTable dt_items = db.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,(select code_name from currency b where b.id=a.curr_id ) curr_code,to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + id);
        if (dt_items == null || dt_items.Rows.Count == 0)
            return;
        // Same fallback as the A4 path: an item without a barcode gets the timestamp and keeps it
        // in the database.
        if (dt_items.Rows[0]["barcode"].ToString().Length == 0)
        {
            dt_items.Rows[0]["barcode"] = dt_items.Rows[0]["barcode2"];
            db.excute_query_update_del(string.Format("update items set barcode='{0}' where id={1}",
                         dt_items.Rows[0]["barcode2"], dt_items.Rows[0]["id"]));
        }
        double item_price = db.get_item_price(id,"0",1,false, "0", 1, dt_items.Rows[0]["unit_name"].ToString());

        string text =dt_items.Rows[0]["barcode"].ToString() + "\n" + dt_items.Rows[0]["name"].ToString() + "\n" + item_price + " " + dt_items.Rows[0]["curr_code"].ToString() ;
        string data = dt_items.Rows[0]["name"].ToString();
     
        Barcode128 barcode39 = new Barcode128();
        barcode39.CodeType = Barcode.CODE128;
        // Unlike the A4 label, this barcode gets a generated checksum, and the checksum is
        // included in the text.
        barcode39.ChecksumText = true;
        barcode39.GenerateChecksum = true;
        barcode39.StartStopText = false;
        barcode39.Code =dt_items.Rows[0]["barcode"].ToString();

        

        float w = float.Parse(ConfigurationManager.AppSettings["thr_cell_w"]);
        float h = float.Parse(ConfigurationManager.AppSettings["thr_cell_h"]);
        // Converts each configured size by dividing by 2.539993 and multiplying by 10. For
        // example, thr_cell_h = 30 gives 118.11, and the bitmap is 118 pixels high once the value
        // is cast to int.
        w = ((w / 2.539993f) *10);
        h = ((h / 2.539993f) * 10);
        
        db.insert_log("w:h="+w+":"+h);

        Bitmap bmp = new Bitmap((int)w, (int)h);
        Graphics thumbNailGraph = Graphics.FromImage(bmp);
        thumbNailGraph.Clear(Color.White);


        Bitmap bmpBarcode = barcode_bitmap.create(barcode39, Color.Black, Color.White);
        // The barcode is stretched into the top 40% of the label, e.g. 47 of 118 pixels.
        thumbNailGraph.DrawImage(bmpBarcode, 0, 0,  w, (int)(h*0.4));

        // The text block fills the remaining 60% below the barcode (from y=47, 70 high for
        // h=118.11), centred both ways.
        System.Drawing.Rectangle thumbDestRect = new System.Drawing.Rectangle(0, (int)(h * 0.4), (int)w, (int)(h*0.6)); 
        StringFormat stringFormat = new StringFormat();
        stringFormat.LineAlignment = StringAlignment.Center;
        stringFormat.Alignment = StringAlignment.Center;

        thumbNailGraph.DrawString(text, new System.Drawing.Font("Arial", 8, FontStyle.Regular), SystemBrushes.WindowText, thumbDestRect, stringFormat);
        
        // The file name is built from the item id, so each print overwrites that item's earlier
        // image.
        bmp.Save(MapPath ("~/UploadFiles/" + dt_items.Rows[0]["id"].ToString() + "_item.png"));
        Session["barcode"] = MapPath("~/UploadFiles/" + dt_items.Rows[0]["id"].ToString() + "_item.png");
        
        string printer_b = base.get_sys_conf("9");
            
        if (printer_b.Length > 0)
        {
            if (Session["barcode"]==null)
                Session["barcode"] = "0";
           
            Printer.ReceiptPrint prn_print= new Printer.ReceiptPrint();
            // The printer receives the value from setting 9, the saved image path and the upload
            // folder.
            prn_print.Print_barcode(printer_b, Session["barcode"].ToString(), MapPath("~/UploadFiles/"));
            
        }

    }
    #endregion
    #region call back panel
    /// <summary>
    /// Reloads ASPxGridView4 for an item. Any parameter other than "-1" is used as the item id;
    /// "-1" cancels an open edit and goes back to the id held in hf's cbVal.
    /// </summary>
    protected void callbackPanel_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length > 0)
        {
            DB.fun db = base.define_db();
            if (e.Parameter.Equals("-1"))
            {

                ASPxGridView4.CancelEdit();
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = hf.Get("cbVal").ToString();
            }
            else
            {
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = e.Parameter;
                ASPxGridView4.DataBind();

            }

        }
    }

    protected void ASPxGridView4_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {

        // Pre-fills the new unit row with the name of the item focused in the main grid; only the
        // name of the two values read is used.
        object[] row_vals = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name", "unit_id" }) as object[];

        if (row_vals.Length > 0)
        {
            e.NewValues["item_name"] = row_vals[0];

        }
    }

    protected void ASPxGridView4_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "unit_name")
            e.Editor.Focus();
    }

    /// <summary>
    /// Inserts an extra unit for the item whose id is in hf's cbVal. abs() stores the unit value as
    /// positive, so -3 is saved as 3.
    /// </summary>
    protected void ASPxGridView4_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        object[] parmVls = new object[5];
        parmVls[0] = sql_number(hf.Get("cbVal"));
        parmVls[1] = sql_number(e.NewValues["unit_id"]);
        parmVls[2] = sql_number(e.NewValues["u_val"]);
        parmVls[3] = sql_text(e.NewValues["barcode"]);
        

        DB.fun db = base.define_db();
        // Index 4 of parmVls is never set and the format uses only {0} to {3}.
        string sql = string.Format("insert into unit_item(item_id,unit_id,u_val,barcode) values({0},{1},abs({2}),'{3}')", parmVls);
        int cnt = db.excute_query_update_del(sql);
        // Tells the client callback that the detail grid changed.
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        // Cancelling after a successful insert stops the grid from inserting again through its
        // data source; with zero rows the grid goes ahead with its own insert.
        if (cnt > 0)
            e.Cancel = true;
        else
            e.Cancel = false;
    }

    protected void ASPxGridView4_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

        object[] parmVls = new object[5];
        parmVls[0] = sql_number(e.Keys["item_id"]);
        parmVls[1] = sql_number(e.NewValues["unit_id"]);
        parmVls[2] = sql_number(e.NewValues["u_val"]);
        parmVls[3] = sql_number(e.Keys["id"]);
        parmVls[4] = sql_text(e.NewValues["barcode"]);
        

        DB.fun db = base.define_db();

        // The placeholders are not in order: {4} is the barcode and {3} is the row id used in the
        // WHERE clause.
        string sql = string.Format("update unit_item set item_id={0},unit_id={1},u_val=abs({2}),barcode='{4}' where id={3} ", parmVls);
        int cnt = db.excute_query_update_del(sql);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        if (cnt > 0)
            e.Cancel = true;
        else
            e.Cancel = false;
    }

    /// <summary>
    /// Deletes by the row's id key and always cancels the grid's own delete.
    /// </summary>
    protected void ASPxGridView4_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        object[] parmVls = new object[4];
        parmVls[0] = e.Keys["id"];

        DB.fun db = base.define_db();
        parmVls[0] = sql_number(parmVls[0]);
        string sql = string.Format("delete from unit_item  where id={0} ", parmVls);
        db.excute_query_update_del(sql);


        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }
    #endregion
    #region extend

    /// <summary>
    /// Adds an item under the company chosen in the combo, then adds an optional extra unit row
    /// when a second unit and its factor are given.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        // Missing opening quantity and cost become 0 before sql_text, so the quoted slots get '0'
        // instead of ''.
        if (e.NewValues["o_qty"] == null) e.NewValues["o_qty"] = 0;
        if (e.NewValues["o_cost"] == null) e.NewValues["o_cost"] = 0;
        
        object[] parmVls = new object[15];
        parmVls[0] = sql_text(e.NewValues["name"]);
        parmVls[1] = e.NewValues["item_type_id"];
        parmVls[2] = e.NewValues["is_active"];
        parmVls[3] = e.NewValues["o_qty"];
        parmVls[4] = e.NewValues["o_cost"];
        parmVls[5] = e.NewValues["o_date"];
        parmVls[6] = e.NewValues["e_date"];
        if (parmVls[5]!=null)
            parmVls[5] = Convert.ToDateTime(parmVls[5], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");

        parmVls[6] = e.NewValues["e_date"];
        if (parmVls[6] != null)
            parmVls[6] = Convert.ToDateTime(parmVls[6], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        parmVls[7] = sql_text(e.NewValues["remarks"]);
        parmVls[8] = e.NewValues["unit_id"];
                    
        parmVls[9] = sql_text(e.NewValues["barcode"]);
        parmVls[10] = ASPxComboBox1.Value;

        parmVls[11] = e.NewValues["unit_item_id"];
        parmVls[12] = e.NewValues["unit_item_val"];



        parmVls[1] = sql_text(parmVls[1]);
        parmVls[2] = sql_text(parmVls[2]);
        parmVls[3] = sql_text(parmVls[3]);
        parmVls[4] = sql_text(parmVls[4]);
        parmVls[8] = sql_text(parmVls[8]);
        parmVls[10] = sql_text(parmVls[10]);
        parmVls[11] = sql_text(parmVls[11]);
        parmVls[12] = sql_number(parmVls[12]);
        // e_date appears in both the column list and the VALUES list only when set, so the two
        // lists keep the same length. A blank barcode is stored as NULL through the CASE
        // expression. o_br_id is set to the company's lowest branch id that is 0 or higher.
        string sql = string.Format("INSERT INTO items(name, item_type_id, is_active, o_qty, o_cost, o_date" +
            (parmVls[6] != null ? ",e_date" : "") + ",  remarks, unit_id, barcode,comp_id,o_br_id) \r\n        VALUES ('{0}','{1}','{2}','{3}','{4}','{5}'" +
            (parmVls[6] != null ? ",'{6}'" : "") + ",'{7}','{8}',(case when '{9}'='' then null else '{9}' end),'{10}',(select id from branches where comp_id='{10}' and id>=0 order by id limit 1))", parmVls);
        DB.fun db = base.define_db();
        int cnt = db.excute_query_update_del(sql);
        if (cnt > 0)
        {
            //insert unit dependant
            if (e.NewValues["unit_item_id"] != null && e.NewValues["unit_item_val"] != null  && e.NewValues["unit_item_val"].ToString() != "0" && !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                // The new item's id is found by name and company, so this subquery expects exactly
                // one item with that name in the company.
                sql =  string.Format("insert into unit_item(item_id,unit_id,u_val)\r\nvalues((select id from items where name='{0}' and comp_id='{10}'),'{11}',abs({12}::numeric))", parmVls);
                db.excute_query_update_del(sql);
            }
            // Cancelling the grid insert and closing the edit form happen only when the items
            // insert wrote a row.
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
    }
    /// <summary>
    /// Updates the item row, copies the barcode to the item's unit_item row for its main unit, and
    /// updates the extra unit row named by the unit_item_id_no key when one is given.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        if (e.NewValues["o_qty"] == null) e.NewValues["o_qty"] = 0;
        if (e.NewValues["o_cost"] == null) e.NewValues["o_cost"] = 0;

        object[] parmVls = new object[15];
        parmVls[0] = sql_text(e.NewValues["name"]);
        parmVls[1] = e.NewValues["item_type_id"];
        parmVls[2] = e.NewValues["is_active"];
        parmVls[3] = e.NewValues["o_qty"];
        parmVls[4] = e.NewValues["o_cost"];
        parmVls[5] = e.NewValues["o_date"];
        if (parmVls[5] != null)
            parmVls[5] = Convert.ToDateTime(parmVls[5], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        parmVls[6] = e.NewValues["e_date"];
        if (parmVls[6] != null)
            parmVls[6] = Convert.ToDateTime(parmVls[6], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        parmVls[7] = sql_text(e.NewValues["remarks"]);
        parmVls[8] = e.NewValues["unit_id"];
                    
        parmVls[9] = sql_text(e.NewValues["barcode"]);
        parmVls[10] = ASPxComboBox1.Value;

        parmVls[11] = e.NewValues["unit_item_id"];
        parmVls[12] = e.NewValues["unit_item_val"];
        parmVls[13] = e.Keys["id"];
        parmVls[14] = e.Keys["unit_item_id_no"];


        parmVls[1] = sql_text(parmVls[1]);
        parmVls[2] = sql_text(parmVls[2]);
        parmVls[3] = sql_text(parmVls[3]);
        parmVls[4] = sql_text(parmVls[4]);
        parmVls[8] = sql_text(parmVls[8]);
        parmVls[11] = sql_text(parmVls[11]);
        parmVls[12] = sql_number(parmVls[12]);
        parmVls[13] = sql_text(parmVls[13]);
        parmVls[14] = sql_text(parmVls[14]);
        // Unlike insert, the company is not changed here; the row is matched only by the id key in
        // {13}.
        string sql = string.Format("update items set name ='{0}', item_type_id ='{1}', is_active ='{2}'\r\n" +
            "       , o_qty ='{3}', o_cost ='{4}', o_date ='{5}' " +
            (parmVls[6] != null ? ",e_date ='{6}'" : "") + " , remarks ='{7}', unit_id ='{8}', barcode =(case when '{9}'='' then null else '{9}' end) where id ='{13}' ", parmVls);

        DB.fun db = base.define_db();
        int cnt = db.excute_query_update_del(sql);
        if (cnt > 0)
        {
             // Keeps the barcode on the main unit's unit_item row in step with the item's barcode.
             sql = string.Format("update unit_item set barcode='{9}' where item_id='{13}' and unit_id='{8}'", parmVls);
             db.excute_query_update_del(sql);

            // Same rules as on insert, and the key unit_item_id_no must also be present, because
            // it picks which unit_item row is updated.
            if (e.NewValues["unit_item_id"] != null && e.NewValues["unit_item_val"] != null && e.NewValues["unit_item_val"].ToString()!="0" &&
                e.Keys["unit_item_id_no"] != null && !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                sql = string.Format("update unit_item set unit_id='{11}',u_val=abs({12}::numeric) \r\nwhere id='{14}'", parmVls);
                db.excute_query_update_del(sql);
            }
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }

    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Opening quantity, cost and unit factor are shown through the base class's number
        // formatting.
        if (e.Column.FieldName == "o_qty" || e.Column.FieldName == "o_cost" || e.Column.FieldName == "unit_item_val")
            e.DisplayText = base.format_number(e.Value);
    }

    /// <summary>
    /// Removes an item and its prices and unit rows, but only when no bill_transactions row refers
    /// to it; otherwise the item keeps all of its data.
    /// </summary>
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        object[] parmVls = new object[4];
        parmVls[0] = sql_number(e.Keys["id"]);
        parmVls[1] = sql_number(ASPxComboBox1.Value);

        DB.fun db = base.define_db();
        string cmd = string.Format( "delete from item_price where item_id={0} and not exists(select * from bill_transactions where bill_transactions.item_id={0}) ",parmVls);
        string cmd2 = string.Format("update items set unit_id=null where id={0} and not exists(select * from bill_transactions where bill_transactions.item_id=items.id) ", parmVls);
        string cmd3 = string.Format("delete from unit_item  where item_id={0} and not exists(select * from bill_transactions where bill_transactions.item_id={0}) ",parmVls);
        string sql = string.Format("delete from items  where id={0} and comp_id={1}  and not exists(select * from bill_transactions where bill_transactions.item_id=items.id) ", parmVls);
        // The dependent statements are listed before the items delete, and each one checks
        // bill_transactions itself, so an item that is used leaves its prices and units alone.
        db.ExecuteTransaction(new string[] { cmd,cmd2,cmd3,sql});
        // Rechecks the row after the statements run: if the item still exists (used in bills, or a
        // different company), cpError tells the client the delete did not happen.
        int cnt = int.Parse(db.excute_query(string.Format("select count(*) from items where id={0} and comp_id={1}", parmVls)));

        if (cnt > 0)
            ASPxGridView1.JSProperties["cpError"] = true;
        // Always cancelled, because the SQL above already did the work.
        e.Cancel = true;


    }
    #endregion
}
