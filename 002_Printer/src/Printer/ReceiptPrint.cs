/*
 * Draws 80 mm thermal receipts and sheets of QR labels onto the Graphics that the inherited
 * Print(printerName, routine) overload supplies. The public entry points store the bill id,
 * company id, QR image path and output folder in fields, then pass Print_BILL or Print_BARCODE to
 * that overload as the drawing routine. Both routines fetch data through the object from
 * ControlBase.define_db2 and read sizes from appSettings. They add each DrawTextColumns return
 * value to a running y, so rows stack downward. In every row the column fractions sum to 1. Images
 * are scaled into temporary files before DrawQR_code or DrawQR_code_ draws them, and a qr_path of
 * "0" turns QR output off.
 */
using DB;
using mohaseb;
using System;

using System.Data;
using System.Configuration;
using System.Drawing.Imaging;

using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Drawing.Text;

namespace Printer
{
    #region 80mm Thermal Printer Classes/Struct
    public class ReceiptPrint : PrintBase
    {


        
        /// <summary>
        /// These fonts are parsed once for the type from appSettings with the current culture. A
        /// missing key makes float.Parse throw on null, which surfaces as a
        /// TypeInitializationException the first time the class is used. fnt_h is used for headings
        /// and labels, fnt_s for values, and fnt_s2 for remarks and the closing line.
        /// </summary>
        private static float fnt_h1=11,fnt_h = float.Parse(ConfigurationManager.AppSettings["thr_font_h"]), fnt_s = float.Parse(ConfigurationManager.AppSettings["thr_font_s"])
            , fnt_s2 = float.Parse(ConfigurationManager.AppSettings["thr_font_s2"]);
        /// <summary>
        /// These fields are per-call state, set by Print or Print_barcode before the base Print
        /// runs and then read by the drawing routines. Print_barcode leaves tr_id and comp_id as
        /// they were.
        /// </summary>
        string tr_id, comp_id,qr_path, folder_path;
        float no_char;

        /// <summary>
        /// Only tr_type 1 or 2 prints anything. Any other value stores the fields and returns
        /// without printing.
        /// </summary>
        public void Print(string printerName,string tr_id,int tr_type, string comp_id,string qr_path,string folder_path)
        {
            this.tr_id = tr_id;
            this.comp_id = comp_id;
            this.qr_path = qr_path;
            this.folder_path = folder_path;

            if (tr_type==1||tr_type==2)
            {
                Print(printerName, Print_BILL);
            }
        }
        public void Print_barcode(string printerName, string qr_path, string folder_path)
        {
            this.qr_path = qr_path;
            this.folder_path = folder_path;
            Print(printerName, Print_BARCODE);
        }

