// Stand-in for the DevExpress ASP.NET controls: grid columns (data, text, spin, date, check, combo box and command columns,
// their Properties objects) and their collection.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// A grid column. Its properties live in a StateBag: set in markup they are rebuilt each request; changed by code
    /// after Init they are kept in the grid's view state (so are columns added or removed by code).
    /// </summary>
    public abstract class GridViewColumn : IStateManager
    {
        private readonly StateBag viewState = new StateBag();
        private bool tracking;

        protected StateBag ViewState { get { return viewState; } }

        internal GridViewColumnCollection Collection { get; set; }

        /// <summary>The grid that holds this column, if any.</summary>
        [Browsable(false)]
        public ASPxGridView Grid { get { return Collection == null ? null : Collection.Grid; } }

        [DefaultValue(""), Localizable(true)]
        public string Caption
        {
            get { return (string)ViewState["Caption"] ?? ""; }
            set { ViewState["Caption"] = value; }
        }

        [DefaultValue("")]
        public string Name
        {
            get { return (string)ViewState["Name"] ?? ""; }
            set { ViewState["Name"] = value; }
        }

        /// <summary>False hides the column. Setting it true also undoes a VisibleIndex of -1.</summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get { object o = ViewState["Visible"]; return o == null || (bool)o; }
            set
            {
                ViewState["Visible"] = value;
                object vi = ViewState["VisibleIndex"];
                if (value && vi != null && (int)vi < 0)
                    ViewState["VisibleIndex"] = Collection == null ? 0 : Math.Max(0, Collection.IndexOf(this));
            }
        }

        /// <summary>
        /// Display order among the shown columns. Not set: the column keeps its place in the collection (the getter
        /// then returns that place, or -1 when hidden). Set to -1: the column is hidden.
        /// </summary>
        public int VisibleIndex
        {
            get
            {
                object o = ViewState["VisibleIndex"];
                if (o != null) return (int)o;
                if (!Visible) return -1;
                return Collection == null ? -1 : Collection.IndexOf(this);
            }
            set { ViewState["VisibleIndex"] = value; }
        }

        /// <summary>Whether the grid shows the column: Visible, and VisibleIndex not set to a negative number.</summary>
        internal bool IsShown
        {
            get { object o = ViewState["VisibleIndex"]; return Visible && (o == null || (int)o >= 0); }
        }

        public Unit Width
        {
            get { object o = ViewState["Width"]; return o == null ? Unit.Empty : (Unit)o; }
            set { ViewState["Width"] = value; }
        }

        /// <summary>Content of the column's footer cell (see ASPxGridView.FindFooterCellTemplateControl).</summary>
        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewFooterCellTemplateContainer))]
        public ITemplate FooterTemplate { get; set; }

        /// <summary>The header text: Caption, else the field name, else Name.</summary>
        internal virtual string GetDisplayCaption()
        {
            return Caption.Length > 0 ? Caption : Name;
        }

        private GridViewColumnCollection columns;

        /// <summary>The columns under this one (a GridViewBandColumn shows them in its place).</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public GridViewColumnCollection Columns
        {
            get { return columns ?? (columns = new GridViewColumnCollection(null) { Band = this }); }
        }

        internal void SetDirty() { viewState.SetDirty(true); }

        bool IStateManager.IsTrackingViewState { get { return tracking; } }

        void IStateManager.LoadViewState(object state)
        {
            if (state != null) ((IStateManager)viewState).LoadViewState(state);
        }

        object IStateManager.SaveViewState()
        {
            return ((IStateManager)viewState).SaveViewState();
        }

        void IStateManager.TrackViewState()
        {
            tracking = true;
            ((IStateManager)viewState).TrackViewState();
        }

        public override string ToString() { return GetDisplayCaption(); }
    }

    /// <summary>
    /// A column bound to a data field. It shows the field's display text (DisplayFormatString of its Properties, then
    /// the grid's CustomColumnDisplayText) and, while a row is edited, an editor whose posted field is named
    /// "&lt;grid UniqueID&gt;$&lt;FieldName&gt;". Markup: &lt;dx:GridViewDataTextColumn FieldName="name" Caption="الاسم" ReadOnly="False"
    /// EditFormSettings-Visible="True" /&gt;.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        private GridColumnEditFormSettings editFormSettings;

        [DefaultValue("")]
        public string FieldName
        {
            get { return (string)ViewState["FieldName"] ?? ""; }
            set { ViewState["FieldName"] = value; }
        }

        /// <summary>True: never edited (no editor, not in NewValues).</summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { object o = ViewState["ReadOnly"]; return o != null && (bool)o; }
            set { ViewState["ReadOnly"] = value; }
        }

        /// <summary>EditFormSettings-Visible="True" edits a hidden column; "False" leaves a shown column out of the edit form.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public GridColumnEditFormSettings EditFormSettings
        {
            get { return editFormSettings ?? (editFormSettings = new GridColumnEditFormSettings()); }
        }

        /// <summary>Cell content template (container: GridViewDataItemTemplateContainer); instantiated for the rows of the shown page.</summary>
        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }

        internal override string GetDisplayCaption()
        {
            if (Caption.Length > 0) return Caption;
            return FieldName.Length > 0 ? FieldName : Name;
        }

        /// <summary>Whether a row's editor is made for this column.</summary>
        internal bool IsEditable
        {
            get
            {
                if (ReadOnly || FieldName.Length == 0) return false;
                DevExpress.Utils.DefaultBoolean v = EditFormSettings.Visible;
                if (v == DevExpress.Utils.DefaultBoolean.False) return false;
                return v == DevExpress.Utils.DefaultBoolean.True || IsShown;
            }
        }

        /// <summary>The display format of the column's Properties ("N2", "{0:N2}", "yyyy-MM-dd"), or "".</summary>
        internal virtual string DisplayFormat { get { return ""; } }

        /// <summary>The text a cell shows for a value (before CustomColumnDisplayText).</summary>
        internal virtual string FormatValue(object value, Control context)
        {
            if (value == null || value is DBNull) return "";
            return EditPropertiesBase.Format(value, DisplayFormat);
        }

        /// <summary>A new editor for this column (its ID is set by the grid).</summary>
        internal virtual ASPxEditBase CreateEditor() { return new ASPxTextBox(); }
    }

    /// <summary>EditFormSettings of a data column.</summary>
    public class GridColumnEditFormSettings
    {
        [DefaultValue(DevExpress.Utils.DefaultBoolean.Default), NotifyParentProperty(true)]
        public DevExpress.Utils.DefaultBoolean Visible { get; set; } = DevExpress.Utils.DefaultBoolean.Default;

        public override string ToString() { return string.Empty; }
    }

    /// <summary>Base of a column's Properties (PropertiesTextEdit, PropertiesSpinEdit, ...).</summary>
    public class EditPropertiesBase
    {
        /// <summary>"N2" / "#,##0.00" (a format for the value) or "{0:N2}" (a composite format).</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string DisplayFormatString { get; set; } = "";

        internal static string Format(object value, string format)
        {
            if (value == null || value is DBNull) return "";
            if (!string.IsNullOrEmpty(format))
            {
                if (format.IndexOf('{') >= 0) return string.Format(CultureInfo.CurrentCulture, format, value);
                var f = value as IFormattable;
                if (f != null) return f.ToString(format, CultureInfo.CurrentCulture);
            }
            if (value is DateTime)
            {
                var d = (DateTime)value;
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public override string ToString() { return string.Empty; }
    }

    public class TextBoxProperties : EditPropertiesBase { }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        private TextBoxProperties properties;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public TextBoxProperties PropertiesTextEdit { get { return properties ?? (properties = new TextBoxProperties()); } }

        internal override string DisplayFormat { get { return PropertiesTextEdit.DisplayFormatString; } }
    }

    public class SpinEditProperties : EditPropertiesBase
    {
        [DefaultValue(SpinEditNumberType.Float), NotifyParentProperty(true)]
        public SpinEditNumberType NumberType { get; set; }
    }

    /// <summary>A numeric column; its editor is an ASPxSpinEdit.</summary>
    public class GridViewDataSpinEditColumn : GridViewDataColumn
    {
        private SpinEditProperties properties;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public SpinEditProperties PropertiesSpinEdit { get { return properties ?? (properties = new SpinEditProperties()); } }

        internal override string DisplayFormat { get { return PropertiesSpinEdit.DisplayFormatString; } }

        internal override ASPxEditBase CreateEditor() { return new ASPxSpinEdit { NumberType = PropertiesSpinEdit.NumberType }; }
    }

    public class DateEditProperties : EditPropertiesBase { }

    /// <summary>A date column; its editor is an ASPxDateEdit (yyyy-MM-dd). Shown as yyyy-MM-dd unless DisplayFormatString says otherwise.</summary>
    public class GridViewDataDateColumn : GridViewDataColumn
    {
        private DateEditProperties properties;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public DateEditProperties PropertiesDateEdit { get { return properties ?? (properties = new DateEditProperties()); } }

        internal override string DisplayFormat { get { return PropertiesDateEdit.DisplayFormatString; } }

        internal override ASPxEditBase CreateEditor() { return new ASPxDateEdit(); }
    }

    /// <summary>
    /// PropertiesCheckEdit: ValueChecked / ValueUnchecked (with ValueType) say which field values mean checked; without
    /// them true, 1 and "1" are checked, and an edited value takes the field's type (1/0 for a number, true/false for bool).
    /// </summary>
    public class CheckBoxProperties : EditPropertiesBase
    {
        [DefaultValue(null), NotifyParentProperty(true)]
        public object ValueChecked { get; set; }

        [DefaultValue(null), NotifyParentProperty(true)]
        public object ValueUnchecked { get; set; }

        [DefaultValue(null), NotifyParentProperty(true), TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; }

        /// <summary>The text of a checked / unchecked cell (as exported too).</summary>
        [DefaultValue("\u2713"), NotifyParentProperty(true)]
        public string DisplayTextChecked { get; set; } = "\u2713";

        [DefaultValue(""), NotifyParentProperty(true)]
        public string DisplayTextUnchecked { get; set; } = "";

        internal bool IsChecked(object value)
        {
            if (value == null || value is DBNull) return false;
            if (ValueChecked != null) return ListEditItem.SameValue(value, ValueChecked);
            if (value is bool) return (bool)value;
            string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The value for a checked/unchecked editor, typed like the field (fieldType) unless ValueType/ValueChecked say.</summary>
        internal object ToValue(bool isChecked, Type fieldType)
        {
            object v = isChecked ? ValueChecked : ValueUnchecked;
            Type t = ValueType ?? fieldType;
            if (v == null) v = isChecked ? 1 : 0;
            if (t == null || t == typeof(object)) return v;
            if (t == typeof(bool)) return isChecked;
            return ListEditItem.ConvertValue(v, t);
        }
    }

    /// <summary>A yes/no column: a check box in cells and in the editor.</summary>
    public class GridViewDataCheckColumn : GridViewDataColumn
    {
        private CheckBoxProperties properties;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public CheckBoxProperties PropertiesCheckEdit { get { return properties ?? (properties = new CheckBoxProperties()); } }

        internal override string FormatValue(object value, Control context)
        {
            return PropertiesCheckEdit.IsChecked(value) ? PropertiesCheckEdit.DisplayTextChecked : PropertiesCheckEdit.DisplayTextUnchecked;
        }

        internal override ASPxEditBase CreateEditor() { return new ASPxCheckBox(); }
    }

    /// <summary>
    /// PropertiesComboBox: the list of a combo box column, from Items or from a data source (DataSourceID, or DataSource
    /// set by code) with TextField / ValueField. ValueType converts the values (e.g. ValueType="System.Int32").
    /// </summary>
    public class ComboBoxProperties : EditPropertiesBase
    {
        private ListEditItemCollection items;
        private ListEditItemCollection boundItems;

        [DefaultValue(""), NotifyParentProperty(true)]
        public string DataSourceID { get; set; } = "";

        [Browsable(false)]
        public object DataSource { get; set; }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string TextField { get; set; } = "";

        [DefaultValue(""), NotifyParentProperty(true)]
        public string ValueField { get; set; } = "";

        [DefaultValue(null), NotifyParentProperty(true), TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; }

        /// <summary>Accepted for markup; the stand-in's combo box is a plain select list.</summary>
        [DefaultValue(IncrementalFilteringMode.None), NotifyParentProperty(true)]
        public IncrementalFilteringMode IncrementalFilteringMode { get; set; }

        /// <summary>DropDown: a batch cell takes typed text too (see ASPxGridView.BatchText).</summary>
        [DefaultValue(DropDownStyle.DropDownList), NotifyParentProperty(true)]
        public DropDownStyle DropDownStyle { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ListEditItemCollection Items { get { return items ?? (items = new ListEditItemCollection()); } }

        /// <summary>Copies the list settings into a combo box editor.</summary>
        internal void ApplyTo(ASPxComboBox combo)
        {
            combo.TextField = TextField;
            combo.ValueField = ValueField;
            combo.ValueType = ValueType;
            foreach (ListEditItem item in Items) combo.Items.Add(new ListEditItem(item.Text, item.Value));
            if (DataSource != null) combo.DataSource = DataSource;
            else if (DataSourceID.Length > 0) combo.DataSourceID = DataSourceID;
        }

        /// <summary>The items to look texts up in (bound once per request; context resolves DataSourceID).</summary>
        internal ListEditItemCollection GetItems(Control context)
        {
            if (DataSource == null && DataSourceID.Length == 0) return Items;
            if (boundItems == null)
            {
                boundItems = new ListEditItemCollection();
                foreach (ListEditItem item in Items) boundItems.Add(item);
                object data = DataSource ?? DataSourceHelper.Select(DataSourceHelper.FindDataSource(context, DataSourceID, "ComboBox column"), "");
                ListEditItemCollection.Bind(boundItems, data, TextField, ValueField, ValueType);
            }
            return boundItems;
        }
    }

    public enum DropDownStyle { DropDownList, DropDown }

    /// <summary>A column whose value is chosen from a list; cells show the item text for the value.</summary>
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        private ComboBoxProperties properties;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ComboBoxProperties PropertiesComboBox { get { return properties ?? (properties = new ComboBoxProperties()); } }

        internal override string FormatValue(object value, Control context)
        {
            if (value == null || value is DBNull) return "";
            ListEditItem item = PropertiesComboBox.GetItems(context).FindByValue(value);
            return item != null ? item.Text : base.FormatValue(value, context);
        }

        internal override ASPxEditBase CreateEditor()
        {
            var combo = new ASPxComboBox();
            PropertiesComboBox.ApplyTo(combo);
            return combo;
        }
    }

    /// <summary>
    /// The command column: links New / Edit / Delete in each row (New also in the header with ShowNewButtonInHeader),
    /// posting "addnew", "startedit|key", "delete|key"; the edited row shows Update / Cancel. SettingsDataSecurity
    /// and CommandButtonInitialize may hide them. Markup: &lt;dx:GridViewCommandColumn ShowEditButton="True" ShowDeleteButton="True" /&gt;.
    /// </summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        [DefaultValue(false)]
        public bool ShowNewButton
        {
            get { object o = ViewState["ShowNew"]; return o != null && (bool)o; }
            set { ViewState["ShowNew"] = value; }
        }

        [DefaultValue(false)]
        public bool ShowNewButtonInHeader
        {
            get { object o = ViewState["ShowNewInHeader"]; return o != null && (bool)o; }
            set { ViewState["ShowNewInHeader"] = value; }
        }

        [DefaultValue(false)]
        public bool ShowEditButton
        {
            get { object o = ViewState["ShowEdit"]; return o != null && (bool)o; }
            set { ViewState["ShowEdit"] = value; }
        }

        [DefaultValue(false)]
        public bool ShowDeleteButton
        {
            get { object o = ViewState["ShowDelete"]; return o != null && (bool)o; }
            set { ViewState["ShowDelete"] = value; }
        }
    }

    /// <summary>
    /// A band over the grid's columns: its Caption is a title row above the column headers. Markup:
    /// &lt;dx:GridViewBandColumn Name="title" Caption="..." /&gt; beside the data columns, or with its own &lt;Columns&gt;
    /// (made by markup or by code on each request, not kept in view state), which the grid shows in its place.
    /// </summary>
    [ParseChildren(true)]
    public class GridViewBandColumn : GridViewColumn
    {
    }

    /// <summary>A summary of a grid (TotalSummary, GroupSummary). Markup: &lt;dx:ASPxSummaryItem FieldName="cr" SummaryType="Custom" /&gt;.</summary>
    public class ASPxSummaryItem
    {
        public ASPxSummaryItem() { FieldName = ""; ShowInColumn = ""; DisplayFormat = ""; Tag = ""; }
        public ASPxSummaryItem(string fieldName, DevExpress.Data.SummaryItemType summaryType) : this() { FieldName = fieldName; SummaryType = summaryType; }
        public string FieldName { get; set; }
        public DevExpress.Data.SummaryItemType SummaryType { get; set; }
        /// <summary>The column (FieldName or Name) whose footer cell shows the total summary; FieldName when empty.</summary>
        public string ShowInColumn { get; set; }
        /// <summary>A format with {0} for the value.</summary>
        public string DisplayFormat { get; set; }
        public string Tag { get; set; }
    }

    public class ASPxSummaryItemCollection : System.Collections.ObjectModel.Collection<ASPxSummaryItem> { }

    /// <summary>
    /// The grid's Columns. Indexed by position or by Name / FieldName / Caption (first match, null if none; the columns of
    /// bands are searched after the collection's own).
    /// View state: once the collection is changed by code after Init (Add, Remove, Clear), it saves every column with
    /// its type, and rebuilds them on the next request; otherwise each markup column saves only what code changed.
    /// Column types are saved by their index in KnownTypes (add new column types there), else by type name.
    /// </summary>
    public class GridViewColumnCollection : CollectionBase, IStateManager
    {
        private static readonly Type[] KnownTypes =
        {
            typeof(GridViewDataColumn),
            typeof(GridViewDataTextColumn),
            typeof(GridViewDataSpinEditColumn),
            typeof(GridViewDataDateColumn),
            typeof(GridViewDataCheckColumn),
            typeof(GridViewDataComboBoxColumn),
            typeof(GridViewCommandColumn),
            typeof(GridViewBandColumn),
        };

        private bool tracking;
        private bool saveAll;

        private readonly ASPxGridView grid;

        internal GridViewColumnCollection(ASPxGridView grid) { this.grid = grid; }

        internal ASPxGridView Grid { get { return grid ?? (Band == null ? null : Band.Grid); } }

        /// <summary>The band whose columns these are (null for the grid's own).</summary>
        internal GridViewColumn Band { get; set; }

        public GridViewColumn this[int index]
        {
            get { return (GridViewColumn)List[index]; }
        }

        public GridViewColumn this[string nameOrFieldName]
        {
            get
            {
                if (string.IsNullOrEmpty(nameOrFieldName)) return null;
                foreach (GridViewColumn c in this) if (c.Name == nameOrFieldName) return c;
                foreach (GridViewColumn c in this)
                {
                    var dc = c as GridViewDataColumn;
                    if (dc != null && dc.FieldName == nameOrFieldName) return c;
                }
                foreach (GridViewColumn c in this) if (c.Caption == nameOrFieldName) return c;
                foreach (GridViewColumn c in this)
                {
                    var band = c as GridViewBandColumn;
                    GridViewColumn found = band == null ? null : band.Columns[nameOrFieldName];
                    if (found != null) return found;
                }
                return null;
            }
        }

        public void Add(GridViewColumn column) { List.Add(column); }
        public void Insert(int index, GridViewColumn column) { List.Insert(index, column); }
        public void Remove(GridViewColumn column) { List.Remove(column); }
        public int IndexOf(GridViewColumn column) { return List.IndexOf(column); }
        public bool Contains(GridViewColumn column) { return List.Contains(column); }

        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!(value is GridViewColumn)) throw new ArgumentException("Only GridViewColumn objects can be added to Columns.");
        }

        protected override void OnInsertComplete(int index, object value)
        {
            var column = (GridViewColumn)value;
            column.Collection = this;
            if (tracking)
            {
                ((IStateManager)column).TrackViewState();
                saveAll = true;
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((GridViewColumn)value).Collection = null;
            if (tracking) saveAll = true;
        }

        protected override void OnClear()
        {
            foreach (GridViewColumn c in this) c.Collection = null;
            if (tracking) saveAll = true;
        }

        bool IStateManager.IsTrackingViewState { get { return tracking; } }

        void IStateManager.TrackViewState()
        {
            tracking = true;
            foreach (IStateManager c in this) c.TrackViewState();
        }

        object IStateManager.SaveViewState()
        {
            int n = Count;
            if (saveAll)
            {
                // { types, states }: every column, rebuilt on load
                var types = new object[n];
                var states = new object[n];
                for (int i = 0; i < n; i++)
                {
                    GridViewColumn c = this[i];
                    int known = Array.IndexOf(KnownTypes, c.GetType());
                    types[i] = known >= 0 ? (object)known : c.GetType().AssemblyQualifiedName;
                    c.SetDirty();
                    states[i] = ((IStateManager)c).SaveViewState();
                }
                return new Pair(types, states);
            }
            object[] changes = null;
            for (int i = 0; i < n; i++)
            {
                object state = ((IStateManager)this[i]).SaveViewState();
                if (state == null) continue;
                if (changes == null) changes = new object[n];
                changes[i] = state;
            }
            return changes;
        }

        void IStateManager.LoadViewState(object savedState)
        {
            var all = savedState as Pair;
            if (all != null)
            {
                var types = (object[])all.First;
                var states = (object[])all.Second;
                Clear();
                for (int i = 0; i < types.Length; i++)
                {
                    Type t = types[i] is int ? KnownTypes[(int)types[i]] : Type.GetType((string)types[i], true);
                    var c = (GridViewColumn)Activator.CreateInstance(t);
                    Add(c);
                    ((IStateManager)c).LoadViewState(states[i]);
                }
                saveAll = true;
                return;
            }
            var changes = savedState as object[];
            if (changes == null) return;
            for (int i = 0; i < changes.Length && i < Count; i++)
                if (changes[i] != null) ((IStateManager)this[i]).LoadViewState(changes[i]);
        }
    }
}
