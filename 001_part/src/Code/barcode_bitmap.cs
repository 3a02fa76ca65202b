using System.Drawing;
using iTextSharp.text.pdf;

// A Code 128 barcode as a System.Drawing bitmap, one pixel a module, for the thermal label: the served
// iTextSharp.LGPLv2.Core draws barcode bitmaps only through SkiaSharp, whose native library is not here.
public static class barcode_bitmap
{
    public static Bitmap create(Barcode128 barcode, Color fore, Color back)
    {
        byte[] bars = Barcode128.GetBarsCode128Raw(Barcode128.GetRawText(barcode.Code, barcode.CodeType == Barcode.CODE128_UCC));
        int width = 0, height = (int)barcode.BarHeight;
        foreach (byte b in bars) width += b;
        Bitmap bmp = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(bmp))
        using (Brush brush = new SolidBrush(fore))
        {
            g.Clear(back);
            int x = 0;
            for (int i = 0; i < bars.Length; i++)
            {
                if (i % 2 == 0) g.FillRectangle(brush, x, 0, bars[i], height);
                x += bars[i];
            }
        }
        return bmp;
    }
}
