/*
 * Lists the bills of the type given by query string t and handles its toolbar actions: export,
 * opening add_bill.aspx for a new or existing bill, and printing. Permissions are checked on every
 * request and drive which toolbar buttons are visible. Config "18" hides Edit and Delete and shows
 * the xml_ column. Print stores the focused bill id and type in session and can save a QR image.
 * Config "10" then chooses between a client redirect, a thermal JSON row in thr_bills, or direct
 * printing. Deleting removes a bill's transactions and then its header, limited by company, type
 * and a user check.
 */
using System;
using System.Data;
using DevExpress.Web;
using Newtonsoft.Json;
using System.Collections.Generic;

public partial class userControls_bills_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // These two calls run on every request, including postbacks and callbacks, and run again
        // inside the first-load branch.
        reset_sessions_info();

        check_permissions();

        if (!IsPostBack)
        {
            reset_sessions_info();

            check_permissions();

            // The pageAdd, pageEdit and pageDelete flags are read here, after check_permissions
            // has run.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;

            // When config 18 is "1", Edit and Delete stay hidden whatever the permission flags
            // say, and the xml_ column is made visible further down.
            if (get_sys_conf("18") == "1")
            {
                ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = false;
                ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
            }

            // Any t other than "1", including a missing one, gets the second caption.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").Text = Request.QueryString["t"] == "1" ? "إضافة فاتورة بيع" : "إضافة فاتورة شراء";

            ASPxGridView1.DataBind();


            // The title is set only for t "1" or "2"; any other value leaves the page title
            // unchanged.
            if (Request.QueryString["t"] != null && Request.QueryString["t"] == "1")
                Page.Title = "المبيعات";
            else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "2")
                Page.Title = "المشتريات";



            if (get_sys_conf("18") == "1")
                ASPxGridView1.Columns["xml_"].Visible = true;

        }
    }
    /// <summary>
    /// Builds the download link for a row from xml_ as name, xml_file as fid, and id. For example,
    /// xml_ "a.xml", xml_file 5 and id 12 give
    /// ~/pages/download_.aspx?name=a.xml&amp;fid=5&amp;&amp;id=12.
    /// </summary>
    protected void hyperLink_Init(object sender, EventArgs e)
    {
        ASPxHyperLink hyperLink = (ASPxHyperLink)sender;
        GridViewDataItemTemplateContainer container = (GridViewDataItemTemplateContainer)(hyperLink.NamingContainer);
        int visibleIndex = container.VisibleIndex;
        // Only xml_file is tested for null; such a row keeps an empty link, while xml_ and id are
        // converted with ToString.
        if (container.Grid.GetRowValues(visibleIndex, "xml_file") == null) return;
        string fileName = container.Grid.GetRowValues(visibleIndex, "xml_").ToString();
        string fid = container.Grid.GetRowValues(visibleIndex, "xml_file").ToString();
        string id = container.Grid.GetRowValues(visibleIndex, "id").ToString();
        string klm = "~/pages/download_.aspx?name=" + fileName + "&fid=" + fid + "&&id=" + id;
        hyperLink.NavigateUrl = klm;
        hyperLink.Text = string.Format(fileName);
    }

    /// <summary>
    /// Sort clearing and grouping happen between BeginUpdate and EndUpdate, so the grid recomputes
    /// once. Index 0 groups by bill_type_name, and any other index leaves the rows ungrouped.
    /// ExpandAll runs after EndUpdate, once the groups exist.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["bill_type_name"]);
                    break;
            }

        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();
    }
    /// <summary>
    /// A t of "1" requires permission 15, any other present t requires 16, and a missing t falls
    /// back to 15.
    /// </summary>
    private void check_permissions()
    {
        if (Request.QueryString["t"] != null)
        {
            // bill type id
            if (Request.QueryString["t"].ToString() == "1")
                VerifyPermission(15);
            else
                VerifyPermission(16);

        }
        else
            VerifyPermission(15);
    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        // The title is empty unless t is "1" or "2", and it is used as the export file name and
        // header.
        string header_title = "";
        if (Request.QueryString["t"] != null && Request.QueryString["t"] == "1")
            header_title = "المبيعات";
        else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "2")
            header_title = "المشتريات";



        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, header_title);
                break;
            case "ExportToXLS":

                this.Exporter.WriteXlsToResponse(header_title);
                break;
            case "ExportToXLSX":

                this.Exporter.WriteXlsxToResponse(header_title);
                break;

            case "New":

                // New stores an empty bill_tr_id, while Edit below stores the focused row id; both
                // pass t on to add_bill.aspx.
                Session["bill_tr_id"] = "";
                Response.Redirect("add_bill.aspx?t=" + Request.QueryString["t"].ToString());

                break;

            case "Edit":
                object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                // With no focused row the id is null and the click does nothing.
                if (id == null) return;
                Session["bill_tr_id"] = id.ToString();
                Session["tr_type"] = Request.QueryString["t"].ToString();

                Response.Redirect("add_bill.aspx?t=" + Request.QueryString["t"].ToString());

                break;

            case "Print":

                id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
                if (id == null) return;
                Session["p_tr_id"] = id.ToString();
                Session["tr_type"] = Request.QueryString["t"].ToString();

                // generate_qr's bytes are base64-encoded and put into a QR image at
                // error-correction level Q with 20 pixels per module. The image is saved as
                // UploadFiles/{p_tr_id}_{tr_type}_bill.png, so bill 42 of type 1 gives
                // 42_1_bill.png. After this, Session qr_code holds that file path instead of the
                // base64 text.
                if (get_sys_conf("18") == "1")
                {
                    DB.fun db5 = define_db();
                    byte[] d = db5.generate_qr(Session["comp_id"].ToString(), Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
                    Session["qr_code"] = Convert.ToBase64String(d);
                    QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
                    QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCoder.QRCodeGenerator.ECCLevel.Q, false, false, QRCoder.QRCodeGenerator.EciMode.Default, -1);
                    QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                    System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(20);
                    qrCodeImage.Save(MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png"));
                    Session["qr_code"] = MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_bill.png");
                    // Integer division halves both sides, and the smaller image overwrites the
                    // full-size file saved just above at the same path.
                    System.Drawing.Bitmap resizedBitmap = new System.Drawing.Bitmap(qrCodeImage, new System.Drawing.Size(qrCodeImage.Width / 2, qrCodeImage.Height / 2));
                    resizedBitmap.Save(Session["qr_code"].ToString());
                    resizedBitmap.Dispose(); qrCodeImage.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();

                }
                else
                    Session["qr_code"] = null;
            

                // The three checks are separate ifs, so only the one matching config 10 runs; a
                // value other than "0", "1" or "2" produces no print action.
                if (get_sys_conf("10") == "0")//preview print
                {
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
                }

                if (get_sys_conf("10") == "2")//tharmal
                {
                    fill_bill_json();

                }
                if (get_sys_conf("10") == "1")//direct print
                {
                    string print_path = get_sys_conf("9");
                    if (print_path.Length > 0)
                    {
                        // "0" stands for no QR in the printer call, replacing null or the path
                        // when config 18 is "0".
                        if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
                            Session["qr_code"] = "0";
                        Printer.ReceiptPrint recpt = new Printer.ReceiptPrint();
                        // The printer path comes from config 9; when it is empty, nothing is
                        // printed.
                        recpt.Print(print_path, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString(), Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));
                    }

                }
                break;
        }



    }

    /// <summary>
    /// Fills a json_bill from two bill queries and the company header, serializes it, and replaces
    /// this user's and session's row in thr_bills. The random file number and a print flag go to
    /// the client through the grid's JS properties. Any exception is logged and the client flags
    /// are not set.
    /// </summary>
    private void fill_bill_json()
    {
        if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
            Session["qr_code"] = "0";

        DB.fun db = define_db();
        json_bill json = new json_bill();
        try
        {
            // get_bill_info2 gives the summary row (time, return flag, totals), and get_bill_info
            // gives one row per item, whose first row also supplies bill number, date and
            // customer.
            DataTable dtbill = db.get_bill_info2(Session["p_tr_id"].ToString());
            DataTable dtbill_full = db.get_bill_info(Session["p_tr_id"].ToString());

            if (dtbill.Rows.Count > 0)
            {

                json.bill_no = dtbill_full.Rows[0]["f2"].ToString();//bill no
                json.bill_date = dtbill_full.Rows[0]["f3"].ToString();//bill date
                json.cus_name = dtbill_full.Rows[0]["f4"].ToString();//cus name
                json.bill_time = dtbill.Rows[0]["time_"].ToString();
                // If f5 is "1", the fixed Arabic marker and "#" come first, followed by f7, "#"
                // and f11; for example f7 "A" and f11 "7" give "A#7".
                json.bill_pro = (dtbill.Rows[0]["f5"].ToString() == "1" ? "مرتجع#" : "") + dtbill.Rows[0]["f7"].ToString() + "#" + dtbill_full.Rows[0]["f11"].ToString();//bill register

                DataTable dthf = db.header_info(Session["comp_id"].ToString());
                if (dthf.Rows.Count > 0)
                {
                    // The as cast yields null for DBNull or non-byte values, so logo is then left
                    // unset.
                    byte[] imageBytes = dthf.Rows[0]["logo"] as byte[];

                    if (imageBytes != null)
                        json.logo = Convert.ToBase64String(dthf.Rows[0]["logo"] as byte[]);
                    json.name = dthf.Rows[0]["name"].ToString();
                    json.address = dthf.Rows[0]["address"].ToString();
                    json.gsm = dthf.Rows[0]["gsm"].ToString();
                    json.tax_no = dthf.Rows[0]["tax_no"].ToString();
                }



                if (Session["qr_code"] != null)
                {
                    json.qr = Session["qr_code"].ToString();

                    // A real file path sets the fixed title and shortens qr to the file name; with
                    // "0", qr stays "0" and no title is set.
                    if (Session["qr_code"].ToString() != "0")
                    {
                        json.title = "فاتورة ضريبية مبسطة";
                        json.qr = System.IO.Path.GetFileName(json.qr);

                    }
                    json.tr_type = Session["tr_type"].ToString();
                }
                for (int i = 0; i < dtbill_full.Rows.Count; i++)
                {
                    // The code f13 and a space come first unless f13 is "."; then come f5 and f15.
                    // For example f13 "12", f5 "Pen", f15 "" give "12 Pen", and f13 "." gives
                    // "Pen".
                    string its_code = ((dtbill_full.Rows[i]["f13"] != null && dtbill_full.Rows[i]["f13"].ToString() != ".") ? dtbill_full.Rows[i]["f13"].ToString() + " " : "") + dtbill_full.Rows[i]["f5"].ToString() + dtbill_full.Rows[i]["f15"].ToString();
                    // A non-numeric quantity, price or tax value throws here and ends up in the
                    // catch below.
                    decimal fq = Convert.ToDecimal(dtbill_full.Rows[i]["f7"].ToString());
                    decimal fprice = Convert.ToDecimal(dtbill_full.Rows[i]["f14"].ToString());
                    decimal ftax_percent = Convert.ToDecimal(dtbill_full.Rows[i]["f6"].ToString());

                    json.items.Add(
                    new invoice_item("", //its_pre name 
                    its_code //its_title name
                    , "",//anther row
                    fq,
                    fprice,
                    ftax_percent,
                    0,
                    0));
                }



                if (dtbill.Rows.Count > 0)
                {
                    //print footer
                    json.amount = dtbill.Rows[0]["amount"].ToString();
                    json.d_amount = dtbill.Rows[0]["d_amount"].ToString();
                    json.tax_amount = dtbill.Rows[0]["tax_amount"].ToString();
                    json.total = dtbill.Rows[0]["total"].ToString();
                    json.remarks = db.thermal_remarks;
                }


                string output = JsonConvert.SerializeObject(json);
                Random rnd = new Random();
                // The random non-negative number is stored with the JSON and sent to the client to
                // name the print file.
                int fileName = rnd.Next();

                // Deleting first leaves only the new row for this user and session id.
                db.excute_query_update_del("delete from thr_bills \r\nwhere user_id=" + Session["user_id"].ToString() + " and session_id='" + Session["session_id"].ToString() + "'");
                db.excute_query_update_del("insert into thr_bills(user_id,session_id,json_,file_name) \r\nvalues(" + Session["user_id"].ToString() + ",'" + Session["session_id"].ToString() + "','" + output.Replace("'", "''") + "'," + fileName + ") ");
                ASPxGridView1.JSProperties["cp_print_file"] = fileName;
                ASPxGridView1.JSProperties["cp_print_thr"] = true;
            }
        }
        catch (Exception ex)
        {
            // The log line holds the exception message, the inner exception and the json object's
            // ToString text.
            db.insert_log("fill_bill_json_err=" + ex.Message + ":" + ex.InnerException + ":" + json);
        }
    }

    /// <summary>
    /// Copies sys_conf values 7, 13, 15, 16, 17 and 18 into session keys param_N; ids missing from
    /// the table, or a null table, leave those keys unchanged.
    /// </summary>
    private void get_params()
    {
        DB.fun db = define_db();


        DataTable dt = db.Get_Data("select id,value_ from sys_conf");

        if (dt != null)
        {

            DataRow[] rows = dt.Select("id = 7");
            if (rows.Length > 0)
                Session["param_7"] = rows[0]["value_"].ToString();

            rows = dt.Select("id = 13");
            if (rows.Length > 0)
                Session["param_13"] = rows[0]["value_"].ToString();

            rows = dt.Select("id = 15");
            if (rows.Length > 0)
                Session["param_15"] = rows[0]["value_"].ToString();


            rows = dt.Select("id = 16");
            if (rows.Length > 0)
                Session["param_16"] = rows[0]["value_"].ToString();

            rows = dt.Select("id = 17");
            if (rows.Length > 0)
                Session["param_17"] = rows[0]["value_"].ToString();

            rows = dt.Select("id = 18");
            if (rows.Length > 0)
                Session["param_18"] = rows[0]["value_"].ToString();

        }

    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameter "1" from the client opens the focused bill for editing; because this is a
        // callback, the redirect goes through RedirectOnCallback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            object id = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id");
            if (id == null) return;
            Session["bill_tr_id"] = id.ToString();

            Session["tr_type"] = Request.QueryString["t"].ToString();

            ASPxWebControl.RedirectOnCallback("add_bill.aspx?t=" + Request.QueryString["t"].ToString());

        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        // Without delete permission the grid delete is cancelled and the user is sent to login.
        if (!pageDelete)
        {
            e.Cancel = true;
            redirect_login();
            return;
        }
        DB.fun db = define_db();
        int tr_type;
        // A missing or non-numeric t leaves tr_type at 0, which the queries then match against.
        int.TryParse(Request.QueryString["t"], out tr_type);
        string q1 = "delete from bill_transactions \r\nwhere bill_id in (select id from bills where id=? and comp_id=? and tr_type=? and check_user(r_user_id,?))\r\n";
        string q2 = "delete from bills \r\nwhere id=" + e.Keys["id"] + " and comp_id='" + Session["comp_id"] + "'  and tr_type=" + tr_type + " and check_user(r_user_id," + Session["user_id"] + ")\r\n";

        // Item transactions are deleted before the bill header. Both queries are limited by bill
        // id, company, type and check_user on the current user, with q1 getting its values as
        // parameters.
        int res = db.execute_params(new object[] { q1, e.Keys["id"], Session["comp_id"], tr_type, Session["user_id"] }, new object[] { q2 });
        // A result of zero or more cancels the grid's built-in delete, leaving removal to the two
        // queries; a negative result lets it proceed.
        if (res >= 0)
            e.Cancel = true;
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only t_amount and d_amount are shown through format_number; other columns keep their
        // default text.
        if (e.Column.FieldName == "t_amount" || e.Column.FieldName == "d_amount")
            e.DisplayText = format_number(e.Value);
    }
}
