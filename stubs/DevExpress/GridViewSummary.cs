// Stand-in for the DevExpress ASP.NET controls: ASPxGridView's totals (TotalSummary, the footer, CustomSummaryCalculate,
// SummaryDisplayText), grouping by one column (GroupBy, ClearSort) and format conditions (a highlight by an expression,
// an icon set over a numeric field).
//
// Markup: <dx:ASPxGridView ...> <Settings ShowFooter="True" />
//           <TotalSummary><dx:ASPxSummaryItem FieldName="f8" SummaryType="Sum" /></TotalSummary> ...
// The footer (Settings.ShowFooter) shows each total under its column (ShowInColumn, else FieldName), as
// string.Format(DisplayFormat, value) ("{0}" when empty), then SummaryDisplayText. A Custom total is computed by
// CustomSummaryCalculate: Start, Calculate once per row (e.GetValue(field)), Finalize (e.TotalValue).
// A grouped grid shows its rows ordered by the group column, with a group row ("Caption: value") before each group;
// all groups are expanded. A highlight's Expression uses DataColumn expression syntax ("[f5] = 1").
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public enum CustomSummaryProcess { Start, Calculate, Finalize }

    public class CustomSummaryEventArgs : EventArgs
    {
        private readonly DataRowView row;

        internal CustomSummaryEventArgs(object item, CustomSummaryProcess process, DataRowView row, int rowHandle, object fieldValue, object totalValue)
        {
            Item = item;
            SummaryProcess = process;
            this.row = row;
            RowHandle = rowHandle;
            FieldValue = fieldValue;
            TotalValue = totalValue;
        }

        public object Item { get; private set; }
        public CustomSummaryProcess SummaryProcess { get; private set; }
        public int RowHandle { get; private set; }
        public object FieldValue { get; private set; }
        public object TotalValue { get; set; }
        public bool IsTotalSummary { get { return true; } }

        /// <summary>The current row's value of a field (Calculate only).</summary>
        public object GetValue(string fieldName) { return row == null ? null : row[fieldName]; }
    }

    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);
}

namespace DevExpress.Web
{
    using DevExpress.Data;

    public class ASPxSummaryItem
    {
        public ASPxSummaryItem() { }
        public ASPxSummaryItem(string fieldName, SummaryItemType summaryType) { FieldName = fieldName; SummaryType = summaryType; }

        [DefaultValue("")] public string FieldName { get; set; } = "";
        [DefaultValue(SummaryItemType.Sum)] public SummaryItemType SummaryType { get; set; }
        [DefaultValue("")] public string DisplayFormat { get; set; } = "";
        /// <summary>The column (field name) the total is shown under; FieldName when empty.</summary>
        [DefaultValue("")] public string ShowInColumn { get; set; } = "";
        [DefaultValue("")] public string Tag { get; set; } = "";

        public override string ToString() { return string.Empty; }
    }

    public class ASPxGridViewSummaryItemCollection : CollectionBase
    {
        public ASPxSummaryItem this[int index] { get { return (ASPxSummaryItem)List[index]; } }
        public void Add(ASPxSummaryItem item) { List.Add(item); }
    }

    public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
    {
        internal ASPxGridViewSummaryDisplayTextEventArgs(ASPxSummaryItem item, object value, string text)
        {
            Item = item;
            Value = value;
            Text = text;
        }

        public ASPxSummaryItem Item { get; private set; }
        public object Value { get; private set; }
        public string Text { get; set; }
        public bool IsTotalSummary { get { return true; } }
        public bool IsGroupSummary { get { return false; } }
    }

    public delegate void ASPxGridViewSummaryDisplayTextEventHandler(object sender, ASPxGridViewSummaryDisplayTextEventArgs e);

    /// <summary>Markup: &lt;Settings ShowFooter="True" /&gt;.</summary>
    public class ASPxGridViewSettings
    {
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool ShowFooter { get; set; }

