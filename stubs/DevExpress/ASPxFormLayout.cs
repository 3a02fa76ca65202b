// Stand-in for the DevExpress ASP.NET controls: ASPxFormLayout, a captioned table of controls.
//
// Markup (neither the layout nor the item containers are naming containers: the nested controls are fields of the page
// or user control, e.g. a button ID="ASPxFormLayout1_E2" with OnClick="ASPxFormLayout1_E2_Click"):
//   <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2">
//     <Items>
//       <dx:LayoutGroup Caption="الطباعة" ColCount="2">
//         <Items>
//           <dx:LayoutItem Caption="نوع الطابعة">
//             <LayoutItemNestedControlCollection>
//               <dx:LayoutItemNestedControlContainer runat="server"> ...controls... </dx:LayoutItemNestedControlContainer>
//             </LayoutItemNestedControlCollection>
//           </dx:LayoutItem>
//         </Items>
//       </dx:LayoutGroup>
//     </Items>
//   </dx:ASPxFormLayout>
// Each item is a caption cell and a cell with its controls, ColCount items to a line; a group is a fieldset.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>An item or a group of a form layout.</summary>
    public abstract class LayoutItemBase
    {
        [DefaultValue(""), Localizable(true)]
        public string Caption { get; set; } = "";

        [DefaultValue("")]
        public string Name { get; set; } = "";

        [DefaultValue(true)]
        public bool Visible { get; set; } = true;

        /// <summary>Called when the item reaches a form layout: its controls become the layout's children.</summary>
        internal abstract void Attach(ASPxFormLayout owner);

        internal abstract void Render(HtmlTextWriter writer);

        internal virtual System.Collections.Generic.IEnumerable<LayoutItemBase> All() { yield return this; }
    }

    /// <summary>LayoutItemDataBound: an item with a FieldName got its value from the layout's data (DataSourceID, first row).</summary>
    public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }

    public class FormLayoutAdaptivitySettings
    {
        /// <summary>
        /// This stub stores AdaptivityMode but nothing reads it, so the layout always renders
        /// ColCount items to a line. The real DevExpress form layout switches to a single column
        /// when the browser window is narrower than a set limit.
        /// </summary>
        [DefaultValue(FormLayoutAdaptivityMode.Off)]
        public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
    }

    public class LayoutItemDataBoundEventArgs : EventArgs
    {
        public LayoutItemDataBoundEventArgs(LayoutItem item, object value) { LayoutItem = item; NestedControlValue = value; }
        public LayoutItem LayoutItem { get; private set; }
        public object NestedControlValue { get; private set; }
    }

    public delegate void LayoutItemDataBoundEventHandler(object sender, LayoutItemDataBoundEventArgs e);

    /// <summary>Holds the controls of a layout item; renders its children only.</summary>
    public class LayoutItemNestedControlContainer : PanelContent
    {
    }

    /// <summary>The controls of a layout item; they join the form layout's Controls once the item is in a layout.</summary>
    public class LayoutItemNestedControlCollection : Collection<LayoutItemNestedControlContainer>
    {
        internal ASPxFormLayout Owner { get; private set; }

        internal void Attach(ASPxFormLayout owner)
        {
            Owner = owner;
            foreach (LayoutItemNestedControlContainer c in this) owner.Controls.Add(c);
        }

        protected override void InsertItem(int index, LayoutItemNestedControlContainer item)
        {
            base.InsertItem(index, item);
            if (Owner != null) Owner.Controls.Add(item);
        }
    }

    [ParseChildren(true)]
    public class LayoutItem : LayoutItemBase
    {
        private readonly LayoutItemNestedControlCollection nested = new LayoutItemNestedControlCollection();

        /// <summary>The data field the item shows (FormLayout DataSource); kept for markup.</summary>
        [DefaultValue("")]
        public string FieldName { get; set; } = "";

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LayoutItemNestedControlCollection LayoutItemNestedControlCollection { get { return nested; } }

        internal override void Attach(ASPxFormLayout owner) { nested.Attach(owner); }

        /// <summary>The item's first control (its editor).</summary>
        public Control GetNestedControl()
        {
            foreach (LayoutItemNestedControlContainer c in nested)
                foreach (Control child in c.Controls) if (!(child is LiteralControl)) return child;
            return null;
        }

        internal override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxflCaption");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteEncodedText(Caption);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxflItem");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            foreach (LayoutItemNestedControlContainer c in nested) c.RenderControl(writer);
            writer.RenderEndTag();
        }
    }

    public class LayoutItemCollection : CollectionBase
    {
        private ASPxFormLayout owner;

        public LayoutItemBase this[int index] { get { return (LayoutItemBase)List[index]; } }

        public void Add(LayoutItemBase item) { List.Add(item); }

        internal void Attach(ASPxFormLayout layout)
        {
            owner = layout;
            foreach (LayoutItemBase item in List) item.Attach(layout);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            if (owner != null) ((LayoutItemBase)value).Attach(owner);
        }

        /// <summary>Renders the visible items colCount to a line (caption and content cells each).</summary>
        internal void Render(HtmlTextWriter writer, int colCount)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxflTable");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            int column = 0;
            foreach (LayoutItemBase item in List)
            {
                if (!item.Visible) continue;
                bool group = item is LayoutGroup;
                if (column == 0 || group) { if (column > 0) writer.RenderEndTag(); writer.RenderBeginTag(HtmlTextWriterTag.Tr); column = 0; }
                if (group)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, (2 * Math.Max(1, colCount)).ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    item.Render(writer);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                    column = 0;
                    continue;
                }
                item.Render(writer);
                if (++column >= Math.Max(1, colCount)) { writer.RenderEndTag(); column = 0; }
            }
            if (column > 0) writer.RenderEndTag();
            writer.RenderEndTag();
        }
    }

    [ParseChildren(true)]
    public class LayoutGroup : LayoutItemBase
    {
        private readonly LayoutItemCollection items = new LayoutItemCollection();

        [DefaultValue(1)]
        public int ColCount { get; set; } = 1;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public LayoutItemCollection Items { get { return items; } }

        internal override void Attach(ASPxFormLayout owner) { items.Attach(owner); }

        internal override System.Collections.Generic.IEnumerable<LayoutItemBase> All()
        {
            yield return this;
            foreach (LayoutItemBase item in items) foreach (LayoutItemBase i in item.All()) yield return i;
        }

        internal override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxflGroup");
            writer.RenderBeginTag(HtmlTextWriterTag.Fieldset);
            if (Caption.Length > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Legend);
                writer.WriteEncodedText(Caption);
                writer.RenderEndTag();
            }
            items.Render(writer, ColCount);
            writer.RenderEndTag();
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxFormLayout : ASPxWebControl
    {
        private readonly FormLayoutAdaptivitySettings settingsAdaptivity = new FormLayoutAdaptivitySettings();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FormLayoutAdaptivitySettings SettingsAdaptivity { get { return settingsAdaptivity; } }

        private LayoutItemCollection items;

        public ASPxFormLayout() : base(HtmlTextWriterTag.Div) { }

        [DefaultValue(1)]
        public int ColCount
        {
            get { object o = ViewState["ColCount"]; return o == null ? 1 : (int)o; }
            set { ViewState["ColCount"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public LayoutItemCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new LayoutItemCollection();
                    items.Attach(this);
                }
                return items;
            }
        }

        [DefaultValue("")]
        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? ""; }
            set { ViewState["DataSourceID"] = value; }
        }

        public event LayoutItemDataBoundEventHandler LayoutItemDataBound;

        public LayoutItemBase FindItemOrGroupByName(string name)
        {
            foreach (LayoutItemBase item in Items) foreach (LayoutItemBase i in item.All()) if (i.Name == name) return i;
            return null;
        }

        /// <summary>DataBind: each item with a FieldName sets its editor's Value (a hyperlink's Text) from the data's first row,
        /// then LayoutItemDataBound is raised; without a row nothing changes.</summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            if (DataSourceID.Length == 0) return;
            DataTable t = DataSourceHelper.ToTable(DataSourceHelper.FindDataSource(this, DataSourceID, "ASPxFormLayout"), null);
            if (t == null || t.Rows.Count == 0) return;
            foreach (LayoutItemBase b in Items)
                foreach (LayoutItemBase i in b.All())
                {
                    var item = i as LayoutItem;
                    if (item == null || item.FieldName.Length == 0) continue;
                    object value = t.Columns.Contains(item.FieldName) ? t.Rows[0][item.FieldName] : null;
                    if (value is DBNull) value = null;
                    Control c = item.GetNestedControl();
                    if (c is ASPxEditBase) ((ASPxEditBase)c).Value = value;
                    else if (c is ASPxHyperLink) ((ASPxHyperLink)c).Text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    if (LayoutItemDataBound != null) LayoutItemDataBound(this, new LayoutItemDataBoundEventArgs(item, value));
                }
        }

        /// <summary>The captions of the named items and groups (code may change them) are kept in view state.</summary>
        protected override object SaveViewState()
        {
            // Only the captions of items and groups with a Name survive a postback here, stored as
            // name, caption, name, caption. Other item settings changed in code are lost, such as
            // Visible, and so are captions of unnamed items. The real DevExpress layout items keep
            // their properties in view state.
            var captions = new System.Collections.Generic.List<string>();
            foreach (LayoutItemBase b in Items) foreach (LayoutItemBase i in b.All()) if (i.Name.Length > 0) { captions.Add(i.Name); captions.Add(i.Caption); }
            return new Pair(base.SaveViewState(), captions.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = savedState as Pair;
            if (pair == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(pair.First);
            var captions = (string[])pair.Second;
            for (int i = 0; i + 1 < captions.Length; i += 2)
            {
                LayoutItemBase item = FindItemOrGroupByName(captions[i]);
                if (item != null) item.Caption = captions[i + 1];
            }
        }

        protected override string ClientTypeName { get { return "formlayout"; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Items.Render(writer, ColCount);
        }
    }
}
