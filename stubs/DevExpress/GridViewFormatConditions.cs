// Stand-in for the DevExpress ASP.NET controls: ASPxGridView's format conditions (FormatConditions: a highlight of the rows
// or cells where an expression holds, in DataColumn expression syntax such as "[f5] = 1"; an icon set over a numeric field).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public enum GridConditionHighlightFormat { LightRedFillWithDarkRedText, YellowFillWithDarkYellowText, GreenFillWithDarkGreenText, BoldText, Custom }

    public enum GridConditionIconSetFormat { Gauge5Segments, Arrows5Colored, Ratings5 }

    public abstract class GridFormatConditionBase
    {
        [DefaultValue("")] public string FieldName { get; set; } = "";
    }

    /// <summary>Rows (ApplyToRow) or cells of FieldName where Expression holds get RowStyle / CellStyle (Format Custom) or a fill.</summary>
    public class GridViewFormatConditionHighlight : GridFormatConditionBase
    {
        private readonly Style rowStyle = new Style(), cellStyle = new Style();

        [DefaultValue("")] public string Expression { get; set; } = "";
        public bool ApplyToRow { get; set; }
        public GridConditionHighlightFormat Format { get; set; }
        public Style RowStyle { get { return rowStyle; } }
        public Style CellStyle { get { return cellStyle; } }

        internal Style GetStyle()
        {
            if (Format == GridConditionHighlightFormat.Custom) return ApplyToRow ? rowStyle : cellStyle;
            var s = new Style();
            if (Format == GridConditionHighlightFormat.BoldText) s.Font.Bold = true;
            else s.BackColor = Format == GridConditionHighlightFormat.GreenFillWithDarkGreenText ? System.Drawing.Color.FromArgb(198, 239, 206)
                : Format == GridConditionHighlightFormat.YellowFillWithDarkYellowText ? System.Drawing.Color.FromArgb(255, 235, 156)
                : System.Drawing.Color.FromArgb(255, 199, 206);
            return s;
        }
    }

    /// <summary>Each cell of FieldName gets one of five marks by where its value lies between the field's least and greatest.</summary>
    public class GridViewFormatConditionIconSet : GridFormatConditionBase
    {
        public GridConditionIconSetFormat Format { get; set; }
    }

    public class GridViewFormatConditionCollection : CollectionBase
    {
        public GridFormatConditionBase this[int index] { get { return (GridFormatConditionBase)List[index]; } }
        public void Add(GridFormatConditionBase condition) { List.Add(condition); }
    }

    public partial class ASPxGridView
    {
        private GridViewFormatConditionCollection formatConditions;

        [Browsable(false)]
        public GridViewFormatConditionCollection FormatConditions
        {
            get { return formatConditions ?? (formatConditions = new GridViewFormatConditionCollection()); }
        }

        /// <summary>The footer's text under a column (its total summaries), for the exporter.</summary>
        internal string FooterText(GridViewDataColumn column)
        {
            string text = "";
            foreach (ASPxSummaryItem item in TotalSummary)
                if ((item.ShowInColumn.Length > 0 ? item.ShowInColumn : item.FieldName) == column.FieldName)
                    text += SummaryText(item, CalcSummary(item, 0, DataRows.Count - 1, false), false, -1);
            return text;
        }

        /// <summary>The style a highlight gives row i (ApplyToRow) or its cell of field (field not null), or null.</summary>
        private Style HighlightStyle(int i, string field)
        {
            if (formatConditions == null) return null;
            Style style = null;
            foreach (GridFormatConditionBase c in formatConditions)
            {
                var h = c as GridViewFormatConditionHighlight;
                if (h == null || h.ApplyToRow != (field == null) || (field != null && h.FieldName != field) || !Matches(h, i)) continue;
                if (style == null) style = new Style();
                style.MergeWith(h.GetStyle());
            }
            return style;
        }

        private Dictionary<GridViewFormatConditionHighlight, HashSet<DataRow>> highlightRows;
        private DataTable highlightTable;

        /// <summary>Whether row i is one where the highlight's Expression holds (the rows are found once per data).</summary>
        private bool Matches(GridViewFormatConditionHighlight h, int i)
        {
            if (h.Expression.Length == 0) return true;
            if (highlightRows == null || highlightTable != DataRows.Table)
            {
                highlightRows = new Dictionary<GridViewFormatConditionHighlight, HashSet<DataRow>>();
                highlightTable = DataRows.Table;
            }
            HashSet<DataRow> rows;
            if (!highlightRows.TryGetValue(h, out rows))
                highlightRows[h] = rows = new HashSet<DataRow>(DataRows.Table.Select(h.Expression));
            return rows.Contains(DataRows[i].Row);
        }

        /// <summary>The icon-set mark (1..5 bars) of a cell of field, or null.</summary>
        private string IconMark(int i, string field)
        {
            if (formatConditions == null) return null;
            foreach (GridFormatConditionBase c in formatConditions)
            {
                if (!(c is GridViewFormatConditionIconSet) || c.FieldName != field) continue;
                DataView view = DataRows;
                object v = view[i][field];
                if (v == null || v is DBNull) return null;
                decimal min = decimal.MaxValue, max = decimal.MinValue, d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                for (int r = 0; r < view.Count; r++)
                {
                    object o = view[r][field];
                    if (o == null || o is DBNull) continue;
                    decimal x = Convert.ToDecimal(o, CultureInfo.InvariantCulture);
                    min = Math.Min(min, x);
                    max = Math.Max(max, x);
                }
                int level = max == min ? 5 : 1 + (int)Math.Min(4, Math.Floor((d - min) * 5 / (max - min)));
                return "\u2581\u2582\u2583\u2585\u2587".Substring(0, level) + " ";
            }
            return null;
        }
    }
}
