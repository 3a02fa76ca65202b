// Stand-in for the DevExpress ASP.NET controls: grid columns (GridViewColumn, GridViewDataColumn, GridViewDataTextColumn) and their collection.
using System;
using System.Collections;
using System.ComponentModel;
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

        /// <summary>The header text: Caption, else the field name, else Name.</summary>
        internal virtual string GetDisplayCaption()
        {
            return Caption.Length > 0 ? Caption : Name;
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

    /// <summary>A column bound to a data field.</summary>
    public class GridViewDataColumn : GridViewColumn
    {
        [DefaultValue("")]
        public string FieldName
        {
            get { return (string)ViewState["FieldName"] ?? ""; }
            set { ViewState["FieldName"] = value; }
        }

        internal override string GetDisplayCaption()
        {
            if (Caption.Length > 0) return Caption;
            return FieldName.Length > 0 ? FieldName : Name;
        }
    }

    /// <summary>A data column shown as text.</summary>
    public class GridViewDataTextColumn : GridViewDataColumn
    {
    }

    /// <summary>
    /// The grid's Columns. Indexed by position or by Name / FieldName / Caption (first match, null if none).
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
        };

        private bool tracking;
        private bool saveAll;

        internal GridViewColumnCollection(ASPxGridView grid) { Grid = grid; }

        internal ASPxGridView Grid { get; private set; }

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
