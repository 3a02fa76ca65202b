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
    }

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

        /// <summary>The first editor (or hyperlink) among the item's controls takes the row's FieldName value.</summary>
        internal void Bind(System.Data.DataRow row)
        {
            if (FieldName.Length == 0 || !row.Table.Columns.Contains(FieldName)) return;
            object value = row[FieldName] is DBNull ? null : row[FieldName];
            foreach (LayoutItemNestedControlContainer c in nested)
            {
                Control target = FindBindable(c);
                var link = target as ASPxHyperLink;
                if (link != null) link.Text = Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (target != null) ((ASPxEditBase)target).Value = value;
                if (target != null) return;
            }
        }

        private static Control FindBindable(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is ASPxEditBase || c is ASPxHyperLink) return c;
                Control inner = FindBindable(c);
                if (inner != null) return inner;
            }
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

        internal LayoutItemBase Find(string name)
        {
            foreach (LayoutItemBase item in List)
            {
                if (item.Name == name) return item;
                var group = item as LayoutGroup;
                LayoutItemBase inner = group == null ? null : group.Items.Find(name);
                if (inner != null) return inner;
            }
            return null;
        }

        internal void Captions(System.Collections.Generic.List<string> captions)
        {
            foreach (LayoutItemBase item in List)
            {
                if (item.Name.Length > 0) { captions.Add(item.Name); captions.Add(item.Caption); }
                if (item is LayoutGroup) ((LayoutGroup)item).Items.Captions(captions);
            }
        }

        internal void Bind(System.Data.DataRow row)
        {
            foreach (LayoutItemBase item in List)
            {
                if (item is LayoutItem) ((LayoutItem)item).Bind(row);
                else if (item is LayoutGroup) ((LayoutGroup)item).Items.Bind(row);
            }
        }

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

        [DefaultValue(""), IDReferenceProperty(typeof(System.Web.UI.DataSourceControl))]
        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? ""; }
            set { ViewState["DataSourceID"] = value; }
        }

        private readonly FormLayoutAdaptivitySettings settingsAdaptivity = new FormLayoutAdaptivitySettings();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FormLayoutAdaptivitySettings SettingsAdaptivity { get { return settingsAdaptivity; } }

        /// <summary>The item or group of that Name (nested groups searched too), or null.</summary>
        public LayoutItemBase FindItemOrGroupByName(string name) { return Items.Find(name); }

        /// <summary>Raises DataBinding, then the items with a FieldName show the first row of DataSourceID (left as they are when there is none).</summary>
        public override void DataBind()
        {
            base.DataBind();
            if (DataSourceID.Length == 0) return;
            System.Data.DataTable table = DataSourceHelper.ToTable(DataSourceHelper.Select(DataSourceHelper.FindDataSource(this, DataSourceID, "ASPxFormLayout"), ""), "");
            if (table != null && table.Rows.Count > 0) Items.Bind(table.Rows[0]);
        }

        /// <summary>The captions of the named items and groups (code may change them) are kept in view state.</summary>
        protected override object SaveViewState()
        {
            var captions = new System.Collections.Generic.List<string>();
            Items.Captions(captions);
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
                LayoutItemBase item = Items.Find(captions[i]);
                if (item != null) item.Caption = captions[i + 1];
            }
        }

        protected override string ClientTypeName { get { return "formlayout"; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Items.Render(writer, ColCount);
        }
    }

    public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }

    /// <summary>Kept for the code; the stand-in's layout does not adapt to the window.</summary>
    public class FormLayoutAdaptivitySettings
    {
        [DefaultValue(FormLayoutAdaptivityMode.Off)]
        public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
    }

    /// <summary>Arguments of LayoutItemDataBound (doc_in's handler is empty).</summary>
    public class LayoutItemDataBoundEventArgs : EventArgs
    {
        public LayoutItemDataBoundEventArgs(LayoutItem item) { LayoutItem = item; }
        public LayoutItem LayoutItem { get; private set; }
    }
}