        public override string ToString() { return string.Empty; }
    }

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
        private ASPxGridViewSummaryItemCollection totalSummary;
        private ASPxGridViewSettings settings;
        private GridViewFormatConditionCollection formatConditions;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public ASPxGridViewSummaryItemCollection TotalSummary
        {
            get { return totalSummary ?? (totalSummary = new ASPxGridViewSummaryItemCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewSettings Settings
        {
            get { return settings ?? (settings = new ASPxGridViewSettings()); }
        }

        [Browsable(false)]
        public GridViewFormatConditionCollection FormatConditions
        {
            get { return formatConditions ?? (formatConditions = new GridViewFormatConditionCollection()); }
        }

        public event CustomSummaryEventHandler CustomSummaryCalculate;

        public event ASPxGridViewSummaryDisplayTextEventHandler SummaryDisplayText;

        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ExpandAll() { }

        /// <summary>Clears the sort and the grouping.</summary>
        public void ClearSort()
        {
            ViewState["SortField"] = null;
            ViewState["SortDesc"] = null;
            ViewState["GroupField"] = null;
            InvalidateData();
        }

        /// <summary>Groups the rows by the column's field; returns the group index (0).</summary>
        public int GroupBy(GridViewColumn column)
        {
            var dc = column as GridViewDataColumn;
            if (dc == null) return -1;
            ViewState["GroupField"] = dc.FieldName;
            InvalidateData();
            return 0;
        }

        internal string GroupFieldName { get { return (string)ViewState["GroupField"] ?? ""; } }

        /// <summary>A total's value over all rows.</summary>
        public object GetTotalSummaryValue(ASPxSummaryItem item)
        {
            DataView view = DataRows;
            if (item.SummaryType == SummaryItemType.Custom)
            {
                if (CustomSummaryCalculate == null) return null;
                var e = new CustomSummaryEventArgs(item, CustomSummaryProcess.Start, null, -1, null, null);
                CustomSummaryCalculate(this, e);
                object total = e.TotalValue;
                for (int i = 0; i < view.Count; i++)
                {
                    object v = view.Table.Columns.Contains(item.FieldName) ? view[i][item.FieldName] : null;
                    e = new CustomSummaryEventArgs(item, CustomSummaryProcess.Calculate, view[i], i, v, total);
                    CustomSummaryCalculate(this, e);
                    total = e.TotalValue;
                }
                e = new CustomSummaryEventArgs(item, CustomSummaryProcess.Finalize, null, -1, null, total);
                CustomSummaryCalculate(this, e);
                return e.TotalValue;
            }
            if (item.SummaryType == SummaryItemType.Count) return view.Count;
            if (!view.Table.Columns.Contains(item.FieldName)) return null;
            decimal sum = 0, min = 0, max = 0;
            int n = 0;
            for (int i = 0; i < view.Count; i++)
            {
                object v = view[i][item.FieldName];
                if (v == null || v is DBNull) continue;
                decimal d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                if (n == 0 || d < min) min = d;
                if (n == 0 || d > max) max = d;
                sum += d;
                n++;
            }
            switch (item.SummaryType)
            {
                case SummaryItemType.Sum: return sum;
                case SummaryItemType.Min: return n == 0 ? null : (object)min;
                case SummaryItemType.Max: return n == 0 ? null : (object)max;
                case SummaryItemType.Average: return n == 0 ? null : (object)(sum / n);
                default: return null;
            }
        }

        /// <summary>The footer's text for each shown column (by column), when the footer is shown; else null.</summary>
        internal Dictionary<GridViewColumn, string> GetFooterTexts(List<GridViewColumn> visibleColumns)
        {
            if (!Settings.ShowFooter) return null;
            var texts = new Dictionary<GridViewColumn, string>();
            foreach (ASPxSummaryItem item in TotalSummary)
            {
                string field = item.ShowInColumn.Length > 0 ? item.ShowInColumn : item.FieldName;
                GridViewColumn column = visibleColumns.Find(c => c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == field);
                if (column == null) continue;
                object value = GetTotalSummaryValue(item);
                string format = item.DisplayFormat.Length > 0 ? item.DisplayFormat : "{0}";
                var e = new ASPxGridViewSummaryDisplayTextEventArgs(item, value, string.Format(CultureInfo.CurrentCulture, format, value));
                if (SummaryDisplayText != null) SummaryDisplayText(this, e);
                string text;
                texts[column] = texts.TryGetValue(column, out text) ? text + " " + e.Text : e.Text;
            }
            return texts;
        }

        private void RenderBandHeader(HtmlTextWriter writer)
        {
            List<GridViewColumn> top = GetVisibleColumns(Columns, false);
            if (!top.Exists(c => c is GridViewBandColumn)) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvHeader dxgvBandHeader");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Th); writer.RenderEndTag(); }
            foreach (GridViewColumn c in top)
            {
                var band = c as GridViewBandColumn;
                int span = band == null ? 1 : GetVisibleColumns(band.Columns, true).Count;
                if (span == 0) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                if (band != null) writer.WriteEncodedText(band.GetDisplayCaption());
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>A group row before row i when it starts a group (or the page).</summary>
        private void RenderGroupRow(HtmlTextWriter writer, int i, int start, int span)
        {
            string field = GroupFieldName;
            DataView view = DataRows;
            if (field.Length == 0 || !view.Table.Columns.Contains(field)) return;
            object value = view[i][field];
            if (i > start && Equals(view[i - 1][field], value)) return;
            var column = Columns[field] as GridViewDataColumn;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvGroupRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteEncodedText((column == null ? field : column.GetDisplayCaption()) + ": "
                + (column == null ? Convert.ToString(value, CultureInfo.CurrentCulture) : GetCellText(column, i, value)));
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        private void RenderFooter(HtmlTextWriter writer, List<GridViewColumn> visibleColumns)
        {
            Dictionary<GridViewColumn, string> texts = GetFooterTexts(visibleColumns);
            if (texts == null) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvFooter");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Td); writer.RenderEndTag(); }
            foreach (GridViewColumn c in visibleColumns)
            {
                string text;
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (texts.TryGetValue(c, out text)) writer.WriteEncodedText(text);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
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

        private bool Matches(GridViewFormatConditionHighlight h, int i)
        {
            if (h.Expression.Length == 0) return true;
            if (highlightRows == null) highlightRows = new Dictionary<GridViewFormatConditionHighlight, HashSet<DataRow>>();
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
