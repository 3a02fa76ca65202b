// Stand-in for the DevExpress ASP.NET controls: ASPxGridView's HTML (toolbars, table, edit form / inline row, detail rows,
// batch cells, pager). Every link posts one of the formats at the top of ASPxGridView.cs through dxs.post(UniqueID, argument).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web
{
    public partial class ASPxGridView
    {
        protected override string ClientTypeName { get { return "grid"; } }

        protected override void AddClientOptions(IDictionary<string, object> options)
        {
            options["callbackPrefix"] = "custom|";
            options["focusOnServer"] = SettingsBehavior.ProcessFocusedRowChangedOnServer;
            options["isEditing"] = IsEditing || IsBatchEditing;
            options["isNew"] = IsNewRowEditing;
            options["editKey"] = EditingKey ?? "";
            options["saveCommand"] = SaveCommand;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (CssClass.Length == 0) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgv");
        }

        private bool ShowDetailColumn { get { return SettingsDetail.ShowDetailRow && Templates.DetailRow != null; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            DataView view = DataRows;
            List<GridViewColumn> visibleColumns = GetVisibleColumns();
            int count = view.Count;
            int pageCount = PageCount;
            int page = Math.Max(0, Math.Min(PageIndex, pageCount - 1));
            int start, end;
            GetPageRange(out start, out end);
            int span = Math.Max(1, visibleColumns.Count + (ShowDetailColumn ? 1 : 0));
            string uid = Json.QuoteForAttribute(UniqueID);

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_FR");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, FocusedRowIndex.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            RenderToolbars(writer);

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvTable");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_DXMainTable");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            foreach (GridViewColumn band in Columns)
                if (band is GridViewBandColumn && band.IsShown) RenderSpanRow(writer, "dxgvTitle", band.Caption, span, HtmlTextWriterTag.Th);
            RenderHeader(writer, visibleColumns, uid);

            if (IsNewRowEditing) RenderEditRow(writer, visibleColumns, -1, "", span);
            string editingKey = IsBatchEditing ? null : EditingKey;
            for (int i = start; i < end; i++)
            {
                string key = GetRowKey(i);
                if (GroupFieldName.Length > 0 && view.Table.Columns.Contains(GroupFieldName) && (i == start || !Equals(view[i][GroupFieldName], view[i - 1][GroupFieldName])))
                    RenderGroupRow(writer, i, span);
                bool editing = editingKey != null && key == editingKey;
                if (!editing || SettingsEditing.Mode == GridViewEditingMode.EditFormAndDisplayRow) RenderDataRow(writer, visibleColumns, i, key, uid);
                if (editing) RenderEditRow(writer, visibleColumns, i, key, span);
                if (ShowDetailColumn && IsExpanded(key)) RenderDetailRow(writer, key, span);
            }

            bool batchNew = IsBatchEditing && SettingsDataSecurity.AllowInsert;
            if (batchNew)
            {
                // the batch new row: "<UniqueID>$batch$new0$<FieldName>"
                System.Collections.Specialized.OrderedDictionary values = batchFailedNew ?? BatchNewValues(batchSaved || !Page.IsPostBack ? null : "new0");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvBatchNewRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Td); writer.RenderEndTag(); }
                foreach (GridViewColumn column in visibleColumns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    var dataColumn = column as GridViewDataColumn;
                    if (dataColumn != null && new List<GridViewDataColumn>(BatchNewColumns).Contains(dataColumn)) RenderBatchInput(writer, dataColumn, "new0", values[dataColumn.FieldName]);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            if (count == 0 && !IsNewRowEditing && !batchNew)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEmptyDataRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                // The empty-data text is fixed here, while the real ASPxGridView takes it from
                // SettingsText.EmptyDataRow, which a page can change.
                writer.WriteEncodedText("No data to display");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            RenderFooter(writer, visibleColumns);
            writer.RenderEndTag(); // table

            if (IsBatchEditing && SettingsDataSecurity.AllowEdit && (count > 0 || batchNew))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvBatchButtons");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                if (RowError.Length > 0) { writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvRowError"); writer.RenderBeginTag(HtmlTextWriterTag.Div); writer.WriteEncodedText(RowError); writer.RenderEndTag(); }
                // The batch save and cancel captions are fixed strings in this stub, whereas the
                // real grid takes them from its command-button settings and localizer.
                RenderPostLink(writer, "dxgvCommand_Update", "حفظ التغييرات", "batchupdate", null);
                RenderPostLink(writer, "dxgvCommand_Cancel", "إلغاء التغييرات", "canceledit", null);
                writer.RenderEndTag();
            }

            if (pageCount > 1) RenderPager(writer, uid, page, pageCount);
        }

        private static void RenderSpanRow(HtmlTextWriter writer, string cssClass, string text, int span, HtmlTextWriterTag cellTag)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(cellTag);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>The row above a group: the group column's caption and value, then the group summaries over all its rows.</summary>
        private void RenderGroupRow(HtmlTextWriter writer, int first, int span)
        {
            DataView view = DataRows;
            object value = view[first][GroupFieldName];
            int last = first;
            while (last + 1 < view.Count && Equals(view[last + 1][GroupFieldName], value)) last++;
            var column = Columns[GroupFieldName] as GridViewDataColumn;
            string text = (column == null ? GroupFieldName : column.GetDisplayCaption()) + ": " + (column == null ? Convert.ToString(value) : GetCellText(column, first, value));
            foreach (ASPxSummaryItem item in GroupSummary) text += " " + SummaryText(item, CalcSummary(item, first, last, true), true, first);
            RenderSpanRow(writer, "dxgvGroupRow", text, span, HtmlTextWriterTag.Td);
        }

        /// <summary>The footer row, when there are total summaries or footer templates: each column's template or its summaries.</summary>
        private void RenderFooter(HtmlTextWriter writer, List<GridViewColumn> visibleColumns)
        {
            if (TotalSummary.Count == 0 && !visibleColumns.Exists(c => c.FooterTemplate != null)) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvFooter");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Td); writer.RenderEndTag(); }
            foreach (GridViewColumn column in visibleColumns)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                GridViewFooterCellTemplateContainer template = GetFooterContainer(column);
                if (template != null) template.RenderControl(writer);
                var dataColumn = column as GridViewDataColumn;
                foreach (ASPxSummaryItem item in TotalSummary)
                {
                    string target = item.ShowInColumn.Length > 0 ? item.ShowInColumn : item.FieldName;
                    if (target == column.Name || (dataColumn != null && target == dataColumn.FieldName))
                    {
                        writer.AddAttribute("data-tag", item.Tag);
                        writer.RenderBeginTag(HtmlTextWriterTag.Span);
                        writer.WriteEncodedText(SummaryText(item, CalcSummary(item, 0, DataRows.Count - 1, false), false, -1));
                        writer.RenderEndTag();
                    }
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private void RenderToolbars(HtmlTextWriter writer)
        {
            string cid = Json.QuoteForAttribute(ClientID);
            foreach (GridViewToolbar toolbar in Toolbars)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvToolbar");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                foreach (GridViewToolbarItem item in toolbar.Items)
                {
                    if (!item.Visible || !CommandAllowed(item.Command)) continue;
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, item.Enabled ? "dxgvToolbarItem" : "dxgvToolbarItem dxgvDisabled");
                    writer.AddAttribute("data-name", item.Name);
                    if (!item.ClientVisible) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                        item.Enabled ? "return dxs.toolbarClick(" + cid + "," + Json.QuoteForAttribute(item.Name) + ")" : "return false;");
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(item.Text.Length > 0 ? item.Text : item.Name);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }

        private bool CommandAllowed(GridViewToolbarCommand command)
        {
            switch (command)
            {
                case GridViewToolbarCommand.New: return SettingsDataSecurity.AllowInsert;
                case GridViewToolbarCommand.Edit: return SettingsDataSecurity.AllowEdit;
                case GridViewToolbarCommand.Delete: return SettingsDataSecurity.AllowDelete;
                default: return true;
            }
        }

        private void RenderHeader(HtmlTextWriter writer, List<GridViewColumn> visibleColumns, string uid)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvHeader");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Th); writer.RenderEndTag(); }
            foreach (GridViewColumn column in visibleColumns)
            {
                var dataColumn = column as GridViewDataColumn;
                if (!column.Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, column.Width.ToString(CultureInfo.InvariantCulture));
                bool sortable = SettingsBehavior.AllowSort && dataColumn != null && dataColumn.FieldName.Length > 0 && !IsEditing;
                if (sortable)
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.post(" + uid + "," + Json.QuoteForAttribute("sort|" + dataColumn.FieldName) + ");return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(column.GetDisplayCaption());
                if (sortable && dataColumn.FieldName == SortFieldName)
                    writer.Write(SortDescending ? " &#9660;" : " &#9650;");
                var command = column as GridViewCommandColumn;
                if (command != null && command.ShowNewButtonInHeader && SettingsDataSecurity.AllowInsert && !IsBatchEditing)
                    RenderPostLink(writer, "dxgvCommand_New", "جديد", "addnew", null);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private void RenderDataRow(HtmlTextWriter writer, List<GridViewColumn> visibleColumns, int i, string key, string uid)
        {
            DataRowView row = DataRows[i];
            object keyValue = GetRowKeyValue(i);
            if (HtmlRowPrepared != null) HtmlRowPrepared(this, new ASPxGridViewTableRowEventArgs(this, i, keyValue));
            string vi = i.ToString(CultureInfo.InvariantCulture);
            string cid = Json.QuoteForAttribute(ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, i == FocusedRowIndex ? "dxgvDataRow dxgvFocusedRow" : "dxgvDataRow");
            writer.AddAttribute("data-vi", vi);
            if (KeyFieldName.Length > 0) writer.AddAttribute("data-key", key);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.rowClick(" + cid + "," + vi + ")");
            writer.AddAttribute("ondblclick", "dxs.rowDblClick(" + cid + "," + vi + ")");
            var rowStyle = HighlightStyle(i, null);
            if (rowStyle != null) rowStyle.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (ShowDetailColumn) RenderDetailButton(writer, i, key, keyValue);
            foreach (GridViewColumn column in visibleColumns)
            {
                var command = column as GridViewCommandColumn;
                var dataColumn = column as GridViewDataColumn;
                var cellStyle = dataColumn == null ? null : HighlightStyle(i, dataColumn.FieldName);
                if (cellStyle != null) cellStyle.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (command != null) RenderCommandLinks(writer, command, i, key);
                else if (dataColumn != null)
                {
                    bool hasField = dataColumn.FieldName.Length > 0 && row.DataView.Table.Columns.Contains(dataColumn.FieldName);
                    object value = hasField ? row[dataColumn.FieldName] : null;
                    if (HtmlDataCellPrepared != null) HtmlDataCellPrepared(this, new ASPxGridViewTableDataCellEventArgs(this, i, keyValue, dataColumn, value));
                    GridViewDataItemTemplateContainer template = dataColumn.DataItemTemplate == null ? null : GetDataItemContainer(i, dataColumn);
                    if (template != null) template.RenderControl(writer);
                    else if (IsBatchEditing && dataColumn.IsEditable && SettingsDataSecurity.AllowEdit) RenderBatchInput(writer, dataColumn, key, value);
                    else if (hasField) writer.WriteEncodedText(IconMark(i, dataColumn.FieldName) + GetCellText(dataColumn, i, value));
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private void RenderDetailButton(HtmlTextWriter writer, int i, string key, object keyValue)
        {
            bool expanded = IsExpanded(key);
            var e = new ASPxGridViewDetailRowButtonEventArgs(i, keyValue, expanded);
            if (DetailRowGetButtonVisibility != null) DetailRowGetButtonVisibility(this, e);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvDetailButton");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (SettingsDetail.ShowDetailButtons && e.ButtonState != GridViewDetailRowButtonState.Hidden)
                RenderPostLink(writer, expanded ? "dxgvDetailCollapse" : "dxgvDetailExpand", expanded ? "\u2212" : "+", "detail|" + key, null);
            writer.RenderEndTag();
        }

        private void RenderDetailRow(HtmlTextWriter writer, string key, int span)
        {
            GridViewDetailRowTemplateContainer container = GetDetailContainer(key);
            if (container == null) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvDetailRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            container.RenderControl(writer);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        private void RenderCommandLinks(HtmlTextWriter writer, GridViewCommandColumn column, int i, string key)
        {
            if (IsBatchEditing)
            {
                // batch mode: a box that marks the row for deletion at the next batchupdate
                if (!column.ShowDeleteButton || !SettingsDataSecurity.AllowDelete) return;
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$batch$delete");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, key);
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.WriteEncodedText("حذف");
                writer.RenderEndTag();
                return;
            }
            if (column.ShowNewButton && SettingsDataSecurity.AllowInsert)
                RenderCommandLink(writer, column, ColumnCommandButtonType.New, i, "جديد", "addnew", null);
            if (column.ShowEditButton && SettingsDataSecurity.AllowEdit)
                RenderCommandLink(writer, column, ColumnCommandButtonType.Edit, i, "تعديل", "startedit|" + key, null);
            if (column.ShowDeleteButton && SettingsDataSecurity.AllowDelete)
                RenderCommandLink(writer, column, ColumnCommandButtonType.Delete, i, "حذف", "delete|" + key, SettingsBehavior.ConfirmDelete ? "حذف السجل؟" : null);
        }

        /// <summary>A command link after CommandButtonInitialize, which may hide it (e.Visible, or the column's Show...Button).</summary>
        private void RenderCommandLink(HtmlTextWriter writer, GridViewCommandColumn column, ColumnCommandButtonType type, int i, string text, string argument, string confirm)
        {
            var e = new ASPxGridViewCommandButtonEventArgs(column, type, i);
            if (CommandButtonInitialize != null) CommandButtonInitialize(this, e);
            bool shown = type == ColumnCommandButtonType.New ? column.ShowNewButton
                : type == ColumnCommandButtonType.Edit ? column.ShowEditButton
                : type == ColumnCommandButtonType.Delete ? column.ShowDeleteButton : true;
            if (!e.Visible || !shown) return;
            if (!e.Enabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvCommand_" + type + " dxgvDisabled");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(text);
                writer.RenderEndTag();
                return;
            }
            RenderPostLink(writer, "dxgvCommand_" + type, text, argument, confirm);
        }

        /// <summary>&lt;a href="#" onclick="dxs.post(UniqueID, argument)"&gt;, after a confirm() when confirm is given.</summary>
        internal void RenderPostLink(HtmlTextWriter writer, string cssClass, string text, string argument, string confirm)
        {
            string post = "dxs.post(" + Json.QuoteForAttribute(UniqueID) + "," + Json.QuoteForAttribute(argument) + ");";
            if (confirm != null) post = "if(confirm(" + Json.QuoteForAttribute(confirm) + "))" + post;
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
            writer.AddAttribute("data-args", argument);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "event.stopPropagation();" + post + "return false;");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
            writer.Write(" ");
        }

        /// <summary>The edited row: inline (editors in the cells) or a form row spanning the table; i = -1 for a new row.</summary>
        private void RenderEditRow(HtmlTextWriter writer, List<GridViewColumn> visibleColumns, int i, string key, int span)
        {
            string save = i < 0 ? "insert" : "update|" + key;
            if (SettingsEditing.Mode == GridViewEditingMode.Inline)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditingRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                if (ShowDetailColumn) { writer.RenderBeginTag(HtmlTextWriterTag.Td); writer.RenderEndTag(); }
                var rendered = new HashSet<GridViewDataColumn>();
                bool first = true;
                foreach (GridViewColumn column in visibleColumns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    var dataColumn = column as GridViewDataColumn;
                    if (column is GridViewCommandColumn) RenderSaveLinks(writer, save);
                    else if (dataColumn != null)
                    {
                        if (RenderEditor(writer, dataColumn)) rendered.Add(dataColumn);
                        else if (i >= 0 && DataRows.Table.Columns.Contains(dataColumn.FieldName)) writer.WriteEncodedText(GetCellText(dataColumn, i, DataRows[i][dataColumn.FieldName]));
                    }
                    if (first)
                    {
                        // editors of hidden columns that are edited (EditFormSettings-Visible="True") go with the first cell
                        foreach (GridViewDataColumn c in EditColumns)
                            if (!c.IsShown && RenderEditor(writer, c, true)) rendered.Add(c);
                        first = false;
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                if (RowError.Length > 0) RenderRowError(writer, span);
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditFormRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditForm");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            int perLine = Math.Max(1, SettingsEditing.EditFormColumnCount), n = 0;
            foreach (GridViewDataColumn column in EditColumns)
            {
                if (GetEditor(column) == null) continue;
                if (n % perLine == 0) { if (n > 0) writer.RenderEndTag(); writer.RenderBeginTag(HtmlTextWriterTag.Tr); }
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditFormCaption");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.WriteEncodedText(column.GetDisplayCaption());
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                RenderEditor(writer, column);
                writer.RenderEndTag();
                n++;
            }
            if (n > 0) writer.RenderEndTag();
            writer.RenderEndTag();
            if (RowError.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvRowError");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(RowError);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditFormButtons");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderSaveLinks(writer, save);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        private void RenderSaveLinks(HtmlTextWriter writer, string save)
        {
            // Save and cancel in the edit row or form use fixed captions here, unlike the real
            // grid, whose update and cancel button texts can be set through its command-button
            // settings.
            RenderPostLink(writer, "dxgvCommand_Update", "حفظ", save, null);
            RenderPostLink(writer, "dxgvCommand_Cancel", "إلغاء", "canceledit", null);
        }

        private void RenderRowError(HtmlTextWriter writer, int span)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvRowError");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteEncodedText(RowError);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>Writes the column's editor and its validation error; false when the column has no editor.</summary>
        private bool RenderEditor(HtmlTextWriter writer, GridViewDataColumn column, bool hidden = false)
        {
            ASPxEditBase editor = GetEditor(column);
            if (editor == null) return false;
            if (hidden) { writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none"); writer.RenderBeginTag(HtmlTextWriterTag.Span); }
            editor.RenderControl(writer);
            if (hidden) writer.RenderEndTag();
            string error = GetValidationError(column);
            if (error != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxeError");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(error);
                writer.RenderEndTag();
            }
            return true;
        }

        /// <summary>A batch-edit cell: an input named "&lt;grid UniqueID&gt;$batch$&lt;key&gt;$&lt;FieldName&gt;".</summary>
        internal void RenderBatchInput(HtmlTextWriter writer, GridViewDataColumn column, string key, object value)
        {
            string name = BatchFieldName(key, column);
            writer.AddAttribute("data-field", column.FieldName);
            if (column.ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            var check = column as GridViewDataCheckColumn;
            if (check != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, "1");
                if (check.PropertiesCheckEdit.IsChecked(value)) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                return;
            }
            var combo = column as GridViewDataComboBoxColumn;
            if (combo != null && combo.PropertiesComboBox.DropDownStyle == DropDownStyle.DropDown)
            {
                // a text input that takes an item's text or a text no item has; the items' texts are offered
                ListEditItemCollection items = combo.PropertiesComboBox.GetItems(this);
                ListEditItem found = items.FindByValue(value);
                string list = ClientID + "_DL_" + column.FieldName;
                writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
                writer.AddAttribute("list", list);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, found != null ? found.Text : EditText(value));
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Id, list);
                writer.RenderBeginTag("datalist");
                foreach (ListEditItem item in items) { writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text); writer.RenderBeginTag(HtmlTextWriterTag.Option); writer.RenderEndTag(); }
                writer.RenderEndTag();
                return;
            }
            if (combo != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
                writer.RenderBeginTag(HtmlTextWriterTag.Select);
                ListEditItemCollection items = combo.PropertiesComboBox.GetItems(this);
                if (items.IndexOfValue(value) < 0) RenderOption(writer, EditText(value), EditText(value), true);
                foreach (ListEditItem item in items) RenderOption(writer, EditText(item.Value), item.Text, ListEditItem.SameValue(item.Value, value));
                writer.RenderEndTag();
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Type, column is GridViewDataDateColumn ? "date" : column is GridViewDataSpinEditColumn ? "number" : "text");
            if (column is GridViewDataSpinEditColumn) writer.AddAttribute("step", "any");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, EditText(value));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        private static void RenderOption(HtmlTextWriter writer, string value, string text, bool selected)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            if (selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }

        private void RenderPager(HtmlTextWriter writer, string uid, int page, int pageCount)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvPager");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            if (page > 0) RenderPageLink(writer, uid, page - 1, "\u2039", "prev");
            int first = Math.Max(0, page - 4), last = Math.Min(pageCount - 1, page + 4);
            if (first > 0) { RenderPageLink(writer, uid, 0, "1", null); if (first > 1) writer.Write("&hellip;"); }
            for (int p = first; p <= last; p++)
            {
                if (p == page)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvPagerCurrent");
                    writer.RenderBeginTag(HtmlTextWriterTag.B);
                    writer.Write((p + 1).ToString(CultureInfo.InvariantCulture));
                    writer.RenderEndTag();
                }
                else RenderPageLink(writer, uid, p, (p + 1).ToString(CultureInfo.InvariantCulture), null);
            }
            if (last < pageCount - 1)
            {
                if (last < pageCount - 2) writer.Write("&hellip;");
                RenderPageLink(writer, uid, pageCount - 1, pageCount.ToString(CultureInfo.InvariantCulture), null);
            }
            if (page < pageCount - 1) RenderPageLink(writer, uid, page + 1, "\u203A", "next");
            writer.RenderEndTag();
        }

        private static void RenderPageLink(HtmlTextWriter writer, string uid, int page, string text, string cssClass)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            if (cssClass != null) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvPager_" + cssClass);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                "dxs.post(" + uid + "," + Json.QuoteForAttribute("page|" + page.ToString(CultureInfo.InvariantCulture)) + ");return false;");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }
    }
}
