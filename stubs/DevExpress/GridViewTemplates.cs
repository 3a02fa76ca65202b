// Stand-in for the DevExpress ASP.NET controls: the grid's templates, detail rows and row events (Templates.DetailRow,
// DetailRows, the template containers, HtmlRowCreated, FindDetailRowTemplateControl, ...).
//
// Markup:
//   <dx:ASPxGridView ID="ASPxGridView1" runat="server" KeyFieldName="id" ...>
//     <SettingsDetail ShowDetailRow="True" AllowOnlyOneMasterRowExpanded="False" />
//     <Templates>
//       <DetailRow>
//         <dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource2" KeyFieldName="id"
//             OnBeforePerformDataSelect="detailGrid_DataSelect"> ... </dx:ASPxGridView>
//       </DetailRow>
//     </Templates>
//   </dx:ASPxGridView>
// A detail row is shown under each expanded row ("detail|key" toggles it): the template is instantiated in a
// GridViewDetailRowTemplateContainer (a naming container whose DataItem is the master row, so <%# Eval("x") %> works),
// data-bound once when the row is expanded, and rebuilt from view state on later postbacks before the page loads, so
// the nested controls keep their state and raise their own events. In the template, ASPxGridView.GetDetailRowKeyValue(c)
// and the nested grid's GetMasterRowKeyValue() give the master row's key value.
// A column's DataItemTemplate is instantiated (for the rows of the shown page, at PreRender) in a
// GridViewDataItemTemplateContainer (ID "DXCT<visible index>_<column index>"). The shown rows' keys are kept in view
// state, and on the next postback the containers are made again from them before the post data is loaded, so the
// nested controls load it and raise their own events. Just before a grid inside such a container carries out its own
// postback command, the outer grid raises HtmlDataCellPrepared for that cell again (as the real grid prepares the cells
// it remakes for a callback), so a page that binds the nested grid there binds it for the event too.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web.UI;

