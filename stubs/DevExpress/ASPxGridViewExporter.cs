// Stand-in for the DevExpress ASP.NET controls: ASPxGridViewExporter, which writes a grid's data to the response as an
// Excel file (xls / xlsx, through NPOI) or a PDF (through iTextSharp.LGPLv2.Core).
//
// Markup: <dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="accounts" />
// What is written: the grid's shown data columns (in display order, header = caption) and every row of its data (all
// pages, in the grid's sort order), each cell as the grid shows it (display format, combo texts, CustomColumnDisplayText).
// In xls/xlsx, cells of numeric fields are numbers; sheets are right-to-left when the texts are. The PDF is right-to-left
// when the texts are, in a font with Arabic glyphs found under /usr/share/fonts (DejaVu Sans / Noto).
// GetExportTable() gives that same table (DataColumn.Caption = header) to code that makes its own document
// (DB.fun.export_pdf). Each Write...ToResponse call ends the response (Response.End()), as the real exporter does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Pdf = iTextSharp.text;
using PdfLib = iTextSharp.text.pdf;

namespace DevExpress.Web
{
    /// <summary>Base of the grid exporters: writes GetExportTable() to the response as xls, xlsx or pdf.</summary>
    public abstract class ASPxGridExporterBase : Control
    {
        private static readonly Regex RightToLeft = new Regex("[\u0590-\u08FF\uFB1D-\uFDFF\uFE70-\uFEFF]");
        private static string fontPath;

        /// <summary>The file's name (without extension) when a Write call gives none.</summary>
        [DefaultValue("")]
        public string FileName
        {
            get { return (string)ViewState["FileName"] ?? ""; }
            set { ViewState["FileName"] = value; }
        }

        /// <summary>The data to export: one string column per exported column (Caption = header), one row per data row.</summary>
        public abstract DataTable GetExportTable();

        protected abstract string DefaultFileName { get; }

        public void WriteXlsToResponse() { WriteXlsToResponse(null); }
        public void WriteXlsToResponse(string fileName) { WriteExcel(new HSSFWorkbook(), fileName, "xls", "application/vnd.ms-excel"); }

        public void WriteXlsxToResponse() { WriteXlsxToResponse(null); }
        public void WriteXlsxToResponse(string fileName)
        {
            WriteExcel(new XSSFWorkbook(), fileName, "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        public void WritePdfToResponse() { WritePdfToResponse(null); }
        public void WritePdfToResponse(string fileName)
        {
            DataTable table = GetExportTable();
            bool rtl = IsRightToLeft(table);
            using (var stream = new MemoryStream())
            {
                var document = new Pdf.Document(table.Columns.Count > 5 ? Pdf.PageSize.A4.Rotate() : Pdf.PageSize.A4, 20, 20, 20, 20);
                PdfLib.PdfWriter writer = PdfLib.PdfWriter.GetInstance(document, stream);
                document.Open();
                PdfLib.BaseFont baseFont = ArabicFont();
                var font = new Pdf.Font(baseFont, 9);
                var headerFont = new Pdf.Font(baseFont, 9, Pdf.Font.BOLD);
                var pdfTable = new PdfLib.PdfPTable(Math.Max(1, table.Columns.Count))
                {
                    WidthPercentage = 100,
                    HeaderRows = 1,
                    RunDirection = rtl ? PdfLib.PdfWriter.RUN_DIRECTION_RTL : PdfLib.PdfWriter.RUN_DIRECTION_LTR,
                };
                foreach (DataColumn c in table.Columns)
                    pdfTable.AddCell(new PdfLib.PdfPCell(new Pdf.Phrase(c.Caption, headerFont)) { BackgroundColor = new Pdf.BaseColor(230, 230, 230) });
                foreach (DataRow row in table.Rows)
                    foreach (DataColumn c in table.Columns)
                        pdfTable.AddCell(new PdfLib.PdfPCell(new Pdf.Phrase(Convert.ToString(row[c], CultureInfo.InvariantCulture), font)));
                if (table.Columns.Count == 0) pdfTable.AddCell(new PdfLib.PdfPCell(new Pdf.Phrase("", font)));
                document.Add(pdfTable);
                document.Close();
                writer.Close();
                WriteToResponse(stream.ToArray(), fileName, "pdf", "application/pdf");
            }
        }

        private void WriteExcel(IWorkbook workbook, string fileName, string extension, string contentType)
        {
            DataTable table = GetExportTable();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            sheet.IsRightToLeft = IsRightToLeft(table);
            IFont bold = workbook.CreateFont();
            bold.IsBold = true;
            ICellStyle headerStyle = workbook.CreateCellStyle();
            headerStyle.SetFont(bold);
            ICellStyle numberStyle = workbook.CreateCellStyle();
            numberStyle.DataFormat = workbook.CreateDataFormat().GetFormat("#,##0.##");
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                ICell cell = header.CreateCell(c);
                cell.SetCellValue(table.Columns[c].Caption);
                cell.CellStyle = headerStyle;
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    string text = Convert.ToString(table.Rows[r][c], CultureInfo.InvariantCulture);
                    ICell cell = row.CreateCell(c);
                    double number;
                    if (IsNumeric(table.Columns[c].ExtendedProperties["FieldType"] as Type)
                        && double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    {
                        cell.SetCellValue(number);
                        cell.CellStyle = numberStyle;
                    }
                    else cell.SetCellValue(text);
                }
            }
            for (int c = 0; c < table.Columns.Count; c++) sheet.SetColumnWidth(c, 20 * 256);
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                WriteToResponse(stream.ToArray(), fileName, extension, contentType);
            }
        }

