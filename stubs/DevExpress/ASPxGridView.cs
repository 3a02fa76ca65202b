// Stand-in for the DevExpress ASP.NET controls: ASPxGridView (read-only list with paging, sorting, a focused row and CustomCallback).
//
// ---------------------------------------------------------------------------------------------------------------
// Postback formats. Every grid action is an ordinary full postback with
//   __EVENTTARGET   = the grid's UniqueID
//   __EVENTARGUMENT = "command" or "command|argument"  (split at the FIRST '|'; the argument is the rest, as is)
// Row keys below are the row's KeyFieldName value as Convert.ToString(value, InvariantCulture); for a composite
// KeyFieldName "a;b;c" the values are joined with ';' in that order.
//
// Implemented now:
//   page|N            show page N (0-based); raises PageIndexChanged. A focused row not on page N moves to its first row.
//   sort|FieldName    sort by that field's column, ascending; the same field again flips to descending.
//   focus|N           focus visible row N (index over all rows, not the page); shows its page; raises FocusedRowChanged.
//   custom|parameter  raises CustomCallback with e.Parameters = parameter (client: grid.PerformCallback(parameter)).
//   refresh           selects the data again (client: grid.Refresh()).
// Posted field:
//   <grid UniqueID>   the focused row's visible index (hidden input written by the grid, kept by the client script);
//                     read on every postback before the event, so a click on a row needs no postback of its own.
//
// Planned (add them to RaiseGridCommand in the same style):
//   toolbar|ItemName  a toolbar item was clicked; raises ToolbarItemClick with e.Item.Name = ItemName.
//   startedit|key     open the edit form for the row with that key (IsEditing = true).
//   update|key        save the edit form of that row; edited values come as posted fields
//                     named "<grid UniqueID>$<FieldName>" (one per edited column); raises RowUpdating.
//   insert            save the new-row form; values as for update; raises RowInserting.
//   delete|key        delete the row with that key; raises RowDeleting.
//   detail|key        expand (toggle) the detail row of the row with that key.
//   canceledit        close the edit form without saving.
// ---------------------------------------------------------------------------------------------------------------
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Grid bound to DataSource (DataTable, DataView, DataSet, IEnumerable or a data source control) or DataSourceID.
    /// The data is selected when first needed in a request (GetRowValues, VisibleRowCount, rendering) and again at
    /// PreRender when it came from a data source control and DataBind() was not called, so the page shows fresh rows.
    /// Nothing of the data is kept in view state; page index, sort and focused row are.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : ASPxWebControl, IPostBackEventHandler, IPostBackDataHandler, INamingContainer
    {
        private static readonly object EventCustomCallback = new object();
        private static readonly object EventPageIndexChanged = new object();
        private static readonly object EventFocusedRowChanged = new object();

        private GridViewColumnCollection columns;
        private ASPxGridViewPagerSettings settingsPager;
        private ASPxGridViewBehaviorSettings settingsBehavior;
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
            get { return Rows.Count; }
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

        // ----- events -----

        /// <summary>Raised by custom|parameter (client PerformCallback).</summary>
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback
        {
            add { Events.AddHandler(EventCustomCallback, value); }
            remove { Events.RemoveHandler(EventCustomCallback, value); }
        }

        public event EventHandler PageIndexChanged
        {
            add { Events.AddHandler(EventPageIndexChanged, value); }
            remove { Events.RemoveHandler(EventPageIndexChanged, value); }
        }

        public event EventHandler FocusedRowChanged
        {
            add { Events.AddHandler(EventFocusedRowChanged, value); }
            remove { Events.RemoveHandler(EventFocusedRowChanged, value); }
        }

        protected virtual void OnCustomCallback(ASPxGridViewCustomCallbackEventArgs e)
        {
            var h = (ASPxGridViewCustomCallbackEventHandler)Events[EventCustomCallback];
            if (h != null) h(this, e);
        }

        protected virtual void OnPageIndexChanged(EventArgs e)
        {
            var h = (EventHandler)Events[EventPageIndexChanged];
            if (h != null) h(this, e);
        }

        protected virtual void OnFocusedRowChanged(EventArgs e)
        {
            var h = (EventHandler)Events[EventFocusedRowChanged];
            if (h != null) h(this, e);
        }

        // ----- data -----

        /// <summary>Selects the data now (again, if it was selected before in this request).</summary>
        public override void DataBind()
        {
            InvalidateData();
            base.DataBind(); // raises DataBinding
            LoadData();
            boundByDataBind = true;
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
            DataView view = Rows;
            if (visibleIndex < 0 || visibleIndex >= view.Count || names.Count == 0) return null;
            DataRowView row = view[visibleIndex];
            if (names.Count == 1) return GetFieldValue(row, names[0]);
            var values = new object[names.Count];
            for (int i = 0; i < values.Length; i++) values[i] = GetFieldValue(row, names[i]);
            return values;
        }

        private object GetFieldValue(DataRowView row, string fieldName)
        {
            if (!row.DataView.Table.Columns.Contains(fieldName))
                throw new ArgumentException("ASPxGridView '" + ID + "': the data has no field named '" + fieldName + "'.", "fieldNames");
            return row[fieldName];
        }

        /// <summary>The key string of a row (see the formats at the top of this file); "" without KeyFieldName.</summary>
        protected string GetRowKey(int visibleIndex)
        {
            if (KeyFieldName.Length == 0) return "";
            DataView view = Rows;
            if (visibleIndex < 0 || visibleIndex >= view.Count) return "";
            var parts = new List<string>();
            foreach (string f in KeyFieldName.Split(';'))
            {
                if (f.Length == 0) continue;
                object v = view.Table.Columns.Contains(f) ? view[visibleIndex][f] : null;
                parts.Add(v == null || v is DBNull ? "" : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            return string.Join(";", parts.ToArray());
        }

        private bool HasDataSource
        {
            get { return dataSource != null || DataSourceID.Length > 0; }
        }

        /// <summary>The rows in display order (sorted), over all pages.</summary>
        protected DataView Rows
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
                table = ToTable(Select());
                dataLoaded = true; // with no source configured yet, nothing is cached
            }
            if (table == null) table = new DataTable();
            if (Columns.Count == 0 && AutoGenerateColumns)
            {
                foreach (DataColumn dc in table.Columns)
                    Columns.Add(new GridViewDataTextColumn { FieldName = dc.ColumnName });
            }
            var view = new DataView(table);
            string sortField = SortFieldName;
            if (sortField.Length > 0 && table.Columns.Contains(sortField))
                view.Sort = "[" + sortField.Replace("\\", "\\\\").Replace("]", "\\]") + "] " + (SortDescending ? "DESC" : "ASC");
            rows = view;
        }

        private object Select()
        {
            object source = dataSource;
            if (source == null && DataSourceID.Length > 0) source = FindDataSourceControl();
            var ids = source as IDataSource;
            if (ids == null) return source;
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

        private Control FindDataSourceControl()
        {
            string id = DataSourceID;
            Control found = null;
            for (Control container = NamingContainer; found == null && container != null; container = container.NamingContainer)
                found = container.FindControl(id);
            if (found == null && Page != null) found = Page.FindControl(id);
            if (found == null)
                throw new HttpException("ASPxGridView '" + ID + "': no control with ID '" + id + "' for DataSourceID.");
            if (!(found is IDataSource))
                throw new HttpException("ASPxGridView '" + ID + "': DataSourceID '" + id + "' is not a data source control.");
            return found;
        }

        private DataTable ToTable(object data)
        {
            if (data == null) return null;
            var table = data as DataTable;
            if (table != null) return table;
            var view = data as DataView;
            if (view != null) return view.ToTable();
            var set = data as DataSet;
            if (set != null)
            {
                if (DataMember.Length > 0 && set.Tables.Contains(DataMember)) return set.Tables[DataMember];
                return set.Tables.Count > 0 ? set.Tables[0] : null;
            }
            var listSource = data as IListSource;
            if (listSource != null) return ToTable(listSource.GetList());
            var reader = data as IDataReader;
            if (reader != null)
            {
                var t = new DataTable();
                t.Load(reader);
                return t;
            }
            var items = data as IEnumerable;
            if (items == null) throw new InvalidOperationException("ASPxGridView '" + ID + "': unsupported DataSource type " + data.GetType().FullName + ".");

            DataTable result = null;
            PropertyDescriptorCollection props = null;
            foreach (object item in items)
            {
                var drv = item as DataRowView;
                if (drv != null)
                {
                    if (result == null) result = drv.Row.Table.Clone();
                    result.ImportRow(drv.Row);
                    continue;
                }
                if (result == null)
                {
                    result = new DataTable();
                    props = TypeDescriptor.GetProperties(item);
                    foreach (PropertyDescriptor p in props)
                        result.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                }
                DataRow row = result.NewRow();
                foreach (PropertyDescriptor p in props)
                    row[p.Name] = p.GetValue(item) ?? DBNull.Value;
                result.Rows.Add(row);
            }
            return result ?? new DataTable();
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
            string command = eventArgument ?? "";
            string argument = "";
            int bar = command.IndexOf('|');
            if (bar >= 0)
            {
                argument = command.Substring(bar + 1);
                command = command.Substring(0, bar);
            }
            RaiseGridCommand(command, argument);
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
                    OnCustomCallback(new ASPxGridViewCustomCallbackEventArgs(argument));
                    break;
                case "refresh":
                    InvalidateData();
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
            OnPageIndexChanged(EventArgs.Empty);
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
            OnFocusedRowChanged(EventArgs.Empty);
        }

        // ----- view state -----

        protected override void TrackViewState()
        {
            base.TrackViewState();
            if (columns != null) ((IStateManager)columns).TrackViewState();
        }

        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            object columnsState = columns == null ? null : ((IStateManager)columns).SaveViewState();
            return baseState == null && columnsState == null ? null : new Pair(baseState, columnsState);
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = savedState as Pair;
            if (pair == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(pair.First);
            if (pair.Second != null) ((IStateManager)Columns).LoadViewState(pair.Second);
        }

        // ----- rendering -----

        private int EffectivePageSize
        {
            get
            {
                if (SettingsPager.Mode == GridViewPagerMode.ShowAllRecords) return int.MaxValue;
                return Math.Max(1, SettingsPager.PageSize);
            }
        }

        protected override string ClientTypeName { get { return "grid"; } }

        protected override void AddClientOptions(IDictionary<string, object> options)
        {
            options["callbackPrefix"] = "custom|";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Rows selected from a data source control before the postback's events ran may be stale: select again.
            if (dataLoaded && !boundByDataBind && dataSource == null && DataSourceID.Length > 0) InvalidateData();
            if (Visible) { DataView unused = Rows; }
        }

        /// <summary>The columns shown, in display order.</summary>
        protected List<GridViewColumn> GetVisibleColumns()
        {
            var list = new List<KeyValuePair<int, GridViewColumn>>();
            int position = 0;
            var positions = new Dictionary<GridViewColumn, int>();
            foreach (GridViewColumn c in Columns)
            {
                positions[c] = position++;
                if (c.IsShown) list.Add(new KeyValuePair<int, GridViewColumn>(c.VisibleIndex, c));
            }
            // by VisibleIndex, ties in collection order
            list.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : positions[a.Value].CompareTo(positions[b.Value]));
            var ordered = new List<GridViewColumn>();
            foreach (var kv in list) ordered.Add(kv.Value);
            return ordered;
        }

        /// <summary>The text of one cell (hook for display-text events later).</summary>
        protected virtual string GetCellText(GridViewDataColumn column, int visibleIndex, object value)
        {
            if (value == null || value is DBNull) return "";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (CssClass.Length == 0) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgv");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            DataView view = Rows;
            List<GridViewColumn> visibleColumns = GetVisibleColumns();
            int count = view.Count;
            int size = EffectivePageSize;
            int pageCount = PageCount;
            int page = Math.Max(0, Math.Min(PageIndex, pageCount - 1));
            int start = (int)Math.Min((long)page * size, count);
            int end = (int)Math.Min((long)start + size, count);
            int focused = FocusedRowIndex;
            string uid = Json.QuoteForAttribute(UniqueID);
            string cid = Json.QuoteForAttribute(ClientID);

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_FR");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, focused.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvTable");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_DXMainTable");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvHeader");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn column in visibleColumns)
            {
                var dataColumn = column as GridViewDataColumn;
                if (!column.Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, column.Width.ToString(CultureInfo.InvariantCulture));
                bool sortable = SettingsBehavior.AllowSort && dataColumn != null && dataColumn.FieldName.Length > 0;
                if (sortable)
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.post(" + uid + "," + Json.QuoteForAttribute("sort|" + dataColumn.FieldName) + ");return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(column.GetDisplayCaption());
                if (sortable && dataColumn.FieldName == SortFieldName)
                    writer.Write(SortDescending ? " &#9660;" : " &#9650;");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            for (int i = start; i < end; i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, i == focused ? "dxgvDataRow dxgvFocusedRow" : "dxgvDataRow");
                writer.AddAttribute("data-vi", i.ToString(CultureInfo.InvariantCulture));
                if (KeyFieldName.Length > 0) writer.AddAttribute("data-key", GetRowKey(i));
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.rowClick(" + cid + "," + i.ToString(CultureInfo.InvariantCulture) + ")");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                DataRowView row = view[i];
                foreach (GridViewColumn column in visibleColumns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    var dataColumn = column as GridViewDataColumn;
                    if (dataColumn != null && dataColumn.FieldName.Length > 0 && view.Table.Columns.Contains(dataColumn.FieldName))
                        writer.WriteEncodedText(GetCellText(dataColumn, i, row[dataColumn.FieldName]));
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }

            if (count == 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEmptyDataRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, Math.Max(1, visibleColumns.Count).ToString(CultureInfo.InvariantCulture));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.WriteEncodedText("No data to display");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag(); // table

            if (pageCount > 1) RenderPager(writer, uid, page, pageCount);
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