        /// <summary>
        /// The count is half of the number of chr that fit across page_width in fnt_s. For example,
        /// a page_width of 280 and a character 7 wide give no_char 40, and the loop runs while i
        /// &lt; 20, so 20 copies are returned.
        /// </summary>
        private string get_line_char(string chr,Graphics g)
        {
            no_char = page_width / g.MeasureString(chr, new Font(FontFamily.GenericSansSerif, fnt_s, FontStyle.Regular)).Width;

            string s = "";
            for (int i = 0; i < no_char/2; i++)
            {
                s += chr;

            }

            return s;
        }
        public Bitmap ByteArrayToImage(byte[] byteArrayIn)
        {

            // A bitmap read from a stream needs the stream while it lives; this one is closed on return, so a copy is returned.
            using (var ms = new MemoryStream(byteArrayIn))
            using (var image = new Bitmap(ms))
            {
                return new Bitmap(image);
            }
        }
        /// <summary>
        /// Prints, in order: logo, company header, bill title and date, item table, totals,
        /// remarks, QR, and the closing line. If the bill or its totals are missing, only the
        /// header is printed.
        /// </summary>
        private void Print_BILL(Graphics g)
        {
            float y = 0;

            fun f = ControlBase.define_db2();

            float thr_empty_line = float.Parse(ConfigurationManager.AppSettings["thr_empty_line"]);

            DataTable header_info = f.header_info(comp_id);
            if (header_info !=null && header_info.Rows.Count>0)
            {
                // A DBNull value or any non-byte[] value becomes null through as, so the logo is
                // skipped.
                byte[] logo_arr = header_info.Rows[0]["logo"] as byte[];
                if (logo_arr!=null)
                {
                    Bitmap logo_resized;

                    Bitmap logo_t = ByteArrayToImage(logo_arr);
                    // For example, with page_width 280 and a 400x200 logo, w = h = 210, ratio =
                    // min(0.525, 1.05) = 0.525, w2 = 210 and h2 = 105. The image is then drawn at
                    // offset (0, 52) in the 210x210 square.
                    float w = page_width * 3 / 4;
                    float h = page_width * 3 / 4;

                    // Get the minimum ratio between the requested size and the actual image size
                    var ratio = Math.Min(w / logo_t.Width, h / logo_t.Height);
                    int w2 = (int)(logo_t.Width * ratio);
                    int h2 = (int)(logo_t.Height * ratio);

                    SolidBrush sb = new SolidBrush(Color.Transparent);
                    logo_resized = new Bitmap((int)w, (int)h);
                    Graphics gLogo = Graphics.FromImage(logo_resized);

                    gLogo.FillRectangle(sb, new RectangleF(0, 0, w, h));
                    
                    // The offsets centre the image inside the w x h square, the size of the bitmap.
                    gLogo.DrawImage(logo_t, ((int)(w - w2)) / 2, ((int)(h - h2)) / 2, w2, h2);
                    gLogo.Dispose();
                    // folder_path is concatenated directly, so it must end with a path separator.
                    // The file is overwritten on every print.
                    logo_resized.Save(folder_path + "logo.jpg");
                    logo_resized.Dispose();
                    logo_t.Dispose();

                    DrawQR_code(g, (int)((width/8f)), y, folder_path + "logo.jpg");

                    // y is set, not added, to width*3/4, so the text starts below the logo's
                    // reserved height measured from the top.
                    y = width * 3 / 4;
                }

                // The "0" QR marker also controls this title line and the tax number below.
                if (!qr_path.Equals("0"))
                {
                    y += DrawTextColumns(g, y, new TextColumn("فاتورة ضريبية مبسطة", 1, StringAlignment.Center, fnt_h));
                    y += thr_empty_line;
                }

                y += DrawTextColumns(g, y, new TextColumn(header_info.Rows[0]["name"].ToString() , 1, StringAlignment.Center, fnt_h)); 

                y += DrawTextColumns(g, y, new TextColumn(header_info.Rows[0]["address"].ToString(), 1, StringAlignment.Center, fnt_h));


                y += DrawTextColumns(g, y, new TextColumn(header_info.Rows[0]["gsm"].ToString(), 1, StringAlignment.Center, fnt_h));
                
                // The tax number prints only when its text is longer than one character and a QR
                // is being printed.
                if (header_info.Rows[0]["tax_no"]!=null && header_info.Rows[0]["tax_no"].ToString().Length>1&&!qr_path.Equals("0"))
                {
                    y += DrawTextColumns(g, y, new TextColumn(header_info.Rows[0]["tax_no"].ToString(), .5f, StringAlignment.Far, fnt_s),
                    new TextColumn(":الرقم الضريبي", .5f, StringAlignment.Far, fnt_h));
                }
            }

            y += thr_empty_line;


            DataTable info2 = f.get_bill_info2(tr_id);
            DataTable info = f.get_bill_info(tr_id);
            // Without bill lines, or without the bill's totals, nothing is printed past the header.
            if (info == null || info.Rows.Count == 0 || info2 == null || info2.Rows.Count == 0) return;

            if (info2 != null && info2.Rows.Count > 0)
            {
                string tr_code = info.Rows[0]["f2"].ToString();
                string tr_date = info.Rows[0]["f3"].ToString();
                string disc_type = info.Rows[0]["f4"].ToString();


                string tr_time = info2.Rows[0]["time_"].ToString();
                

                // For example, f5 "1", f7 "A" and f11 "7" give "مرتجع#A#7". With any other f5 the
                // title is "A#7".
                string title = (info2.Rows[0]["f5"].ToString() == "1" ? "مرتجع#" : "")+info2.Rows[0]["f7"].ToString() +"#" + info.Rows[0]["f11"].ToString() ;

                y += DrawTextColumns(g, y, new TextColumn(title, 1, StringAlignment.Center, fnt_s));

                // Above a width of 49, the date and the bill number share one 60/40 row. Otherwise
                // each gets its own label and value row.
                if (width > 49)
                {
                    y += DrawTextColumns(g, y,

                        new TextColumn(tr_date+": التاريخ", .6f, StringAlignment.Far, fnt_s),

                        new TextColumn(tr_code+" :رقم الفاتورة", .4f, StringAlignment.Far, fnt_s)
                        );
                }
                else
                {
                    y += DrawTextColumns(g, y, new TextColumn(tr_date, .5f, StringAlignment.Far, fnt_s),
                        new TextColumn(":التاريخ", .5f, StringAlignment.Far, fnt_h));

                    y += DrawTextColumns(g, y, new TextColumn(tr_code, .5f, StringAlignment.Far, fnt_s),
                        new TextColumn(":رقم الفاتورة", .5f, StringAlignment.Far, fnt_h));
                }
                y += DrawTextColumns(g, y, new TextColumn(tr_time, .5f, StringAlignment.Far, fnt_s),
                    new TextColumn(":الوقت", .5f, StringAlignment.Far, fnt_h));

                y += DrawTextColumns(g, y, new TextColumn(disc_type, 1, StringAlignment.Center, fnt_s));
                y += thr_empty_line;


                Draw_line(g, y);
                // These header fractions (.25, .25, .2, .3) match the item rows below, so the
                // values line up under their labels.
                y += DrawTextColumns(g, y,
                    new TextColumn("المجموع", .25f, StringAlignment.Near, fnt_h),
                    new TextColumn("السعر", .25f, StringAlignment.Near, fnt_h),
                    new TextColumn("الكمية", .2f, StringAlignment.Near, fnt_h),
                    new TextColumn("الصنف", .3f, StringAlignment.Far, fnt_h)
                    );
                for (int i = 0; i < info.Rows.Count; i++)
                {
                    // An f13 of "." or null adds nothing. For example, f13 ".", f5 "Tea" and f15
                    // "" give "Tea", while f13 "2" gives "2 Tea".
                    string item_name = (info.Rows[i]["f13"] == null || info.Rows[i]["f13"].ToString() == "." ? "" : info.Rows[i]["f13"].ToString() + " ") + info.Rows[i]["f5"].ToString() + info.Rows[i]["f15"].ToString();
                    y += DrawTextColumns(g, y,
                        new TextColumn(info.Rows[i]["f7"].ToString(), .25f, StringAlignment.Near, fnt_s),
                        new TextColumn(info.Rows[i]["f14"].ToString(), .25f, StringAlignment.Near, fnt_s),
                        new TextColumn(info.Rows[i]["f6"].ToString(), .2f, StringAlignment.Near, fnt_s),
                        new TextColumn(item_name, .3f, StringAlignment.Far, fnt_s));

                
                }
            }
            y += thr_empty_line;
            y += thr_empty_line;


            Draw_line(g, y);

            // The total is always printed. The discount, tax and net lines below depend on their
            // values.
            y += DrawTextColumns(g, y,
                new TextColumn(info2.Rows[0]["total"].ToString(), .7f, StringAlignment.Far, fnt_s),
                new TextColumn(" :الإجمالي ", .3f, StringAlignment.Far, fnt_h));

            // This is a text comparison, so only the exact string "0" hides the line. A value like
            // "0.00" still prints.
            if (info2.Rows[0]["d_amount"].ToString() != "0")
            {


                y += DrawTextColumns(g, y,
                            new TextColumn(info2.Rows[0]["d_amount"].ToString(), .7f, StringAlignment.Far, fnt_s),
                            new TextColumn(" :الخصم ", .3f, StringAlignment.Far, fnt_s));
            }
            if (info2.Rows[0]["tax_amount"].ToString() != "0")
            {


                y += DrawTextColumns(g, y,
                            new TextColumn(info2.Rows[0]["tax_amount"].ToString(), .7f, StringAlignment.Far, fnt_s),
                            new TextColumn(" :الضريبة ", .3f, StringAlignment.Far, fnt_s));
            }
            // The net amount prints only when its text differs from the total's text.
            if (info2.Rows[0]["total"].ToString() != info2.Rows[0]["amount"].ToString())
            {
                y += DrawTextColumns(g, y,
                    new TextColumn(info2.Rows[0]["amount"].ToString(), .7f, StringAlignment.Far, fnt_s),
                    new TextColumn(" :الصافي ", .3f, StringAlignment.Far, fnt_h));
            }



            y += thr_empty_line;
            y += thr_empty_line;

            // The remarks also decide whether the closing line is drawn at the end.
            string thank = f.get_thermal_remarks();

            if (thank != null && thank.Length > 0)
            {
                y += DrawTextColumns(g, y, new TextColumn(thank, 1, StringAlignment.Center, fnt_s2));
            }

     

            y += thr_empty_line;
            y += thr_empty_line;

            if (!qr_path.Equals("0"))
            {
                // The QR is scaled to fit within a square of 3/4 page_width, using the same ratio
                // rule as the logo.
                Bitmap bitmap_t = new Bitmap(qr_path);
                float w = page_width * 3 / 4;
                float h = page_width * 3 / 4;

                // Get the minimum ratio between the requested size and the actual image size
                var ratio = Math.Min(w / bitmap_t.Width, h / bitmap_t.Height);
                int w2 = (int)(bitmap_t.Width * ratio);
                int h2 = (int)(bitmap_t.Height * ratio);

                SolidBrush sb = new SolidBrush(Color.Transparent);
                Bitmap bitmap_res = new Bitmap(w2, h2);
                Graphics g_res = Graphics.FromImage(bitmap_res);

                g_res.FillRectangle(sb, new RectangleF(0, 0, w, h));

                g_res.DrawImage(bitmap_t, ((int)(w - w2)) / 2, ((int)(h - h2)) / 2, w2, h2);
                g_res.Dispose();
                // Replace changes every ".png" in the path, so "a/q.png" becomes "a/q_.png". The
                // original file is left in place.
                bitmap_res.Save(qr_path.Replace(".png", "_.png"));
                bitmap_res.Dispose();
                bitmap_t.Dispose();

                DrawQR_code(g, (int)((width / 8f)), y, qr_path.Replace(".png", "_.png"));
            }

            y += thr_empty_line;
            y += thr_empty_line;


            if (thank != null && thank.Length > 0)
            {
                // The escape-character string is drawn as a centred text line, only when remarks
                // exist.
                y += DrawTextColumns(g, y, new TextColumn("\x001Bi", 1, StringAlignment.Center, fnt_s2));
            }
        }

