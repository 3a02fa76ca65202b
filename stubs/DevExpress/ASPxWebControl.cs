// Stand-in for the DevExpress ASP.NET controls: ASPxWebControl, the base of every control (client object, JSProperties, ClientSideEvents).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Base of all stand-in controls. Each renders plain HTML whose element id is its ClientID, and registers
    /// a client object (Scripts/dx-standin.js) that becomes window[ClientInstanceName] when that is set.
    /// A "callback" is an ordinary full postback whose __EVENTTARGET is the control's UniqueID; see IsCallback.
    /// </summary>
    public abstract class ASPxWebControl : WebControl
    {
        private Dictionary<string, object> jsProperties;
        private ClientSideEvents clientSideEvents;
        private bool focusRequested;
        private string callbackError;

        protected ASPxWebControl() : base(HtmlTextWriterTag.Div) { }
        protected ASPxWebControl(HtmlTextWriterTag tag) : base(tag) { }

        /// <summary>Name of the client object (window[name]); when empty the object is only reachable by dxs.get(ClientID).</summary>
        [DefaultValue("")]
        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? ""; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        /// <summary>false renders the element with display:none; it is still on the page, so script can SetVisible(true) it.</summary>
        [DefaultValue(true)]
        public bool ClientVisible
        {
            get { object o = ViewState["ClientVisible"]; return o == null || (bool)o; }
            set { ViewState["ClientVisible"] = value; }
        }

        /// <summary>Values sent to the client object as properties (s.cp_xxx) with this response. Not kept across requests.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, object> JSProperties
        {
            get { return jsProperties ?? (jsProperties = new Dictionary<string, object>()); }
        }

        /// <summary>Client handlers, from markup: &lt;ClientSideEvents EndCallback="function(s,e){...}" /&gt; or ClientSideEvents-EndCallback="...".</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = CreateClientSideEvents()); }
        }

        /// <summary>Controls whose client events need a more specific type (for casts in code) return it here.</summary>
        protected virtual ClientSideEvents CreateClientSideEvents() { return new ClientSideEvents(); }

        /// <summary>True while the current request is a postback aimed at this control (__EVENTTARGET == UniqueID).</summary>
        [Browsable(false)]
        public bool IsCallback
        {
            get
            {
                Page page = Page;
                if (page == null || !page.IsPostBack || page.Request == null) return false;
                string target = page.Request.Form["__EVENTTARGET"];
                return !string.IsNullOrEmpty(target) && target == UniqueID;
            }
        }

        /// <summary>Redirects the current response. Callbacks are full postbacks here, so a plain redirect serves both cases.</summary>
        public static void RedirectOnCallback(string url)
        {
            HttpContext context = HttpContext.Current;
            if (context == null) return;
            context.Response.Redirect(url, false);
            if (context.ApplicationInstance != null) context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Runs a callback's server work as the real controls do: an exception in it (a redirect's abort aside) makes no error
        /// page. HandleCallbackException may show it in the control (the grid's edit row); else its message goes to the client
        /// object, which raises CallbackError and, unless e.handled, shows it, instead of EndCallback. The page renders on.
        /// </summary>
        protected void RaiseCallback(Action action)
        {
            try { action(); }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                if (!HandleCallbackException(ex)) callbackError = ex.Message;
            }
        }

        protected virtual bool HandleCallbackException(Exception ex) { return false; }

        /// <summary>Puts the input focus on the control when the page has loaded in the browser.</summary>
        public override void Focus()
        {
            focusRequested = true;
        }

        /// <summary>Short client type name used by the client script ("label", "textbox", "button", "callbackpanel", "grid").</summary>
        protected virtual string ClientTypeName { get { return "control"; } }

        /// <summary>Extra options for the client object; override to add type-specific ones.</summary>
        protected virtual void AddClientOptions(IDictionary<string, object> options) { }

        /// <summary>The event argument that this request carries for this control, when it is the postback target.</summary>
        protected string CallbackArgument
        {
            get { return IsCallback ? (Page.Request.Form["__EVENTARGUMENT"] ?? "") : null; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScriptRegistrar.RegisterCommonScript(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Always give the element its ClientID, so the client object can find it.
            if (ID == null) writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            base.AddAttributesToRender(writer);
            if (!ClientVisible) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientScriptRegistrar.RegisterClientObject(this, BuildClientOptions());
        }

        internal IDictionary<string, object> BuildClientOptions()
        {
            var options = new Dictionary<string, object>();
            options["type"] = ClientTypeName;
            options["name"] = ClientInstanceName;
            options["id"] = ClientID;
            options["uid"] = UniqueID;
            options["props"] = JSProperties;
            bool callback = IsCallback;
            options["callback"] = callback;
            if (callback) options["command"] = CallbackArgument;
            if (focusRequested) options["focus"] = true;
            if (callbackError != null) options["callbackError"] = callbackError;
            AddClientOptions(options);
            return options;
        }
    }
}
