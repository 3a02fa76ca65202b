// Stand-in for the DevExpress ASP.NET controls: ASPxNavBar (groups of links, one selected item) and ASPxSplitter (panes side
// by side; a pane with ContentUrl shows that page in an iframe).
//
// Navbar markup: <dx:ASPxNavBar ID="ASPxNavBar3" runat="server" DataSourceID="XmlDataSourceReports" AllowSelectItem="True" />
// bound to an XmlDataSource: each element under the root (or each node of its XPath) is a group, each of its child
// elements an item; the attributes Text, NavigateUrl, Name (and Selected="true", the item selected at first) fill them.
// Selecting an item: its link puts the item's index into the hidden input named UniqueID and posts the form (argument
// "select"), so SelectedItem is the new one when the page loads.
// Splitter markup: <dx:ASPxSplitter ID="ASPxSplitter1" runat="server"><Panes>
//   <dx:SplitterPane Name="menu" Size="260px"><ContentCollection><dx:SplitterContentControl>...</dx:SplitterContentControl></ContentCollection></dx:SplitterPane>
//   <dx:SplitterPane Name="ContentUrlPane" /></Panes></dx:ASPxSplitter>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace DevExpress.Web
{
    /// <summary>
    /// The navbar builds its groups lazily: the first read of Groups runs Bind, which walks the
    /// XmlDataSource's nodes and keeps the list until DataSourceID is set again. The selected item
    /// is an index into the items of all groups taken in order (AllItems). That index comes from
    /// view state, or else from the first item marked Selected="true". LoadPostData writes the
    /// posted index into view state, and RenderContents writes the current index back into the
    /// hidden input and numbers each link with the same running index. For example, with groups of
    /// 3 and 2 items, the second item of the second group is index 4. The splitter writes its panes
    /// as children of a flex row, where a pane with a Size keeps that width and one without
    /// stretches.
    /// </summary>
    public class NavBarItem
    {
        public string Text { get; set; } = "";
        public string NavigateUrl { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class NavBarGroup
    {
        public string Text { get; set; } = "";
        public List<NavBarItem> Items { get; } = new List<NavBarItem>();
    }

    public class ASPxNavBar : ASPxWebControl, IPostBackDataHandler
    {
        private List<NavBarGroup> groups;
        private int firstSelected = -1;

        [DefaultValue(""), IDReferenceProperty(typeof(XmlDataSource))]
        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? ""; }
            set { ViewState["DataSourceID"] = value; groups = null; }
        }

        [DefaultValue(false)]
        public bool AllowSelectItem
        {
            get { object o = ViewState["AllowSelectItem"]; return o != null && (bool)o; }
            set { ViewState["AllowSelectItem"] = value; }
        }

        [Browsable(false)]
        public List<NavBarGroup> Groups
        {
            get
            {
                if (groups == null) Bind();
                return groups;
            }
        }

        private List<NavBarItem> AllItems
        {
            get
            {
                var all = new List<NavBarItem>();
                foreach (NavBarGroup g in Groups) all.AddRange(g.Items);
                return all;
            }
        }

        /// <summary>The selected item, or null (AllowSelectItem false, or none selected).</summary>
        [Browsable(false)]
        public NavBarItem SelectedItem
        {
            get
            {
                List<NavBarItem> all = AllItems;
                object o = ViewState["Selected"];
                int i = o == null ? firstSelected : (int)o;
                return AllowSelectItem && i >= 0 && i < all.Count ? all[i] : null;
            }
            set { ViewState["Selected"] = AllItems.IndexOf(value); }
        }

        private void Bind()
        {
            groups = new List<NavBarGroup>();
            var source = DataSourceID.Length == 0 ? null : DataSourceHelper.FindDataSource(this, DataSourceID, "ASPxNavBar") as XmlDataSource;
            if (source == null) return;
            XmlDocument doc = source.GetXmlDocument();
            XmlNodeList nodes = source.XPath.Length > 0 ? doc.SelectNodes(source.XPath) : doc.DocumentElement.ChildNodes;
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType != XmlNodeType.Element) continue;
                var group = new NavBarGroup { Text = Attr(node, "Text") };
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.NodeType != XmlNodeType.Element) continue;
                    if (firstSelected < 0 && Attr(child, "Selected").Equals("true", StringComparison.OrdinalIgnoreCase))
                        firstSelected = AllItems.Count + group.Items.Count;
                    group.Items.Add(new NavBarItem { Text = Attr(child, "Text"), NavigateUrl = Attr(child, "NavigateUrl"), Name = Attr(child, "Name") });
                }
                groups.Add(group);
            }
        }

        private static string Attr(XmlNode node, string name)
        {
            XmlAttribute a = node.Attributes == null ? null : node.Attributes[name];
            return a == null ? "" : a.Value;
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int i;
            if (int.TryParse(postCollection[postDataKey], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) ViewState["Selected"] = i;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override string ClientTypeName { get { return "navbar"; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string hidden = ClientID + "_SI";
            NavBarItem selected = SelectedItem;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, hidden);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, selected == null ? "" : AllItems.IndexOf(selected).ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            int n = 0;
            foreach (NavBarGroup g in Groups)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxnbGroupHeader");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(g.Text);
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                foreach (NavBarItem item in g.Items)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, item.NavigateUrl.Length > 0 ? ResolveClientUrl(item.NavigateUrl) : "#");
                    writer.AddAttribute("data-index", n.ToString(CultureInfo.InvariantCulture));
                    if (item == selected) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxnbSelected");
                    if (AllowSelectItem)
                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "document.getElementById(" + Json.QuoteForAttribute(hidden) + ").value='"
                            + n.ToString(CultureInfo.InvariantCulture) + "';dxs.post(" + Json.QuoteForAttribute(UniqueID) + ",'select');return false;");
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(item.Text);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                    n++;
                }
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>The content of a splitter pane (its controls); not a naming container.</summary>
    public class SplitterContentControl : PanelContent { }

    /// <summary>A pane: its ContentCollection's controls, or (ContentUrl set) that page in an iframe.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class SplitterPane : Control
    {
        private ContentControlCollection<SplitterContentControl> content;

        public string Name { get; set; } = "";
        public Unit Size { get; set; }
        public string ContentUrl { get; set; } = "";

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContentControlCollection<SplitterContentControl> ContentCollection
        {
            get { return content ?? (content = new ContentControlCollection<SplitterContentControl>(this)); }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxsplPane");
            writer.AddStyleAttribute("flex", Size.IsEmpty ? "1 1 0" : "0 0 " + Size.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            if (ContentUrl.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ContentUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Name, Name);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "80vh");
                writer.AddStyleAttribute("border", "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }
            else RenderChildren(writer);
            writer.RenderEndTag();
        }
    }

    public class SplitterPaneCollection : ContentControlCollection<SplitterPane>
    {
        public SplitterPaneCollection(Control owner) : base(owner) { }
    }

    public class ASPxSplitter : ASPxWebControl
    {
        private SplitterPaneCollection panes;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SplitterPaneCollection Panes
        {
            get { return panes ?? (panes = new SplitterPaneCollection(this)); }
        }

        public SplitterPane GetPaneByName(string name)
        {
            foreach (SplitterPane p in Panes) if (p.Name == name) return p;
            return null;
        }

        protected override string ClientTypeName { get { return "splitter"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "flex");
            writer.AddStyleAttribute("gap", "8px");
        }

        /// <summary>
        /// Panes are written side by side with no separator between them, so in this stub they
        /// cannot be resized in the browser, unlike the DevExpress splitter, whose panes can by
        /// default be resized by dragging the separator.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }
}