        /// <summary>
        /// Lays QR labels in a grid of cells sized from appSettings. It draws thr_cells_cnt labels
        /// in total, not per row, and finishes with the escape-character line.
        /// </summary>
        private void Print_BARCODE(Graphics g)
        {
            fun f = ControlBase.define_db2();
         

            float thr_each_row = float.Parse(ConfigurationManager.AppSettings["thr_each_row"]);

            float thr_cells_cnt = float.Parse(ConfigurationManager.AppSettings["thr_cells_cnt"]);

            float thr_cell_w = float.Parse(ConfigurationManager.AppSettings["thr_cell_w"]);
            float thr_cell_h = float.Parse(ConfigurationManager.AppSettings["thr_cell_h"]);
            float thr_cell_padding = float.Parse(ConfigurationManager.AppSettings["thr_cell_padding"]);


            // The padding is halved before scaling. For example, a setting of 4 becomes 2 and then
            // about 7.87 after the conversion below.
            thr_cell_padding = thr_cell_padding / 2;

            // Each size is divided by 2.539993 and multiplied by 10. For example, a cell width of
            // 50 becomes about 196.85.
            thr_cell_w = thr_cell_w / 2.539993f * 10;
            thr_cell_h = thr_cell_h / 2.539993f * 10;
            thr_cell_padding = thr_cell_padding / 2.539993f * 10;

            float y = thr_cell_padding;
            float x = thr_cell_padding;

            if (!qr_path.Equals("0"))
            {
                Bitmap logo_t = new Bitmap(qr_path);
                float w = thr_cell_w;
                float h = thr_cell_h;

                // Get the minimum ratio between the requested size and the actual image size
                var ratio = Math.Min(w / logo_t.Width, h / logo_t.Height);
                int w2 = (int)(logo_t.Width * ratio);
                int h2 = (int)(logo_t.Height * ratio);

                SolidBrush sb = new SolidBrush(Color.Transparent);
                // Logs the target and scaled sizes, the ratio, the source size and page_width, to
                // trace how a label was fitted.
                f.insert_log("w="+w+":"+ w2 + ":"+ ratio + ":" + logo_t.Width + ":" + logo_t.Height
                    + ",h=" + h + ":" + h2 + "#" + page_width);
                // The image is centred in a bitmap the size of the cell.
                Bitmap logo_resized = new Bitmap((int)w, (int)h);
                Graphics gLogo = Graphics.FromImage(logo_resized);

                gLogo.FillRectangle(sb, new RectangleF(0, 0, w, h));
                
                gLogo.DrawImage(logo_t, ((int)(w - w2)) / 2, ((int)(h - h2)) / 2, w2, h2);
                gLogo.Dispose();
                logo_resized.Save(qr_path.Replace(".png", "_.png"));
                logo_resized.Dispose();
                logo_t.Dispose();

                // The labels of a row share its top, row_y; y is below the last label drawn.
                float row_y = y;
                // For example, with page_width 280, a cell width of 196.85 and padding 7.87, x
                // starts at 7.87. After the first label x becomes 212.6, and 212.6 + 196.85 > 280,
                // so every label wraps onto its own row.
                for (int i = 0; i < thr_cells_cnt; i++)
                {
                    // DrawQR_code_ returns the y below the label it drew, and that value carries
                    // into the wrap step.
                    y = DrawQR_code_(g, x, row_y, qr_path.Replace(".png", "_.png"));
                    f.insert_log("y=" +y);
                    // x moves on one cell width plus padding, to the next label of the row.
                    x += thr_cell_w + thr_cell_padding;

                    if (i>=thr_cells_cnt && i%thr_cells_cnt==0)
                    {
                        x = thr_cell_padding;
                        y += thr_cell_padding;
                    } 
                    // Wraps back to the left margin once the next label would pass the page width. The
                    // next row starts the padding below the labels, on y as DrawQR_code_ returned it.
                    if(x + thr_cell_w > page_width)
                    {
                        x = thr_cell_padding;
                        y += thr_cell_padding;
                        row_y = y;
                    }
                }


            }

            // The closing line is drawn below the last label row. When qr_path is "0", it is drawn
            // at the top padding.
            y += DrawTextColumns(g, y, new TextColumn("\x001Bi", 1, StringAlignment.Center, fnt_s2));
        }
    }
    #endregion
}
