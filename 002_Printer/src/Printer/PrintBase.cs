using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Printer
{
    // Prints one page to a named printer through System.Drawing.Printing; the subclass draws it with the helpers below,
    // in the printer's page units (hundredths of an inch) from the top left corner of the paper.
    public class PrintBase
    {
        // Width of the paper in page units; width is the same, for the receipt's layout.
        protected float page_width;
        protected float width;

        public void Print(string printerName, Action<Graphics> draw)
        {
            using (PrintDocument doc = new PrintDocument())
            {
                doc.PrinterSettings.PrinterName = printerName;
                doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                doc.PrintController = new StandardPrintController();
                doc.PrintPage += (s, e) =>
                {
                    page_width = width = e.PageBounds.Width;
                    draw(e.Graphics);
                    e.HasMorePages = false;
                };
                doc.Print();
            }
        }

        // Draws the columns side by side from the left, each its share of the width, wrapped; returns the height of the row.
        // The row is drawn on a bitmap first: Mono's printer graphics place text at the wrong scale and drop text in a rectangle.
        protected float DrawTextColumns(Graphics g, float y, params TextColumn[] cols)
        {
            const float dpi = 300, scale = dpi / 100;
            float height = 0;
            using (Bitmap probe = new Bitmap(1, 1))
            {
                using (Graphics pg = Graphics.FromImage(probe))
                    foreach (TextColumn col in cols)
                        using (Font font = new Font(FontFamily.GenericSansSerif, col.font_size * dpi / 72, FontStyle.Regular, GraphicsUnit.Pixel))
                            height = Math.Max(height, pg.MeasureString(col.text ?? "", font, (int)(page_width * col.width * scale)).Height);
            }
            if (height < 1) return 0;
            using (Bitmap row = new Bitmap((int)(page_width * scale), (int)Math.Ceiling(height)))
            {
                using (Graphics rg = Graphics.FromImage(row))
                {
                    float x = 0;
                    foreach (TextColumn col in cols)
                    {
                        float w = page_width * col.width * scale;
                        using (Font font = new Font(FontFamily.GenericSansSerif, col.font_size * dpi / 72, FontStyle.Regular, GraphicsUnit.Pixel))
                        using (StringFormat format = new StringFormat { Alignment = col.align })
                            rg.DrawString(col.text ?? "", font, Brushes.Black, new RectangleF(x, 0, w, row.Height), format);
                        x += w;
                    }
                }
                g.DrawImage(row, 0, y, page_width, row.Height / scale);
                return row.Height / scale;
            }
        }

        protected void Draw_line(Graphics g, float y)
        {
            g.DrawLine(Pens.Black, 0, y, page_width, y);
        }

        // Draws an image file at (x, y), one pixel a page unit.
        protected void DrawQR_code(Graphics g, int x, float y, string path)
        {
            DrawQR_code_(g, x, y, path);
        }

        // The same; returns y below the image.
        protected float DrawQR_code_(Graphics g, float x, float y, string path)
        {
            using (Image img = Image.FromFile(path))
            {
                g.DrawImage(img, x, y, img.Width, img.Height);
                return y + img.Height;
            }
        }
    }
}
