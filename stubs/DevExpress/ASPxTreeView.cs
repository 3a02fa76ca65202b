// Stand-in for the DevExpress ASP.NET controls: ASPxTreeView in virtual mode (the nodes come from VirtualModeCreateChildren).
//
// Markup:
//   <dx:ASPxTreeView ID="treeView" runat="server" ClientInstanceName="treeView" EnableCallBacks="true"
//       OnVirtualModeCreateChildren="treeView_VirtualModeCreateChildren" OnExpandedChanging="treeView_ExpandedChanging">
//     <ClientSideEvents NodeClick="function(s,e){ grid.PerformCallback(e.node.GetText()); }" />
//   </dx:ASPxTreeView>
// The tree asks VirtualModeCreateChildren for the root (NodeName null) and for each expanded node, every request it is
// shown. Postbacks (__EVENTTARGET = its UniqueID):
//   expand|NodeName   expand or collapse that node (ExpandedChanging may cancel)
//   node|NodeName     select the node; raises NodeClick (sent when NodeClick has a server handler, or the client's
//                     NodeClick handler leaves e.processOnServer true)
// The expanded node names and the selected node are kept in view state.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    public class TreeViewNode
    {
        public TreeViewNode(string name, string text) { Name = name ?? ""; Text = text ?? ""; }

        public string Name { get; private set; }
        public string Text { get; set; }

        /// <summary>Parent node, or null for a root node.</summary>
        public TreeViewNode Parent { get; internal set; }
    }

    /// <summary>A node given by VirtualModeCreateChildren; IsLeaf says it has no children (no expand button).</summary>
    public class TreeViewVirtualNode : TreeViewNode
    {
        public TreeViewVirtualNode(string name, string text) : base(name, text) { }

        public bool IsLeaf { get; set; }
    }

    public class TreeViewVirtualModeCreateChildrenEventArgs : EventArgs
    {
        public TreeViewVirtualModeCreateChildrenEventArgs(string nodeName) { NodeName = nodeName; }

        /// <summary>The node whose children are wanted; null for the root.</summary>
        public string NodeName { get; private set; }

        public List<TreeViewVirtualNode> Children { get; set; }
    }

    public delegate void TreeViewVirtualModeCreateChildrenEventHandler(object source, TreeViewVirtualModeCreateChildrenEventArgs e);

    public class TreeViewNodeEventArgs : EventArgs
    {
        public TreeViewNodeEventArgs(TreeViewNode node) { Node = node; }
        public TreeViewNode Node { get; private set; }
    }

    public delegate void TreeViewNodeEventHandler(object source, TreeViewNodeEventArgs e);

    public class TreeViewNodeCancelEventArgs : CancelEventArgs
    {
        public TreeViewNodeCancelEventArgs(TreeViewNode node) { Node = node; }
        public TreeViewNode Node { get; private set; }
    }

    public delegate void TreeViewNodeCancelEventHandler(object source, TreeViewNodeCancelEventArgs e);

    public class ASPxTreeView : ASPxWebControl, IPostBackEventHandler
    {
        private static readonly object EventCreateChildren = new object();
        private static readonly object EventNodeClick = new object();
        private static readonly object EventExpandedChanging = new object();

        private readonly Dictionary<string, List<TreeViewVirtualNode>> children = new Dictionary<string, List<TreeViewVirtualNode>>();
        private readonly Dictionary<string, TreeViewVirtualNode> nodes = new Dictionary<string, TreeViewVirtualNode>();

        public ASPxTreeView() : base(HtmlTextWriterTag.Div) { }

        /// <summary>Accepted for markup; every action is a postback here.</summary>
        [DefaultValue(true)]
        public bool EnableCallBacks { get; set; } = true;

        public event TreeViewVirtualModeCreateChildrenEventHandler VirtualModeCreateChildren
        {
            add { Events.AddHandler(EventCreateChildren, value); }
            remove { Events.RemoveHandler(EventCreateChildren, value); }
        }

        public event TreeViewNodeEventHandler NodeClick
        {
            add { Events.AddHandler(EventNodeClick, value); }
            remove { Events.RemoveHandler(EventNodeClick, value); }
        }

        public event TreeViewNodeCancelEventHandler ExpandedChanging
        {
            add { Events.AddHandler(EventExpandedChanging, value); }
            remove { Events.RemoveHandler(EventExpandedChanging, value); }
        }

        private List<string> Expanded
        {
            get
            {
                var list = ViewState["Expanded"] as List<string>;
                if (list == null) ViewState["Expanded"] = list = new List<string>();
                return list;
            }
        }

        /// <summary>The selected node (from the last "node|Name"), or null.</summary>
        [Browsable(false)]
        public TreeViewNode SelectedNode
        {
            // Read-only in this stub, unlike the DevExpress ASPxTreeView, whose SelectedNode can
            // also be set from code to select a node.
            get
            {
                string name = (string)ViewState["Selected"];
                if (name == null) return null;
                TreeViewVirtualNode node;
                if (!nodes.TryGetValue(name, out node)) { EnsureTree(); nodes.TryGetValue(name, out node); }
                return node;
            }
        }

        /// <summary>Forgets the nodes got so far, so they are asked for again.</summary>
        public void RefreshVirtualTree()
        {
            children.Clear();
            nodes.Clear();
        }

        public override void DataBind()
        {
            base.DataBind();
            RefreshVirtualTree();
        }

        /// <summary>Expands every node (asking for the children of all of them).</summary>
        public void ExpandAll()
        {
            var expanded = new List<string>();
            var pending = new Queue<string>();
            pending.Enqueue(null);
            while (pending.Count > 0)
            {
                foreach (TreeViewVirtualNode node in GetChildren(pending.Dequeue()))
                {
                    if (node.IsLeaf || expanded.Contains(node.Name)) continue;
                    expanded.Add(node.Name);
                    pending.Enqueue(node.Name);
                }
            }
            ViewState["Expanded"] = expanded;
        }

        public void CollapseAll() { ViewState["Expanded"] = new List<string>(); }

        private List<TreeViewVirtualNode> GetChildren(string nodeName)
        {
            List<TreeViewVirtualNode> list;
            string key = nodeName ?? "\0";
            if (children.TryGetValue(key, out list)) return list;
            var e = new TreeViewVirtualModeCreateChildrenEventArgs(nodeName);
            var h = (TreeViewVirtualModeCreateChildrenEventHandler)Events[EventCreateChildren];
            if (h != null) h(this, e);
            list = e.Children ?? new List<TreeViewVirtualNode>();
            TreeViewVirtualNode parent;
            nodes.TryGetValue(nodeName ?? "\0", out parent);
            foreach (TreeViewVirtualNode n in list)
            {
                n.Parent = parent;
                nodes[n.Name] = n;
            }
            children[key] = list;
            return list;
        }

        /// <summary>Gets the root and the children of every expanded node.</summary>
        private void EnsureTree()
        {
            foreach (TreeViewVirtualNode n in GetChildren(null)) Walk(n);
        }

        private void Walk(TreeViewVirtualNode node)
        {
            if (node.IsLeaf || !Expanded.Contains(node.Name)) return;
            foreach (TreeViewVirtualNode child in GetChildren(node.Name)) Walk(child);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument ?? "";
            int bar = argument.IndexOf('|');
            if (bar < 0) return;
            string command = argument.Substring(0, bar), name = argument.Substring(bar + 1);
            if (!nodes.ContainsKey(name)) EnsureTree();
            TreeViewVirtualNode node;
            nodes.TryGetValue(name, out node);
            if (node == null) node = new TreeViewVirtualNode(name, name);
            if (command == "expand")
            {
                var e = new TreeViewNodeCancelEventArgs(node);
                var h = (TreeViewNodeCancelEventHandler)Events[EventExpandedChanging];
                if (h != null) h(this, e);
                if (e.Cancel) return;
                List<string> expanded = Expanded;
                if (!expanded.Remove(name)) expanded.Add(name);
                ViewState["Expanded"] = expanded;
            }
            else if (command == "node")
            {
                ViewState["Selected"] = name;
                var h = (TreeViewNodeEventHandler)Events[EventNodeClick];
                if (h != null) h(this, new TreeViewNodeEventArgs(node));
            }
        }

        protected override string ClientTypeName { get { return "treeview"; } }

        protected override void AddClientOptions(IDictionary<string, object> options)
        {
            options["nodeClickOnServer"] = Events[EventNodeClick] != null;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (CssClass.Length == 0) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxtv");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, GetChildren(null));
        }

        private void RenderNodes(HtmlTextWriter writer, List<TreeViewVirtualNode> list)
        {
            if (list.Count == 0) return;
            string cid = Json.QuoteForAttribute(ClientID);
            string selected = (string)ViewState["Selected"];
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeViewVirtualNode node in list)
            {
                bool expanded = !node.IsLeaf && Expanded.Contains(node.Name);
                writer.AddAttribute("data-name", node.Name);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxtvBtn");
                if (!node.IsLeaf)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.post(" + Json.QuoteForAttribute(UniqueID) + "," + Json.QuoteForAttribute("expand|" + node.Name) + ");return false;");
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(node.IsLeaf ? "&nbsp;" : expanded ? "&#8863;" : "&#8862;");
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, node.Name == selected ? "dxtvNode dxtvSelected" : "dxtvNode");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.nodeClick(" + cid + "," + Json.QuoteForAttribute(node.Name) + "," + Json.QuoteForAttribute(node.Text) + ");return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(node.Text);
                writer.RenderEndTag();
                if (expanded) RenderNodes(writer, GetChildren(node.Name));
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