        private static bool IsNumeric(Type type)
        {
            switch (type == null ? TypeCode.Empty : Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsRightToLeft(DataTable table)
        {
            foreach (DataColumn c in table.Columns) if (RightToLeft.IsMatch(c.Caption ?? "")) return true;
            foreach (DataRow row in table.Rows)
                foreach (object v in row.ItemArray)
                    if (v is string && RightToLeft.IsMatch((string)v)) return true;
            return false;
        }

        /// <summary>A TrueType font with Arabic glyphs from /usr/share/fonts (Helvetica when there is none).</summary>
        private static PdfLib.BaseFont ArabicFont()
        {
            if (fontPath == null)
            {
                string found = "";
                string[] preferred = { "DejaVuSans.ttf", "NotoNaskhArabic-Regular.ttf", "NotoSansArabic-Regular.ttf", "FreeSerif.ttf" };
                if (Directory.Exists("/usr/share/fonts"))
                {
                    string[] files = Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories);
                    foreach (string name in preferred)
                    {
                        found = Array.Find(files, f => Path.GetFileName(f) == name) ?? "";
                        if (found.Length > 0) break;
                    }
                }
                fontPath = found;
            }
            if (fontPath.Length == 0) return PdfLib.BaseFont.CreateFont(PdfLib.BaseFont.HELVETICA, PdfLib.BaseFont.CP1252, false);
            return PdfLib.BaseFont.CreateFont(fontPath, PdfLib.BaseFont.IDENTITY_H, PdfLib.BaseFont.EMBEDDED);
        }

        private void WriteToResponse(byte[] bytes, string fileName, string extension, string contentType)
        {
            string name = !string.IsNullOrEmpty(fileName) ? fileName : FileName.Length > 0 ? FileName : DefaultFileName;
            string file = name + "." + extension;
            string ascii = Regex.Replace(file, "[^A-Za-z0-9._-]", "_");
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + ascii + "\"; filename*=UTF-8''" + Uri.EscapeDataString(file));
            response.BinaryWrite(bytes);
            response.End();
        }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Exports the grid named by GridViewID (looked up from the exporter's naming container outwards).</summary>
    public class ASPxGridViewExporter : ASPxGridExporterBase
    {
        [DefaultValue(""), IDReferenceProperty(typeof(ASPxGridView))]
        public string GridViewID
        {
            get { return (string)ViewState["GridViewID"] ?? ""; }
            set { ViewState["GridViewID"] = value; }
        }

        /// <summary>The exported grid.</summary>
        [Browsable(false)]
        public ASPxGridView GridView
        {
            get
            {
                Control found = null;
                for (Control container = NamingContainer; found == null && container != null; container = container.NamingContainer)
                    found = container.FindControl(GridViewID);
                var grid = found as ASPxGridView;
                if (grid == null) throw new HttpException("ASPxGridViewExporter '" + ID + "': no grid with ID '" + GridViewID + "'.");
                return grid;
            }
        }

        protected override string DefaultFileName { get { return GridViewID.Length > 0 ? GridViewID : "export"; } }

        /// <summary>
        /// The grid's shown data columns and all its rows as text: ColumnName = FieldName (made unique), Caption = header,
        /// ExtendedProperties["FieldType"] = the field's data type; each cell is the text the grid shows.
        /// </summary>
        public override DataTable GetExportTable()
        {
            ASPxGridView grid = GridView;
            DataView rows = grid.DataRows;
            var table = new DataTable("export");
            var columns = new List<GridViewDataColumn>();
            foreach (GridViewColumn c in grid.GetVisibleColumns())
            {
                var dc = c as GridViewDataColumn;
                if (dc == null || dc.FieldName.Length == 0 || !rows.Table.Columns.Contains(dc.FieldName)) continue;
                string name = dc.FieldName;
                for (int n = 2; table.Columns.Contains(name); n++) name = dc.FieldName + "_" + n.ToString(CultureInfo.InvariantCulture);
                DataColumn column = table.Columns.Add(name, typeof(string));
                column.Caption = dc.GetDisplayCaption();
                column.ExtendedProperties["FieldType"] = rows.Table.Columns[dc.FieldName].DataType;
                columns.Add(dc);
            }
            for (int i = 0; i < rows.Count; i++)
            {
                var values = new object[columns.Count];
                for (int c = 0; c < columns.Count; c++) values[c] = grid.GetCellText(columns[c], i, rows[i][columns[c].FieldName]);
                table.Rows.Add(values);
            }
            // the grid's footer (its totals) as the last row
            if (grid.TotalSummary.Count > 0) table.Rows.Add(columns.ConvertAll(c => (object)grid.FooterText(c)).ToArray());
            return table;
        }
    }
}
