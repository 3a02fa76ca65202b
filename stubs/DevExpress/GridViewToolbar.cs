// Stand-in for the DevExpress ASP.NET controls: menu items and the grid's toolbars (MenuItem, GridToolbarItem,
// GridViewToolbarItem, GridViewToolbar and their collections).
//
// Markup:
//   <Toolbars>
//     <dx:GridViewToolbar Name="toolbar">
//       <Items>
//         <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
//         <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
//       </Items>
//     </dx:GridViewToolbar>
//   </Toolbars>
// A click posts "toolbar|Name" to the grid (see ASPxGridView.cs). Item changes made by code after Init
// (ClientVisible, Visible, Enabled, Text) are kept in the grid's view state.
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>What a toolbar item does besides raising ToolbarItemClick. Custom (the default) only raises the event.</summary>
    public enum GridViewToolbarCommand
    {
        Custom,
        New,
        Edit,
        Delete,
        Refresh,
        Update,
        Cancel,
    }

    /// <summary>A menu item: a name, a caption and its visibility, kept in a StateBag so code changes survive postbacks.</summary>
    public class MenuItem : IStateManager
    {
        private readonly StateBag viewState = new StateBag();
        private bool tracking;

        protected StateBag ViewState { get { return viewState; } }

        [DefaultValue("")]
        public string Name
        {
            get { return (string)ViewState["Name"] ?? ""; }
            set { ViewState["Name"] = value; }
        }

        [DefaultValue(""), Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>False leaves the item out of the page.</summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get { object o = ViewState["Visible"]; return o == null || (bool)o; }
            set { ViewState["Visible"] = value; }
        }

        /// <summary>False renders the item hidden (display:none); it still exists on the client.</summary>
        [DefaultValue(true)]
        public bool ClientVisible
        {
            get { object o = ViewState["ClientVisible"]; return o == null || (bool)o; }
            set { ViewState["ClientVisible"] = value; }
        }

        [DefaultValue(true)]
        public bool Enabled
        {
            get { object o = ViewState["Enabled"]; return o == null || (bool)o; }
            set { ViewState["Enabled"] = value; }
        }

        bool IStateManager.IsTrackingViewState { get { return tracking; } }
        void IStateManager.TrackViewState() { tracking = true; ((IStateManager)viewState).TrackViewState(); }
        object IStateManager.SaveViewState() { return ((IStateManager)viewState).SaveViewState(); }
        void IStateManager.LoadViewState(object state) { if (state != null) ((IStateManager)viewState).LoadViewState(state); }

        public override string ToString() { return Name; }
    }

    /// <summary>A toolbar item of a grid; Command="New|Edit|Delete|Refresh|Update|Cancel" also runs that grid command.</summary>
    public class GridToolbarItem : MenuItem
    {
        [DefaultValue(GridViewToolbarCommand.Custom)]
        public GridViewToolbarCommand Command
        {
            get { object o = ViewState["Command"]; return o == null ? GridViewToolbarCommand.Custom : (GridViewToolbarCommand)o; }
            set { ViewState["Command"] = value; }
        }
    }

    public class GridViewToolbarItem : GridToolbarItem
    {
    }

    /// <summary>A collection of state-managed items whose changes after Init are saved by position.</summary>
    public abstract class StateManagedCollection<T> : CollectionBase, IStateManager where T : class, IStateManager
    {
        private bool tracking;

        public T this[int index] { get { return (T)List[index]; } }

        public void Add(T item) { List.Add(item); }

        protected override void OnInsertComplete(int index, object value)
        {
            if (tracking) ((IStateManager)value).TrackViewState();
        }

        bool IStateManager.IsTrackingViewState { get { return tracking; } }

        void IStateManager.TrackViewState()
        {
            tracking = true;
            foreach (IStateManager item in List) item.TrackViewState();
        }

        object IStateManager.SaveViewState()
        {
            object[] states = null;
            for (int i = 0; i < Count; i++)
            {
                object s = ((IStateManager)List[i]).SaveViewState();
                if (s == null) continue;
                if (states == null) states = new object[Count];
                states[i] = s;
            }
            return states;
        }

        void IStateManager.LoadViewState(object state)
        {
            var states = state as object[];
            if (states == null) return;
            for (int i = 0; i < states.Length && i < Count; i++)
                if (states[i] != null) ((IStateManager)List[i]).LoadViewState(states[i]);
        }
    }

    public class GridViewToolbarItemCollection : StateManagedCollection<GridViewToolbarItem>
    {
        /// <summary>The item with that Name, or null.</summary>
        public GridViewToolbarItem FindByName(string name)
        {
            foreach (GridViewToolbarItem item in this) if (item.Name == name) return item;
            return null;
        }
    }

    /// <summary>One toolbar of a grid: a Name and its Items.</summary>
    [ParseChildren(true)]
    public class GridViewToolbar : IStateManager
    {
        private readonly GridViewToolbarItemCollection items = new GridViewToolbarItemCollection();
        private bool tracking;

        [DefaultValue("")]
        public string Name { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public GridViewToolbarItemCollection Items { get { return items; } }

        bool IStateManager.IsTrackingViewState { get { return tracking; } }
        void IStateManager.TrackViewState() { tracking = true; ((IStateManager)items).TrackViewState(); }
        object IStateManager.SaveViewState() { return ((IStateManager)items).SaveViewState(); }
        void IStateManager.LoadViewState(object state) { ((IStateManager)items).LoadViewState(state); }

        public override string ToString() { return Name ?? ""; }
    }

    public class GridViewToolbarCollection : StateManagedCollection<GridViewToolbar>
    {
        /// <summary>The toolbar with that Name, or null.</summary>
        public GridViewToolbar FindByName(string name)
        {
            foreach (GridViewToolbar t in this) if (t.Name == name) return t;
            return null;
        }

        /// <summary>The first item with that name in any toolbar, or null.</summary>
        internal GridViewToolbarItem FindItem(string name)
        {
            foreach (GridViewToolbar t in this)
            {
                GridViewToolbarItem item = t.Items.FindByName(name);
                if (item != null) return item;
            }
            return null;
        }
    }
}
