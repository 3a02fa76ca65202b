using System.Drawing;

namespace Printer
{
    // A column of a printed row: its text, its share of the page width (0..1), its alignment and font size.
    public class TextColumn
    {
        public string text;
        public float width;
        public StringAlignment align;
        public float font_size;

        public TextColumn(string text, float width, StringAlignment align, float font_size)
        {
            this.text = text;
            this.width = width;
            this.align = align;
            this.font_size = font_size;
        }
    }
}
