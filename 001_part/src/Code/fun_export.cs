/*
 * Turns the rows a DevExpress grid exporter gives into a PDF and sends it as a download in place
 * of the page. export_pdf reads the export table and lays out two right-to-left tables in the
 * embedded font at pdf_font: a one-cell title table and a data table with a caption row. It then
 * clears the response, writes the bytes and ends the request. The whole PDF is built in memory, so
 * the response is touched only after the document is closed.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DB
{
    // Grid exports: a list grid's rows as a PDF with its title, sent as the response.
    public partial class fun
    {
        // DejaVu Sans (Debian's fonts-dejavu-core) has the Arabic glyphs.
        public static string pdf_font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        // The rows the exporter gives (the grid's shown columns, every row) as a right-to-left table under the title.
        public void export_pdf(Control owner, DevExpress.Web.ASPxGridViewExporter exporter, string title)
        {
            // The table's column count sets both the page orientation and the number of table
            // columns below.
            DataTable table = exporter.GetExportTable();
            // IDENTITY_H with EMBEDDED puts the font's glyphs into the file, so Arabic text shows
            // without the font on the reader's machine.
            BaseFont font = BaseFont.CreateFont(pdf_font, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            using (MemoryStream stream = new MemoryStream())
            {
                // More than five columns gives landscape A4, otherwise portrait: 6 columns turn
                // the page, 5 do not. Each margin is 20 points.
                Document doc = new Document(table.Columns.Count > 5 ? PageSize.A4.Rotate() : PageSize.A4, 20, 20, 20, 20);
                PdfWriter.GetInstance(doc, stream);
                doc.Open();
                PdfPTable head = new PdfPTable(1) { WidthPercentage = 100, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
                head.AddCell(new PdfPCell(new Phrase(title, new Font(font, 14, Font.BOLD))) { Border = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingBottom = 8 });
                doc.Add(head);
                // Math.Max keeps at least one column even when the table has none. HeaderRows = 1
                // repeats the caption row on each new page.
                PdfPTable grid = new PdfPTable(Math.Max(1, table.Columns.Count)) { WidthPercentage = 100, HeaderRows = 1, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
                foreach (DataColumn c in table.Columns)
                    grid.AddCell(new PdfPCell(new Phrase(c.Caption, new Font(font, 9, Font.BOLD))) { BackgroundColor = new BaseColor(230, 230, 230) });
                foreach (DataRow row in table.Rows)
                    foreach (DataColumn c in table.Columns)
                        grid.AddCell(new PdfPCell(new Phrase(Convert.ToString(row[c], CultureInfo.InvariantCulture), new Font(font, 9))));
                // With no columns no cell was added, so one empty cell fills the single column.
                if (table.Columns.Count == 0) grid.AddCell("");
                doc.Add(grid);
                // Closing the document finishes the PDF in the stream. MemoryStream.ToArray still
                // returns its bytes after the stream is closed.
                doc.Close();

                HttpResponse response = owner.Page.Response;
                response.Clear();
                response.ContentType = "application/pdf";
                // filename is a plain fallback name, while filename* carries the title
                // percent-encoded as UTF-8, so an Arabic title survives as the download name.
                response.AddHeader("Content-Disposition", "attachment; filename=\"export.pdf\"; filename*=UTF-8''" + Uri.EscapeDataString(title + ".pdf"));
                response.BinaryWrite(stream.ToArray());
                // End stops the request here by throwing ThreadAbortException, so no page markup
                // follows the PDF bytes.
                response.End();
            }
        }
    }
}