namespace DevExpress.Web
{
    [ParseChildren(true)]
    public class GridViewTemplates
    {
        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer))]
        public ITemplate DetailRow { get; set; }

        public override string ToString() { return string.Empty; }
    }

    /// <summary>Base of the template containers: the grid, the row (visible index, key value) and the row as DataItem.</summary>
    public abstract class GridViewBaseRowTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal GridViewBaseRowTemplateContainer(ASPxGridView grid, string key)
        {
            Grid = grid;
            Key = key;
            // ClientIDs follow the UniqueID (no row-index suffix), so they stay the same while the row moves.
            ClientIDMode = ClientIDMode.AutoID;
        }

        public ASPxGridView Grid { get; private set; }

        /// <summary>The row's key string.</summary>
        internal string Key { get; private set; }

        /// <summary>The row's visible index now (-1 once the row is gone).</summary>
        public int VisibleIndex { get { return Grid.FindVisibleIndexByKeyValue(Key); } }

        public object KeyValue
        {
            get
            {
                int i = VisibleIndex;
                return i < 0 ? Key : Grid.GetRowKeyValue(i);
            }
        }

        /// <summary>The row (DataRowView), for Eval.</summary>
        public object DataItem
        {
            get
            {
                int i = VisibleIndex;
                return i < 0 ? null : Grid.DataRows[i];
            }
        }

        int IDataItemContainer.DataItemIndex { get { return VisibleIndex; } }
        int IDataItemContainer.DisplayIndex { get { return VisibleIndex; } }
    }

    public class GridViewDetailRowTemplateContainer : GridViewBaseRowTemplateContainer
    {
        internal GridViewDetailRowTemplateContainer(ASPxGridView grid, string key) : base(grid, key) { }
    }

    public class GridViewDataItemTemplateContainer : GridViewBaseRowTemplateContainer
    {
        internal GridViewDataItemTemplateContainer(ASPxGridView grid, string key, GridViewDataColumn column) : base(grid, key) { Column = column; }

        public GridViewDataColumn Column { get; private set; }
    }

    /// <summary>The container of a column's FooterTemplate (ID "DXFT&lt;column index&gt;").</summary>
    public class GridViewFooterCellTemplateContainer : Control, INamingContainer
    {
        internal GridViewFooterCellTemplateContainer(GridViewColumn column) { Column = column; }

        public GridViewColumn Column { get; private set; }
    }

    /// <summary>The grid's DetailRows: which rows show their detail row.</summary>
    public class GridViewDetailRows
    {
        private readonly ASPxGridView grid;

        internal GridViewDetailRows(ASPxGridView grid) { this.grid = grid; }

        public void ExpandRowByKey(object keyValue)
        {
            int i = grid.FindVisibleIndexByKeyValue(keyValue);
            if (i >= 0) grid.SetExpanded(grid.GetRowKey(i), true);
        }

        public void CollapseAllRows() { grid.ExpandedKeys = new List<string>(); }
    }

    public partial class ASPxGridView
    {
        private GridViewTemplates templates;
        private GridViewDetailRows detailRows;
        private readonly List<GridViewDetailRowTemplateContainer> detailContainers = new List<GridViewDetailRowTemplateContainer>();
        private readonly Dictionary<string, GridViewDataItemTemplateContainer> dataItemContainers = new Dictionary<string, GridViewDataItemTemplateContainer>();
        private bool rebindDetailRows;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public GridViewTemplates Templates
        {
            get { return templates ?? (templates = new GridViewTemplates()); }
        }

        [Browsable(false)]
        public GridViewDetailRows DetailRows
        {
            get { return detailRows ?? (detailRows = new GridViewDetailRows(this)); }
        }

        /// <summary>Raised for each shown row with a detail button: ButtonState = Hidden hides it.</summary>
        public event ASPxGridViewDetailRowButtonEventHandler DetailRowGetButtonVisibility;

        /// <summary>Raised by "detail|key".</summary>
        public event ASPxGridViewDetailRowEventHandler DetailRowExpandedChanged;

        /// <summary>Raised at PreRender for each row of the shown page (e.g. to expand its detail row).</summary>
        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;

        /// <summary>Raised as each data row is written.</summary>
        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;

        /// <summary>Raised as each data cell is written.</summary>
        public event ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared;

        /// <summary>The key strings of the expanded rows, in the order they were expanded.</summary>
        internal List<string> ExpandedKeys
        {
            get { return new List<string>((ViewState["Expanded"] as string[]) ?? new string[0]); }
            set { ViewState["Expanded"] = value.ToArray(); }
        }

        internal bool IsExpanded(string key) { return Array.IndexOf((ViewState["Expanded"] as string[]) ?? new string[0], key) >= 0; }

        internal void SetExpanded(string key, bool expanded)
        {
            List<string> keys = ExpandedKeys;
            if (expanded)
            {
                if (SettingsDetail.AllowOnlyOneMasterRowExpanded) keys.Clear();
                if (!keys.Contains(key)) keys.Add(key);
            }
            else keys.Remove(key);
            ExpandedKeys = keys;
        }

        private void ToggleDetailRow(string key)
        {
            int visibleIndex = FindVisibleIndexByKeyValue(key);
            if (visibleIndex < 0 || !SettingsDetail.ShowDetailRow) return;
            bool expand = !IsExpanded(key);
            SetExpanded(key, expand);
            if (DetailRowExpandedChanged != null) DetailRowExpandedChanged(this, new ASPxGridViewDetailRowEventArgs(visibleIndex, expand));
        }

        /// <summary>A control ID made from a key (letters and digits kept, anything else as _hex).</summary>
        private static string KeyId(string prefix, string key)
        {
            var sb = new StringBuilder(prefix);
            foreach (char c in key)
            {
                if (c < 128 && char.IsLetterOrDigit(c)) sb.Append(c);
                else sb.Append('_').Append(((int)c).ToString("x", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes the detail containers match the expanded rows. From LoadViewState (restore) they are only rebuilt, their
        /// state follows; otherwise new ones are data-bound. At PreRender (prune) keys of rows that are gone are dropped,
        /// and after the grid's DataBind() every container is bound again.
        /// </summary>
        private void EnsureDetailContainers(bool prune, bool restore = false)
        {
            bool enabled = SettingsDetail.ShowDetailRow && Templates.DetailRow != null;
            List<string> keys = enabled ? ExpandedKeys : new List<string>();
            if (prune && keys.RemoveAll(k => FindVisibleIndexByKeyValue(k) < 0) > 0) ExpandedKeys = keys;
            foreach (GridViewDetailRowTemplateContainer c in detailContainers.ToArray())
            {
                if (keys.Contains(c.Key)) continue;
                Controls.Remove(c);
                detailContainers.Remove(c);
            }
            var created = new List<GridViewDetailRowTemplateContainer>();
            foreach (string key in keys)
            {
                if (detailContainers.Exists(c => c.Key == key)) continue;
                var container = new GridViewDetailRowTemplateContainer(this, key) { ID = KeyId("DXDR_", key) };
                Templates.DetailRow.InstantiateIn(container);
                Controls.AddAt(detailContainers.Count, container);
                detailContainers.Add(container);
                if (!restore) { container.DataBind(); created.Add(container); }
            }
            if (prune && rebindDetailRows)
            {
                rebindDetailRows = false;
                foreach (GridViewDetailRowTemplateContainer c in detailContainers) if (!created.Contains(c)) c.DataBind();
            }
        }

        internal GridViewDetailRowTemplateContainer GetDetailContainer(string key)
        {
            return detailContainers.Find(c => c.Key == key);
        }

        /// <summary>The control with that ID in the detail row of the row (null when the row is not expanded).</summary>
        public Control FindDetailRowTemplateControl(int visibleIndex, string id)
        {
            string key = GetRowKey(visibleIndex);
            if (key.Length == 0 || !IsExpanded(key)) return null;
            GridViewDetailRowTemplateContainer container = GetDetailContainer(key);
            if (container == null) { EnsureDetailContainers(false); container = GetDetailContainer(key); }
            return container == null ? null : container.FindControl(id);
        }

        /// <summary>The key value of the master row whose detail row holds the control, or null.</summary>
        public static object GetDetailRowKeyValue(Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                var container = c as GridViewDetailRowTemplateContainer;
                if (container != null) return container.KeyValue;
            }
            return null;
        }

        /// <summary>For a grid inside a detail row: the master row's key value; else null.</summary>
        public object GetMasterRowKeyValue() { return GetDetailRowKeyValue(Parent); }

        /// <summary>Collapses the group rows; this grid does not group, so there are none.</summary>
        public void CollapseAll() { }

        private void RaiseHtmlRowCreated()
        {
            if (HtmlRowCreated == null) return;
            int start, end;
            GetPageRange(out start, out end);
            for (int i = start; i < end; i++) HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs(this, i, GetRowKeyValue(i)));
        }

        /// <summary>Instantiates the DataItemTemplates of the shown page's rows (again, for the current data) and keeps their keys.</summary>
        private void EnsureDataItemContainers()
        {
            // a cell's container that still shows the same row stays (with what code set in its controls), bound again
            var kept = new Dictionary<string, GridViewDataItemTemplateContainer>(dataItemContainers);
            dataItemContainers.Clear();
            int start, end;
            GetPageRange(out start, out end);
            var rows = new List<string>();
            for (int i = start; i < end; i++) { rows.Add(i.ToString(CultureInfo.InvariantCulture)); rows.Add(GetRowKey(i)); }
            for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
            {
                var column = Columns[columnIndex] as GridViewDataColumn;
                if (column == null || column.DataItemTemplate == null) continue;
                for (int i = start; i < end; i++)
                {
                    GridViewDataItemTemplateContainer c;
                    string id = i.ToString(CultureInfo.InvariantCulture) + "|" + columnIndex.ToString(CultureInfo.InvariantCulture);
                    if (kept.TryGetValue(id, out c) && c.Key == GetRowKey(i)) { kept.Remove(id); dataItemContainers[id] = c; }
                    else
                    {
                        if (c != null) { Controls.Remove(c); kept.Remove(id); }
                        c = AddDataItemContainer(i, GetRowKey(i), column, columnIndex);
                    }
                    c.DataBind();
                }
                ViewState["DataItemRows"] = rows.ToArray();
            }
            foreach (GridViewDataItemTemplateContainer c in kept.Values) Controls.Remove(c);
        }

        private GridViewDataItemTemplateContainer AddDataItemContainer(int visibleIndex, string key, GridViewDataColumn column, int columnIndex)
        {
            string vi = visibleIndex.ToString(CultureInfo.InvariantCulture), ci = columnIndex.ToString(CultureInfo.InvariantCulture);
            var container = new GridViewDataItemTemplateContainer(this, key, column) { ID = "DXCT" + vi + "_" + ci, EnableViewState = false };
            column.DataItemTemplate.InstantiateIn(container);
            Controls.Add(container);
            dataItemContainers[vi + "|" + ci] = container;
            return container;
        }

        /// <summary>From LoadViewState: the DataItemTemplates of the rows last shown (visible index and key, as kept), not data-bound.</summary>
        private void RestoreDataItemContainers()
        {
            var rows = ViewState["DataItemRows"] as string[];
            if (rows == null || dataItemContainers.Count > 0) return;
            for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
            {
                var column = Columns[columnIndex] as GridViewDataColumn;
                if (column == null || column.DataItemTemplate == null) continue;
                for (int j = 0; j + 1 < rows.Length; j += 2)
                    AddDataItemContainer(int.Parse(rows[j], CultureInfo.InvariantCulture), rows[j + 1], column, columnIndex);
            }
        }

        /// <summary>For a grid inside a DataItemTemplate, before its own postback command: the outer grid's HtmlDataCellPrepared for that cell.</summary>
        private void PrepareTemplateCell()
        {
            GridViewDataItemTemplateContainer container = null;
            for (Control c = Parent; c != null && container == null; c = c.Parent) container = c as GridViewDataItemTemplateContainer;
            if (container == null || container.Grid.HtmlDataCellPrepared == null) return;
            ASPxGridView grid = container.Grid;
            int i = container.VisibleIndex;
            if (i < 0) return;
            string field = container.Column.FieldName;
            object value = field.Length > 0 && grid.DataRows.Table.Columns.Contains(field) ? grid.DataRows[i][field] : null;
            grid.HtmlDataCellPrepared(grid, new ASPxGridViewTableDataCellEventArgs(grid, i, grid.GetRowKeyValue(i), container.Column, value));
        }

        internal GridViewDataItemTemplateContainer GetDataItemContainer(int visibleIndex, GridViewDataColumn column)
        {
            GridViewDataItemTemplateContainer container;
            string id = visibleIndex.ToString(CultureInfo.InvariantCulture) + "|" + Columns.IndexOf(column).ToString(CultureInfo.InvariantCulture);
            return dataItemContainers.TryGetValue(id, out container) ? container : null;
        }

        /// <summary>The control with that ID in a cell's DataItemTemplate (rows of the shown page), or null.</summary>
        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            if (column == null || column.DataItemTemplate == null) return null;
            if (dataItemContainers.Count == 0) EnsureDataItemContainers();
            GridViewDataItemTemplateContainer container = GetDataItemContainer(visibleIndex, column);
            return container == null ? null : container.FindControl(id);
        }

        private readonly Dictionary<GridViewColumn, GridViewFooterCellTemplateContainer> footerContainers = new Dictionary<GridViewColumn, GridViewFooterCellTemplateContainer>();

        /// <summary>The footer cell container of a column with a FooterTemplate (made when first asked for), or null.</summary>
        internal GridViewFooterCellTemplateContainer GetFooterContainer(GridViewColumn column)
        {
            if (column == null || column.FooterTemplate == null) return null;
            GridViewFooterCellTemplateContainer container;
            if (footerContainers.TryGetValue(column, out container)) return container;
            container = new GridViewFooterCellTemplateContainer(column) { ID = "DXFT" + Columns.IndexOf(column).ToString(CultureInfo.InvariantCulture) };
            column.FooterTemplate.InstantiateIn(container);
            Controls.Add(container);
            footerContainers[column] = container;
            return container;
        }

        /// <summary>The control with that ID in the column's FooterTemplate, or null.</summary>
        public Control FindFooterCellTemplateControl(GridViewColumn column, string id)
        {
            GridViewFooterCellTemplateContainer container = GetFooterContainer(column);
            return container == null ? null : container.FindControl(id);
        }

        public Control FindRowCellTemplateControlByKey(object keyValue, GridViewDataColumn column, string id)
        {
            return FindRowCellTemplateControl(FindVisibleIndexByKeyValue(keyValue), column, id);
        }
    }
}
