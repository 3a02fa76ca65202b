using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Web.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DB
{
    // The grids' PDF export: a titled, right-to-left document of what the grid shows, in the Arabic font of ~/Content/times.ttf.
    public partial class fun
    {
        public void export_pdf(Control owner, DevExpress.Web.ASPxGridViewExporter exporter, string title)
        {
            DataTable table = exporter.GetExportTable();
            BaseFont font_base = BaseFont.CreateFont(owner.Page.Server.MapPath("~/Content/times.ttf"), BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            Font font = new Font(font_base, 9), bold = new Font(font_base, 9, Font.BOLD), title_font = new Font(font_base, 14, Font.BOLD);
            using (MemoryStream stream = new MemoryStream())
            {
                Document doc = new Document(table.Columns.Count > 5 ? PageSize.A4.Rotate() : PageSize.A4, 20, 20, 20, 20);
                PdfWriter writer = PdfWriter.GetInstance(doc, stream);
                doc.Open();
                PdfPTable heading = new PdfPTable(1) { WidthPercentage = 100, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
                heading.AddCell(new PdfPCell(new Phrase(title, title_font)) { Border = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingBottom = 10 });
                doc.Add(heading);
                PdfPTable grid = new PdfPTable(Math.Max(1, table.Columns.Count)) { WidthPercentage = 100, HeaderRows = 1, RunDirection = PdfWriter.RUN_DIRECTION_RTL };
                foreach (DataColumn c in table.Columns)
                    grid.AddCell(new PdfPCell(new Phrase(c.Caption, bold)) { BackgroundColor = new BaseColor(230, 230, 230) });
                foreach (DataRow row in table.Rows)
                    foreach (DataColumn c in table.Columns)
                        grid.AddCell(new PdfPCell(new Phrase(Convert.ToString(row[c], CultureInfo.InvariantCulture), font)));
                if (table.Columns.Count == 0) grid.AddCell(new PdfPCell(new Phrase("", font)));
                doc.Add(grid);
                doc.Close();
                writer.Close();
                System.Web.HttpResponse response = owner.Page.Response;
                response.Clear();
                response.ContentType = "application/pdf";
                response.AddHeader("content-disposition", "attachment; filename=export.pdf");
                response.BinaryWrite(stream.ToArray());
                response.End();
            }
        }
    }
}
