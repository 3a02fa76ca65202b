// Stand-in for the DevExpress ASP.NET controls: ASPxGridView (data, paging, sorting, focused row, toolbars, callbacks;
// editing in GridViewEditing.cs, detail rows and templates in GridViewTemplates.cs, HTML in GridViewRendering.cs).
//
// ---------------------------------------------------------------------------------------------------------------
// Postback formats. Every grid action is an ordinary full postback with
//   __EVENTTARGET   = the grid's UniqueID
//   __EVENTARGUMENT = "command" or "command|argument"  (split at the FIRST '|'; the argument is the rest, as is)
// Row keys below are the row's KeyFieldName value as Convert.ToString(value, InvariantCulture); for a composite
// KeyFieldName "a;b;c" the values are joined with ';' in that order.
//
//   page|N            show page N (0-based); raises PageIndexChanged. A focused row not on page N moves to its first row.
//   sort|FieldName    sort by that field's column, ascending; the same field again flips to descending.
//   focus|N           focus visible row N (index over all rows, not the page); shows its page; raises FocusedRowChanged.
//                     (a row click posts it when SettingsBehavior.ProcessFocusedRowChangedOnServer is true)
//   custom|parameter  raises CustomCallback with e.Parameters = parameter (client: grid.PerformCallback(parameter)).
//   refresh           selects the data again (client: grid.Refresh()).
//   toolbar|ItemName  a toolbar item was clicked: raises ToolbarItemClick (e.Item.Name = ItemName), then runs the
//                     item's Command if it has one (New = addnew, Edit = startedit of the focused row, Delete = delete
//                     of the focused row, Refresh, Update = the form's save, Cancel = canceledit).
//   addnew            open the new-row form: raises InitNewRow (its NewValues are the form's first values).
//   startedit|key     open the edit form of the row with that key: raises StartRowEditing (e.Cancel keeps it closed).
//   update|key        save the edit form of that row: RowValidating, then RowUpdating (Keys, OldValues, NewValues);
//                     unless e.Cancel, the data source's Update runs with those values, RowUpdated follows and the
//                     form closes. A cancelled or invalid row stays in edit mode (CancelEdit() closes it).
//   insert            save the new-row form the same way: RowValidating, RowInserting, data source Insert, RowInserted.
//   canceledit        close the form without saving.
//   delete|key        RowDeleting (Keys, Values); unless e.Cancel, the data source's Delete, then RowDeleted.
//   batchupdate       (SettingsEditing Mode="Batch") save the changed, new and deleted rows of the page: RowValidating for
//                     each new and changed row (an error saves nothing), then BatchUpdate (UpdateValues, InsertValues,
//                     DeleteValues); unless e.Handled, RowUpdating and the data source's Update for each changed row.
//   detail|key        expand, or collapse, the detail row of that row; raises DetailRowExpandedChanged.
// Posted fields:
//   <grid UniqueID>               the focused row's visible index (hidden input written by the grid, kept by the client
//                                 script); read on every postback before the event.
//   <grid UniqueID>$<FieldName>   the edited row's value of that field (the editors of the edit form / inline row;
//                                 check boxes post "1" when checked; dates yyyy-MM-dd; numbers invariant).
//   <grid UniqueID>$batch$<key>$<FieldName>   batch mode: the value of that row's field (check cells post "0" then,
//                                 when checked, "1": the last value counts).
//   <grid UniqueID>$batch$new<N>$<FieldName>  batch mode: new row N (the grid shows new0); empty cells are null, and a row
//                                 whose fields are empty or as InitNewRow gave them is left out.
//   <grid UniqueID>$batch$delete  batch mode: the key of a row to delete (one value a row).
// Client object (ClientInstanceName): PerformCallback, Refresh, GotoPage, SortBy, GetFocusedRowIndex,
// SetFocusedRowIndex, GetRowKey, GetVisibleRowsOnPage, AddNewRow, StartEditRow(visibleIndex), StartEditRowByKey(key),
// UpdateEdit, CancelEdit, DeleteRow(visibleIndex), DeleteRowByKey(key), IsEditing, IsNewRowEditing.
// ---------------------------------------------------------------------------------------------------------------
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Grid bound to DataSource (DataTable, DataView, DataSet, IEnumerable or a data source control) or DataSourceID.
    /// The data is selected when first needed in a request (GetRowValues, VisibleRowCount, rendering) and again at
    /// PreRender when it came from a data source control and DataBind() was not called, so the page shows fresh rows.
    /// Nothing of the data is kept in view state; page index, sort, focused row, edit state and expanded rows are.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public partial class ASPxGridView : ASPxWebControl, IPostBackEventHandler, IPostBackDataHandler, INamingContainer
    {
        private GridViewColumnCollection columns;
        private GridViewToolbarCollection toolbars;
        private ASPxGridViewPagerSettings settingsPager;
        private ASPxGridViewBehaviorSettings settingsBehavior;
        private ASPxGridViewEditingSettings settingsEditing;
        private ASPxGridViewDetailSettings settingsDetail;
        private ASPxGridViewDataSecuritySettings settingsDataSecurity;
        private object dataSource;
        private DataView rows;
        private bool dataLoaded;
        private bool boundByDataBind;
        private DataSourceView subscribedView;

        public ASPxGridView() : base(HtmlTextWriterTag.Div) { }

        // ----- markup properties -----

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public GridViewColumnCollection Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = new GridViewColumnCollection(this);
                    if (IsTrackingViewState) ((IStateManager)columns).TrackViewState();
                }
                return columns;
            }
        }

        /// <summary>The toolbars above the grid (markup: &lt;Toolbars&gt;&lt;dx:GridViewToolbar Name="toolbar"&gt;&lt;Items&gt;...; see GridViewToolbar.cs).</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public GridViewToolbarCollection Toolbars
        {
            get
            {
                if (toolbars == null)
                {
                    toolbars = new GridViewToolbarCollection();
                    if (IsTrackingViewState) ((IStateManager)toolbars).TrackViewState();
                }
                return toolbars;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewPagerSettings SettingsPager
        {
            get { return settingsPager ?? (settingsPager = new ASPxGridViewPagerSettings()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewBehaviorSettings SettingsBehavior
        {
            get { return settingsBehavior ?? (settingsBehavior = new ASPxGridViewBehaviorSettings()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewEditingSettings SettingsEditing
        {
            get { return settingsEditing ?? (settingsEditing = new ASPxGridViewEditingSettings()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewDetailSettings SettingsDetail
        {
            get { return settingsDetail ?? (settingsDetail = new ASPxGridViewDetailSettings()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ASPxGridViewDataSecuritySettings SettingsDataSecurity
        {
            get { return settingsDataSecurity ?? (settingsDataSecurity = new ASPxGridViewDataSecuritySettings(ViewState)); }
        }

        /// <summary>A total over all rows: Sum (0 without rows) or Count.</summary>
        public object GetTotalSummaryValue(ASPxSummaryItem item)
        {
            DataView view = DataRows;
            if (item.SummaryType == DevExpress.Data.SummaryItemType.Count) return view.Count;
            decimal sum = 0;
            if (view.Table.Columns.Contains(item.FieldName))
                foreach (DataRowView r in view) if (!(r[item.FieldName] is DBNull)) sum += Convert.ToDecimal(r[item.FieldName], CultureInfo.InvariantCulture);
            return sum;
        }

        [DefaultValue(""), IDReferenceProperty(typeof(DataSourceControl))]
        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? ""; }
            set { ViewState["DataSourceID"] = value; InvalidateData(); }
        }

        [DefaultValue("")]
        public string DataMember
        {
            get { return (string)ViewState["DataMember"] ?? ""; }
            set { ViewState["DataMember"] = value; InvalidateData(); }
        }

        /// <summary>DataTable, DataView, DataSet, IEnumerable, or a data source control (e.g. a SqlDataSource). Set on each request.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; InvalidateData(); }
        }

        [DefaultValue("")]
        public string KeyFieldName
        {
            get { return (string)ViewState["KeyFieldName"] ?? ""; }
            set { ViewState["KeyFieldName"] = value; }
        }

        /// <summary>With no Columns, one text column per data field is added to Columns when the data is first selected.</summary>
        [DefaultValue(true)]
        public bool AutoGenerateColumns
        {
            get { object o = ViewState["AutoGenerateColumns"]; return o == null || (bool)o; }
            set { ViewState["AutoGenerateColumns"] = value; }
        }

        // ----- state -----

        [DefaultValue(0)]
        public int PageIndex
        {
            get { object o = ViewState["PageIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["PageIndex"] = value; }
        }

        [Browsable(false)]
        public int PageCount
        {
            get
            {
                int size = EffectivePageSize;
                int count = VisibleRowCount;
                return count == 0 ? 0 : (int)(((long)count + size - 1) / size);
            }
        }

        /// <summary>Number of data rows over all pages.</summary>
        [Browsable(false)]
        public int VisibleRowCount
        {
            get { return DataRows.Count; }
        }

        /// <summary>
        /// Visible index (over all pages) of the focused row, or -1. With SettingsBehavior.AllowFocusedRow the first
        /// row is focused until another is. Clamped to the rows there are.
        /// </summary>
        [Browsable(false)]
        public int FocusedRowIndex
        {
            get
            {
                object o = ViewState["FocusedRowIndex"];
                int value = o == null ? -1 : (int)o;
                if (!HasDataSource) return value;
                if (o == null && SettingsBehavior.AllowFocusedRow && VisibleRowCount > 0) value = 0;
                if (value >= VisibleRowCount) value = VisibleRowCount - 1;
                return value;
            }
            set { ViewState["FocusedRowIndex"] = value; }
        }

        [Browsable(false)]
        public string SortFieldName
        {
            get { return (string)ViewState["SortField"] ?? ""; }
        }

        [Browsable(false)]
        public bool SortDescending
        {
            get { object o = ViewState["SortDesc"]; return o != null && (bool)o; }
        }

        // ----- events (editing, detail and rendering events are in the other parts) -----

        /// <summary>Raised by custom|parameter (client PerformCallback).</summary>
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public event EventHandler PageIndexChanged;

        public event EventHandler FocusedRowChanged;

        /// <summary>Raised by toolbar|ItemName. Handlers may take ASPxGridToolbarItemClickEventArgs (the base) too.</summary>
        public event DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventHandler ToolbarItemClick;

        /// <summary>Raised for each shown cell (and exported cell): set e.DisplayText to change the text.</summary>
        public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText;

        /// <summary>Raised just before the grid selects its data from a data source control.</summary>
        public event EventHandler BeforePerformDataSelect;

        // ----- data -----

        /// <summary>Selects the data now (again, if it was selected before in this request).</summary>
        public override void DataBind()
        {
            InvalidateData();
            base.DataBind(); // raises DataBinding
            boundByDataBind = true;
            LoadData();
            rebindDetailRows = true;
        }

        /// <summary>
        /// The row's value of one field (the raw data value, DBNull included) when one name is given,
        /// an object[] when several are (a single "a;b" name counts as several). Null for an index with no row.
        /// </summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            if (fieldNames == null || fieldNames.Length == 0) return null;
            var names = new List<string>();
            foreach (string n in fieldNames)
                foreach (string part in (n ?? "").Split(';'))
                    if (part.Length > 0) names.Add(part);
            DataView view = DataRows;
            if (visibleIndex < 0 || visibleIndex >= view.Count || names.Count == 0) return null;
            DataRowView row = view[visibleIndex];
            if (names.Count == 1) return GetFieldValue(row, names[0]);
            var values = new object[names.Count];
            for (int i = 0; i < values.Length; i++) values[i] = GetFieldValue(row, names[i]);
            return values;
        }

        /// <summary>GetRowValues of the row with that key value (null when no row has it).</summary>
        public object GetRowValuesByKeyValue(object keyValue, params string[] fieldNames)
        {
            return GetRowValues(FindVisibleIndexByKeyValue(keyValue), fieldNames);
        }

        /// <summary>The visible index of the row with that key value (as raw value or key string), or -1.</summary>
        public int FindVisibleIndexByKeyValue(object keyValue)
        {
            if (keyValue == null || KeyFieldName.Length == 0) return -1;
            string key = keyValue as string ?? KeyString(keyValue);
            int count = DataRows.Count;
            for (int i = 0; i < count; i++) if (GetRowKey(i) == key) return i;
            return -1;
        }

        private object GetFieldValue(DataRowView row, string fieldName)
        {
            if (!row.DataView.Table.Columns.Contains(fieldName))
                throw new ArgumentException("ASPxGridView '" + ID + "': the data has no field named '" + fieldName + "'.", "fieldNames");
            return row[fieldName];
        }

        /// <summary>The key fields of KeyFieldName ("a;b" gives a and b).</summary>
        internal List<string> KeyFields
        {
            get
            {
                var list = new List<string>();
                foreach (string f in KeyFieldName.Split(';')) if (f.Length > 0) list.Add(f);
                return list;
            }
        }

        private static string KeyString(object value)
        {
            var parts = value as object[];
            if (parts == null) return DataSourceHelper.KeyText(value);
            var texts = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++) texts[i] = DataSourceHelper.KeyText(parts[i]);
            return string.Join(";", texts);
        }

        /// <summary>The key string of a row (see the formats at the top of this file); "" without KeyFieldName.</summary>
        protected internal string GetRowKey(int visibleIndex)
        {
            DataView view = DataRows;
            if (KeyFieldName.Length == 0 || visibleIndex < 0 || visibleIndex >= view.Count) return "";
            var parts = new List<string>();
            foreach (string f in KeyFields)
                parts.Add(view.Table.Columns.Contains(f) ? DataSourceHelper.KeyText(view[visibleIndex][f]) : "");
            return string.Join(";", parts.ToArray());
        }

        /// <summary>The row's key value as the events give it: the raw value of a single key field, else the key string.</summary>
        internal object GetRowKeyValue(int visibleIndex)
        {
            List<string> fields = KeyFields;
            DataView view = DataRows;
            if (visibleIndex < 0 || visibleIndex >= view.Count || fields.Count == 0) return null;
            if (fields.Count == 1 && view.Table.Columns.Contains(fields[0])) return view[visibleIndex][fields[0]];
            return GetRowKey(visibleIndex);
        }

        /// <summary>Keys of a row as the data events give them: each key field's raw value, by name and position.</summary>
        internal OrderedDictionary GetRowKeys(int visibleIndex, string key)
        {
            var keys = new OrderedDictionary();
            List<string> fields = KeyFields;
            string[] parts = (key ?? "").Split(';');
            DataView view = DataRows;
            for (int i = 0; i < fields.Count; i++)
            {
                string f = fields[i];
                if (visibleIndex >= 0 && view.Table.Columns.Contains(f)) keys[f] = view[visibleIndex][f];
                else keys[f] = DataSourceHelper.ConvertValue(i < parts.Length ? parts[i] : null, FieldType(f));
            }
            return keys;
        }

        /// <summary>All fields of a row (raw values).</summary>
        internal OrderedDictionary GetRowFieldValues(int visibleIndex)
        {
            var values = new OrderedDictionary();
            DataView view = DataRows;
            if (visibleIndex < 0 || visibleIndex >= view.Count) return values;
            foreach (DataColumn c in view.Table.Columns) values[c.ColumnName] = view[visibleIndex][c.ColumnName];
            return values;
        }

        /// <summary>The data type of a field (null when the data has no such field).</summary>
        internal Type FieldType(string fieldName)
        {
            DataTable table = DataRows.Table;
            return table.Columns.Contains(fieldName) ? table.Columns[fieldName].DataType : null;
        }

        private bool HasDataSource
        {
            get { return dataSource != null || DataSourceID.Length > 0; }
        }

        /// <summary>The rows in display order (sorted), over all pages.</summary>
        internal DataView DataRows
        {
            get
            {
                if (!dataLoaded || rows == null) LoadData();
                return rows;
            }
        }

        private void InvalidateData()
        {
            dataLoaded = false;
            boundByDataBind = false;
            rows = null;
        }

        private void LoadData()
        {
            DataTable table = null;
            if (HasDataSource)
            {
                dataLoaded = true; // set first: handlers of BeforePerformDataSelect may read the grid
                // Bound from its data source by itself (not by DataBind()): DataBinding is raised, as by the real grid.
                if (!boundByDataBind && DataSourceControl != null) OnDataBinding(EventArgs.Empty);
                table = DataSourceHelper.ToTable(Select(), DataMember);
            }
            if (table == null) table = new DataTable();
            if (Columns.Count == 0 && AutoGenerateColumns)
            {
                foreach (DataColumn dc in table.Columns)
                    Columns.Add(new GridViewDataTextColumn { FieldName = dc.ColumnName });
            }
            string groupField = GroupFieldName;
            if (groupField.Length > 0 && table.Columns.Contains(groupField))
            {
                // grouped: the groups by value, each group's rows in the data's order
                DataTable grouped = table.Clone();
                foreach (DataRow r in table.Rows.Cast<DataRow>().OrderBy(r => r[groupField] as IComparable, Comparer<IComparable>.Default)) grouped.ImportRow(r);
                table = grouped;
            }
            var view = new DataView(table);
            string sortField = SortFieldName;
            if (sortField.Length > 0 && table.Columns.Contains(sortField))
                view.Sort = (groupField.Length > 0 && table.Columns.Contains(groupField) ? "[" + groupField + "] ASC, " : "")
                    + "[" + sortField.Replace("\\", "\\\\").Replace("]", "\\]") + "] " + (SortDescending ? "DESC" : "ASC");
            rows = view;
        }

        /// <summary>The data source control the grid is bound to (DataSourceID, or a DataSource that is one), or null.</summary>
        internal IDataSource DataSourceControl
        {
            get
            {
                if (dataSource != null) return dataSource as IDataSource;
                return DataSourceID.Length > 0 ? DataSourceHelper.FindDataSource(this, DataSourceID, "ASPxGridView") : null;
            }
        }

        private object Select()
        {
            IDataSource ids = DataSourceControl;
            if (ids == null) return dataSource;
            if (BeforePerformDataSelect != null) BeforePerformDataSelect(this, EventArgs.Empty);
            DataSourceView view = ids.GetView(DataMember);
            if (view != subscribedView)
            {
                if (subscribedView != null) subscribedView.DataSourceViewChanged -= OnDataSourceViewChanged;
                subscribedView = view;
                view.DataSourceViewChanged += OnDataSourceViewChanged;
            }
            IEnumerable result = null;
            view.Select(DataSourceSelectArguments.Empty, data => result = data);
            return result;
        }

        private void OnDataSourceViewChanged(object sender, EventArgs e)
        {
            InvalidateData();
        }

        // ----- grouping and summaries -----

        /// <summary>The field the rows are grouped by ("" = none): GroupBy(column); ClearSort() ends it. Groups are always expanded.</summary>
        [Browsable(false)]
        public string GroupFieldName
        {
            get { return (string)ViewState["GroupField"] ?? ""; }
        }

        /// <summary>Groups the rows by the column's field; returns the group index (0).</summary>
        public int GroupBy(GridViewColumn column)
        {
            var dataColumn = column as GridViewDataColumn;
            ViewState["GroupField"] = dataColumn == null ? "" : dataColumn.FieldName;
            InvalidateData();
            return 0;
        }

        /// <summary>Clears the sorting and the grouping.</summary>
        public void ClearSort()
        {
            ViewState["SortField"] = null;
            ViewState["GroupField"] = null;
            InvalidateData();
        }

        public void BeginUpdate() { }
        public void EndUpdate() { }

        /// <summary>Expands all group rows; they always are.</summary>
        public void ExpandAll() { }

        private ASPxSummaryItemCollection totalSummary, groupSummary;

        /// <summary>Summaries over all rows, shown in the footer under their column (ShowInColumn, else FieldName).</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public ASPxSummaryItemCollection TotalSummary { get { return totalSummary ?? (totalSummary = new ASPxSummaryItemCollection()); } }

        /// <summary>Summaries over each group's rows, shown in the group row.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public ASPxSummaryItemCollection GroupSummary { get { return groupSummary ?? (groupSummary = new ASPxSummaryItemCollection()); } }

        /// <summary>Raised for SummaryType="Custom" items: Start, Calculate for each row of the group or grid, Finalize.</summary>
        public event DevExpress.Data.CustomSummaryEventHandler CustomSummaryCalculate;

        /// <summary>Raised for each summary shown: set e.Text to change it.</summary>
        public event ASPxGridViewSummaryDisplayTextEventHandler SummaryDisplayText;

        /// <summary>The value of a summary item over the rows first..last (visible indexes); Custom items ask CustomSummaryCalculate, Sum and Count are counted.</summary>
        internal object CalcSummary(ASPxSummaryItem item, int first, int last, bool group)
        {
            if (item.SummaryType == DevExpress.Data.SummaryItemType.Custom)
            {
                var e = new DevExpress.Data.CustomSummaryEventArgs(this, item, group);
                if (CustomSummaryCalculate == null) return null;
                CustomSummaryCalculate(this, e.Next(DevExpress.Data.CustomSummaryProcess.Start, -1));
                for (int i = first; i <= last; i++) CustomSummaryCalculate(this, e.Next(DevExpress.Data.CustomSummaryProcess.Calculate, i));
                CustomSummaryCalculate(this, e.Next(DevExpress.Data.CustomSummaryProcess.Finalize, -1));
                return e.TotalValue;
            }
            if (item.SummaryType == DevExpress.Data.SummaryItemType.Count) return last - first + 1;
            if (item.SummaryType != DevExpress.Data.SummaryItemType.Sum) return null;
            decimal sum = 0;
            for (int i = first; i <= last; i++) { object v = GetRowValues(i, item.FieldName); if (v != null && !(v is DBNull)) sum += Convert.ToDecimal(v, CultureInfo.InvariantCulture); }
            return sum;
        }

        /// <summary>The shown text of a summary value: DisplayFormat (or the value), then SummaryDisplayText.</summary>
        internal string SummaryText(ASPxSummaryItem item, object value, bool group, int visibleIndex)
        {
            string text = value == null ? "" : item.DisplayFormat.Length > 0 ? string.Format(CultureInfo.InvariantCulture, item.DisplayFormat, value) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (SummaryDisplayText == null) return text;
            var e = new ASPxGridViewSummaryDisplayTextEventArgs(item, value, text, group, visibleIndex);
            SummaryDisplayText(this, e);
            return e.Text ?? "";
        }

        // ----- postback -----

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int focused;
            string posted = postCollection[postDataKey];
            if (posted != null && int.TryParse(posted, NumberStyles.Integer, CultureInfo.InvariantCulture, out focused))
                ViewState["FocusedRowIndex"] = focused;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            PrepareTemplateCell();
            string command = eventArgument ?? "";
            string argument = "";
            int bar = command.IndexOf('|');
            if (bar >= 0)
            {
                argument = command.Substring(bar + 1);
                command = command.Substring(0, bar);
            }
            RaiseCallback(() => RaiseGridCommand(command, argument));
        }

        /// <summary>Carries out one postback command (formats at the top of this file).</summary>
        protected virtual void RaiseGridCommand(string command, string argument)
        {
            int n;
            switch (command)
            {
                case "page":
                    if (int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) GoToPage(n);
                    break;
                case "sort":
                    SortBy(argument);
                    break;
                case "focus":
                    if (int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) FocusRow(n);
                    break;
                case "custom":
                    if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(argument));
                    break;
                case "refresh":
                    InvalidateData();
                    break;
                case "toolbar":
                    ClickToolbarItem(argument);
                    break;
                case "detail":
                    ToggleDetailRow(argument);
                    break;
                default:
                    RaiseEditCommand(command, argument);
                    break;
            }
        }

        private void GoToPage(int page)
        {
            int count = PageCount;
            if (page >= count) page = count - 1;
            if (page < 0) page = 0;
            PageIndex = page;
            int size = EffectivePageSize;
            int focused = FocusedRowIndex;
            if (focused >= 0 && focused / size != page) FocusedRowIndex = Math.Min(page * size, VisibleRowCount - 1);
            if (PageIndexChanged != null) PageIndexChanged(this, EventArgs.Empty);
        }

        private void SortBy(string fieldName)
        {
            if (!SettingsBehavior.AllowSort || string.IsNullOrEmpty(fieldName)) return;
            bool desc = fieldName == SortFieldName && !SortDescending;
            ViewState["SortField"] = fieldName;
            ViewState["SortDesc"] = desc;
            InvalidateData();
        }

        private void FocusRow(int visibleIndex)
        {
            int count = VisibleRowCount;
            if (visibleIndex >= count) visibleIndex = count - 1;
            FocusedRowIndex = visibleIndex;
            if (visibleIndex >= 0) PageIndex = visibleIndex / EffectivePageSize;
            if (FocusedRowChanged != null) FocusedRowChanged(this, EventArgs.Empty);
        }

        private void ClickToolbarItem(string name)
        {
            GridViewToolbarItem item = Toolbars.FindItem(name);
            if (item == null || !item.Visible || !item.Enabled) return;
            if (ToolbarItemClick != null) ToolbarItemClick(this, new DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs(item));
            string focusedKey = GetRowKey(FocusedRowIndex);
            switch (item.Command)
            {
                case GridViewToolbarCommand.New: RaiseEditCommand("addnew", ""); break;
                case GridViewToolbarCommand.Edit: if (focusedKey.Length > 0) RaiseEditCommand("startedit", focusedKey); break;
                case GridViewToolbarCommand.Delete: if (focusedKey.Length > 0) RaiseEditCommand("delete", focusedKey); break;
                case GridViewToolbarCommand.Refresh: InvalidateData(); break;
                case GridViewToolbarCommand.Update: RaiseEditCommand(SaveCommand, EditingKey ?? ""); break;
                case GridViewToolbarCommand.Cancel: CancelEdit(); break;
            }
        }

        /// <summary>The text of a cell: the column's format of the value, then CustomColumnDisplayText.</summary>
        internal string GetCellText(GridViewDataColumn column, int visibleIndex, object value)
        {
            string text = column.FormatValue(value, this);
            if (CustomColumnDisplayText == null) return text;
            var e = new ASPxGridViewColumnDisplayTextEventArgs(column, visibleIndex, value is DBNull ? null : value, text);
            CustomColumnDisplayText(this, e);
            return e.DisplayText ?? "";
        }

        // ----- life cycle and view state -----

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureDetailContainers(false);
            EnsureEditors();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Rows selected from a data source control before the postback's events ran may be stale: select again.
            if (dataLoaded && !boundByDataBind && dataSource == null && DataSourceID.Length > 0) InvalidateData();
            if (!Visible) return;
            DataView unused = DataRows;
            RaiseHtmlRowCreated();
            EnsureDetailContainers(true);
            EnsureEditors();
            EnsureDataItemContainers();
        }

        protected override void TrackViewState()
        {
            base.TrackViewState();
            if (columns != null) ((IStateManager)columns).TrackViewState();
            if (toolbars != null) ((IStateManager)toolbars).TrackViewState();
        }

        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            object columnsState = columns == null ? null : ((IStateManager)columns).SaveViewState();
            object toolbarsState = toolbars == null ? null : ((IStateManager)toolbars).SaveViewState();
            if (baseState == null && columnsState == null && toolbarsState == null) return null;
            return new Triplet(baseState, columnsState, toolbarsState);
        }

        protected override void LoadViewState(object savedState)
        {
            var state = savedState as Triplet;
            if (state == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(state.First);
            if (state.Second != null) ((IStateManager)Columns).LoadViewState(state.Second);
            if (state.Third != null) ((IStateManager)Toolbars).LoadViewState(state.Third);
            // The detail rows come back before their saved state is handed to the children.
            EnsureDetailContainers(false, true);
            RestoreDataItemContainers();
        }

        private int EffectivePageSize
        {
            get
            {
                if (SettingsPager.Mode == GridViewPagerMode.ShowAllRecords) return int.MaxValue;
                return Math.Max(1, SettingsPager.PageSize);
            }
        }

        /// <summary>First and last+1 visible index of the shown page.</summary>
        internal void GetPageRange(out int start, out int end)
        {
            int count = DataRows.Count;
            int size = EffectivePageSize;
            int page = Math.Max(0, Math.Min(PageIndex, PageCount - 1));
            start = (int)Math.Min((long)page * size, count);
            end = (int)Math.Min((long)start + size, count);
        }

        /// <summary>The columns shown, in display order.</summary>
        protected internal List<GridViewColumn> GetVisibleColumns()
        {
            return GetVisibleColumns(Columns);
        }

        /// <summary>The shown columns of a collection in display order; a band with columns gives its own shown columns.</summary>
        internal static List<GridViewColumn> GetVisibleColumns(GridViewColumnCollection columns)
        {
            var list = new List<KeyValuePair<int, GridViewColumn>>();
            int position = 0;
            var positions = new Dictionary<GridViewColumn, int>();
            foreach (GridViewColumn c in columns)
            {
                positions[c] = position++;
                if (c.IsShown && !(c is GridViewBandColumn && c.Columns.Count == 0)) list.Add(new KeyValuePair<int, GridViewColumn>(c.VisibleIndex, c));
            }
            // by VisibleIndex, ties in collection order
            list.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : positions[a.Value].CompareTo(positions[b.Value]));
            var ordered = new List<GridViewColumn>();
            foreach (var kv in list)
            {
                var band = kv.Value as GridViewBandColumn;
                if (band != null) ordered.AddRange(GetVisibleColumns(band.Columns));
                else ordered.Add(kv.Value);
            }
            return ordered;
        }
    }

    /// <summary>A custom button of a command column (declared by the editors; rendered by none).</summary>
    public class GridViewCommandColumnCustomButton
    {
        [DefaultValue("")]
        public string ID { get; set; } = "";

        [DefaultValue("")]
        public string Text { get; set; } = "";
    }

    public class ASPxGridViewCustomButtonEventArgs : EventArgs
    {
        public ASPxGridViewCustomButtonEventArgs(GridViewCommandColumnCustomButton button, int visibleIndex) { Button = button; VisibleIndex = visibleIndex; }
        public GridViewCommandColumnCustomButton Button { get; private set; }
        public int VisibleIndex { get; private set; }
    }
}
