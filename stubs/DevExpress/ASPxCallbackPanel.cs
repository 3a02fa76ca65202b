// Stand-in for the DevExpress ASP.NET controls: ASPxCallbackPanel, ASPxPanel and the panel content classes.
//
// Callback format (used by the client script and by tests):
//   __EVENTTARGET   = the panel's UniqueID
//   __EVENTARGUMENT = the parameter, as is (client: cp.PerformCallback(arg) posts arg unchanged)
// The postback is an ordinary full postback; RaisePostBackEvent raises Callback with e.Parameter = __EVENTARGUMENT.
// After it, the page comes back whole; the panel's JSProperties become s.cp_xxx on the client object, then
// ClientSideEvents.EndCallback(s, e) runs. Without an EndCallback, JSProperties cp_redirect == true and
// cp_redirect_url make the client script navigate to cp_redirect_url. An exception in Callback makes no error page: the
// page comes back and the client raises CallbackError (unhandled, an alert of the message) instead (ASPxWebControl.RaiseCallback).
//
// Markup (checked under Mono's page parser; PanelContent works with or without runat="server"; its children are
// ordinary controls and, since neither the panel nor PanelContent is a naming container, they bind to the
// designer fields of the page or user control and keep IDs like "uc1$ASPxLabel_error"):
//   <dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
//     <ClientSideEvents EndCallback="function(s,e){ ... }" />
//     <PanelCollection>
//       <dx:PanelContent runat="server"> ...controls... </dx:PanelContent>
//     </PanelCollection>
//   </dx:ASPxCallbackPanel>
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>Raised by a callback; Parameter is the client's PerformCallback argument.</summary>
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter ?? ""; }
        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);

    /// <summary>
    /// Holds the child controls of a panel-like control in markup. Not a naming container. Renders its children only.
    /// </summary>
    [ParseChildren(false), PersistChildren(true), ToolboxItem(false)]
    public class PanelContent : Control
    {
    }

    /// <summary>A markup collection of content controls: each item added here becomes a child control of the owner.</summary>
    public class ContentControlCollection<T> : Collection<T> where T : Control
    {
        private readonly Control owner;

        public ContentControlCollection(Control owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            if (item == null) throw new ArgumentNullException("item");
            base.InsertItem(index, item);
            owner.Controls.Add(item);
        }

        protected override void RemoveItem(int index)
        {
            owner.Controls.Remove(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T c in this) owner.Controls.Remove(c);
            base.ClearItems();
        }

        protected override void SetItem(int index, T item)
        {
            owner.Controls.Remove(this[index]);
            base.SetItem(index, item);
            owner.Controls.Add(item);
        }
    }

    /// <summary>The &lt;PanelCollection&gt; of a panel: each PanelContent added here becomes a child control of the panel.</summary>
    public class PanelCollection : ContentControlCollection<PanelContent>
    {
        public PanelCollection(Control owner) : base(owner) { }
    }

    /// <summary>Base of panel-like containers: a &lt;div&gt; with the PanelCollection's content inside.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public abstract class ASPxPanelContainerBase : ASPxWebControl
    {
        private PanelCollection panelCollection;

        protected ASPxPanelContainerBase() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PanelCollection PanelCollection
        {
            get { return panelCollection ?? (panelCollection = new PanelCollection(this)); }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }

    /// <summary>
    /// Callback panel: a container whose client object's PerformCallback(arg) posts back to the panel and raises Callback.
    /// </summary>
    public class ASPxCallbackPanel : ASPxPanelContainerBase, IPostBackEventHandler
    {
        private static readonly object EventCallback = new object();

        public event CallbackEventHandlerBase Callback
        {
            add { Events.AddHandler(EventCallback, value); }
            remove { Events.RemoveHandler(EventCallback, value); }
        }

        protected virtual void OnCallback(CallbackEventArgsBase e)
        {
            var h = (CallbackEventHandlerBase)Events[EventCallback];
            if (h != null) h(this, e);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            RaiseCallback(() => OnCallback(new CallbackEventArgsBase(eventArgument)));
        }

        protected override string ClientTypeName { get { return "callbackpanel"; } }
    }

    /// <summary>
    /// Panel: a &lt;div&gt; with the PanelCollection's content; not a naming container, so its controls are fields of the
    /// page or user control. Markup: &lt;dx:ASPxPanel ID="ASPxPanel1" runat="server"&gt;&lt;PanelCollection&gt;&lt;dx:PanelContent&gt;...
    /// </summary>
    public class ASPxPanel : ASPxPanelContainerBase
    {
        protected override string ClientTypeName { get { return "panel"; } }
    }
}
