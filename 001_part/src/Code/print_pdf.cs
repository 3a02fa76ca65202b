/*
 * Builds the A4 prints as PDFs and writes them to the current response. GenerateInvoice reads a
 * document's header and lines from the table pair of its type, collects label/value pairs and a
 * totals list, and hands them to write_pdf. write_pdf draws the company block, a pair table, the
 * line grid and the totals, then replaces the response with the bytes. Grid cells are filled by
 * column position, so each caller's line query must select its columns in the order of its
 * captions. cell and money hold the shared cell layout and amount format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Web;
using iTextSharp.text;
using iTextSharp.text.pdf;

// The A4 prints of the documents, vouchers and statements: a right-to-left PDF sent as the response,
// in DejaVu Sans (DB.fun.pdf_font) like the grid exports. Each Generate* method gives its title, header pairs,
// line query and totals to write_pdf.
public partial class print_pdf
{
    /// <summary>
    /// Every query of these prints, in each Generate* method and in write_pdf, goes through this
    /// one object.
    /// </summary>
    protected DB.fun db = mohaseb.ControlBase.define_db2();

    // The document and line tables of each type the callers pass (0 bill, 3 transfer, 4 adjustment, 7 stock count, 8 offer).
    static readonly Dictionary<int, string[]> invoice_tables = new Dictionary<int, string[]>
    {
        { 0, new[] { "bills", "bill_transactions" } }, { 3, new[] { "bills", "bill_transactions" } }, { 4, new[] { "bills", "bill_transactions" } },
        { 7, new[] { "bills2", "bill_transactions2" } }, { 8, new[] { "bills2", "bill_transactions2" } },
    };

    // A bill, transfer, adjustment, stock count or offer: its header, lines (unit, quantity, price, amount) and totals.
    public void GenerateInvoice(string tr_id, string comp_id, string user_id, int type)
    {
        // A type missing from invoice_tables throws KeyNotFoundException here, before any query
        // runs.
        string[] t = invoice_tables[type];
        // Only the table name from invoice_tables is placed with string.Format; the ids go in as
        // parameters. A return (is_back 1) gets a suffix after the type's name, and the party
        // falls back to param2 when no customer matches.
        DataTable head = db.get_table(string.Format(@"select coalesce(b.bill_no2::text,'') bill_no2, to_char(b.date_,'yyyy-mm-dd') date_,
            coalesce(tt.name,'') || case when coalesce(b.is_back,0)=1 then ' (مرتجع)' else '' end title, coalesce(c.name,b.param2,'') party,
            coalesce(br.name,'') br_name, coalesce(b.remarks,'') remarks, coalesce(b.d_amount,0) d_amount, coalesce(b.tax_amount,0) tax_amount, b.tr_type
            from {0} b left join tran_type tt on tt.id=b.tr_type left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id
            left join branches br on br.id=b.br_id where b.id=? and b.comp_id=?", t[0]), int.Parse(tr_id), int.Parse(comp_id));
        // When no document matches this id and company, nothing is written and the response is
        // left as it is.
        if (head.Rows.Count == 0) return;
        DataRow h = head.Rows[0];
        var pairs = new List<string[]> { new[] { "رقم المستند", h["bill_no2"].ToString() }, new[] { "التاريخ", h["date_"].ToString() } };
        if (h["party"].ToString().Length > 0) pairs.Add(new[] { "الاسم", h["party"].ToString() });
        pairs.Add(new[] { "الفرع", h["br_name"].ToString() });
        // A transfer (type 3) also names its target branch, read from bills.to_br_id.
        if (type == 3)
            pairs.Add(new[] { "إلى الفرع", Convert.ToString(db.get_table("select name from branches where id=(select to_br_id from bills where id=?)", int.Parse(tr_id)).Rows[0][0]) });
        if (h["remarks"].ToString().Length > 0) pairs.Add(new[] { "ملاحظات", h["remarks"].ToString() });

        // The price is (cost_price + sls_u_price) × u_val, so whichever of the two the line holds
        // counts, scaled to the line's unit. For example, sls_u_price 2.5, u_val 12 and qty 3 give
        // price 30.00 and amount 90.00.
        DataTable lines = db.get_table(string.Format(@"select i.name, coalesce(u.name,'') unit_name, round(l.qty,3) qty,
            round((coalesce(l.cost_price,0)+coalesce(l.sls_u_price,0))*coalesce(l.u_val,1),2) price, round(l.qty*(coalesce(l.cost_price,0)+coalesce(l.sls_u_price,0))*coalesce(l.u_val,1),2) amount
            from {0} l join items i on i.id=l.item_id left join units u on u.id=l.unit_id where l.bill_id=? order by i.name", t[1]), int.Parse(tr_id));
        decimal total = 0;
        // The total sums the already rounded line amounts, so it matches the printed amount
        // column.
        foreach (DataRow r in lines.Rows) total += (decimal)r["amount"];
        // Net is total − discount + tax: for example, 90.00 − 5.00 + 12.75 = 97.75.
        decimal d_amount = (decimal)h["d_amount"], tax_amount = (decimal)h["tax_amount"];
        write_pdf(h["title"].ToString(), comp_id, pairs, lines, new[] { "الصنف", "الوحدة", "الكمية", "السعر", "المبلغ" },
            new List<string[]> { new[] { Resources.Resource.total, money(total) }, new[] { Resources.Resource.discount, money(d_amount) },
                new[] { Resources.Resource.tax, money(tax_amount) }, new[] { Resources.Resource.net, money(total - d_amount + tax_amount) } });
    }

    /// <summary>
    /// Always two decimals with a dot, whatever the server culture; for example, 1234.5 prints as
    /// 1234.50.
    /// </summary>
    protected static string money(object v)
    {
        return Convert.ToDecimal(v).ToString("0.00", CultureInfo.InvariantCulture);
    }

    // The company's name, address and tax number above the title; the header pairs; the lines under their captions; the totals.
    protected void write_pdf(string title, string comp_id, List<string[]> pairs, DataTable lines, string[] captions, List<string[]> totals)
    {
        // The same font and embedding as the grid export, so Arabic labels render.
        BaseFont font = BaseFont.CreateFont(DB.fun.pdf_font, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        Font big = new Font(font, 14, Font.BOLD), bold = new Font(font, 10, Font.BOLD), plain = new Font(font, 10);
        using (MemoryStream stream = new MemoryStream())
        {
            Document doc = new Document(PageSize.A4, 25, 25, 25, 25);
            PdfWriter.GetInstance(doc, stream);
            doc.Open();
            // header_info supplies the name, address, gsm and tax_no columns; with no row the
            // print starts at its title.
            DataTable comp = db.header_info(comp_id);
            PdfPTable top = new PdfPTable(1) { WidthPercentage = 100, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
            if (comp.Rows.Count > 0)
            {
                DataRow c = comp.Rows[0];
                top.AddCell(cell(c["name"].ToString(), big, Element.ALIGN_CENTER, 0));
                top.AddCell(cell(c["address"] + "  " + c["gsm"], plain, Element.ALIGN_CENTER, 0));
                if (c["tax_no"].ToString().Length > 0) top.AddCell(cell("الرقم الضريبي: " + c["tax_no"], plain, Element.ALIGN_CENTER, 0));
            }
            top.AddCell(cell(title, big, Element.ALIGN_CENTER, 0));
            top.SpacingAfter = 8;
            doc.Add(top);

            // Four columns hold two label/value pairs per row.
            PdfPTable info = new PdfPTable(4) { WidthPercentage = 100, RunDirection = PdfWriter.RUN_DIRECTION_RTL, SpacingAfter = 8 };
            foreach (string[] p in pairs) { info.AddCell(cell(p[0], bold, Element.ALIGN_RIGHT, 1)); info.AddCell(cell(p[1], plain, Element.ALIGN_RIGHT, 1)); }
            // With an odd number of pairs, the last row gets two empty cells, because iText leaves
            // an unfinished last row of a PdfPTable unprinted.
            if (pairs.Count % 2 == 1) { info.AddCell(cell("", plain, Element.ALIGN_RIGHT, 1)); info.AddCell(cell("", plain, Element.ALIGN_RIGHT, 1)); }
            doc.Add(info);

            // One column per caption; HeaderRows = 1 repeats the caption row on later pages.
            PdfPTable grid = new PdfPTable(captions.Length) { WidthPercentage = 100, HeaderRows = 1, RunDirection = PdfWriter.RUN_DIRECTION_RTL, SpacingAfter = 8 };
            foreach (string c in captions)
            {
                PdfPCell hc = cell(c, bold, Element.ALIGN_CENTER, 1);
                hc.BackgroundColor = new BaseColor(230, 230, 230);
                grid.AddCell(hc);
            }
            // Cells are read by position 0 to captions.Length − 1, so later columns are not
            // printed. Decimals show up to three places without trailing zeros (3.500 as 3.5);
            // other values use the invariant culture.
            foreach (DataRow r in lines.Rows)
                for (int i = 0; i < captions.Length; i++)
                    grid.AddCell(cell(r[i] is decimal ? ((decimal)r[i]).ToString("0.###", CultureInfo.InvariantCulture) : Convert.ToString(r[i], CultureInfo.InvariantCulture),
                        plain, Element.ALIGN_RIGHT, 1));
            doc.Add(grid);

            // The totals take 45% of the width and sit on the left, the end side of a
            // right-to-left page.
            PdfPTable sums = new PdfPTable(2) { WidthPercentage = 45, HorizontalAlignment = Element.ALIGN_LEFT, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
            foreach (string[] s in totals) { sums.AddCell(cell(s[0], bold, Element.ALIGN_RIGHT, 1)); sums.AddCell(cell(s[1], plain, Element.ALIGN_RIGHT, 1)); }
            doc.Add(sums);
            doc.Close();

            // The response comes from HttpContext.Current, not from a page, so these methods need
            // a live request.
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "application/pdf";
            // inline lets the browser show the print instead of saving it. End then stops the
            // request as in the grid export.
            response.AddHeader("Content-Disposition", "inline; filename=\"print.pdf\"");
            response.BinaryWrite(stream.ToArray());
            response.End();
        }
    }

    /// <summary>
    /// Border 0 gives no border and any other value a full box; the padding is 4 points.
    /// </summary>
    static PdfPCell cell(string text, Font font, int align, int border)
    {
        return new PdfPCell(new Phrase(text, font)) { HorizontalAlignment = align, Border = border == 0 ? 0 : Rectangle.BOX, Padding = 4 };
    }
}
