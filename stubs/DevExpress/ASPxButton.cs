// Stand-in for the DevExpress ASP.NET controls: buttons and links (ASPxButton, ASPxHyperLink).
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Button. AutoPostBack=true (default): &lt;input type="submit" name="UniqueID"&gt;, the browser posts it and the
    /// server raises Click (a post with __EVENTTARGET = UniqueID does the same). ClientSideEvents.Click runs first and
    /// may cancel the post with e.processOnServer = false.
    /// AutoPostBack=false: &lt;input type="button"&gt; that only runs ClientSideEvents.Click.
    /// </summary>
    public class ASPxButton : ASPxWebControl, IPostBackEventHandler
    {
        private static readonly object EventClick = new object();
        private static readonly object EventCommand = new object();

        public ASPxButton() : base(HtmlTextWriterTag.Input) { }

        [DefaultValue(""), Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue(true)]
        public bool AutoPostBack
        {
            get { object o = ViewState["AutoPostBack"]; return o == null || (bool)o; }
            set { ViewState["AutoPostBack"] = value; }
        }

        /// <summary>Kept for the code; the button posts (or not) by AutoPostBack.</summary>
        [DefaultValue(true)]
        public bool UseSubmitBehavior
        {
            get { object o = ViewState["UseSubmitBehavior"]; return o == null || (bool)o; }
            set { ViewState["UseSubmitBehavior"] = value; }
        }

        public event EventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        protected virtual void OnClick(EventArgs e)
        {
            var h = (EventHandler)Events[EventClick];
            if (h != null) h(this, e);
        }

        [DefaultValue("")]
        public string CommandName
        {
            get { return (string)ViewState["CommandName"] ?? ""; }
            set { ViewState["CommandName"] = value; }
        }

        [DefaultValue("")]
        public string CommandArgument
        {
            get { return (string)ViewState["CommandArgument"] ?? ""; }
            set { ViewState["CommandArgument"] = value; }
        }

        /// <summary>Raised after Click with CommandName / CommandArgument.</summary>
        public event CommandEventHandler Command
        {
            add { Events.AddHandler(EventCommand, value); }
            remove { Events.RemoveHandler(EventCommand, value); }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
            var h = (CommandEventHandler)Events[EventCommand];
            if (h != null) h(this, new CommandEventArgs(CommandName, CommandArgument));
        }

        protected override string ClientTypeName { get { return "button"; } }

        protected override void AddClientOptions(System.Collections.Generic.IDictionary<string, object> options)
        {
            options["autoPostBack"] = AutoPostBack;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (AutoPostBack && UseSubmitBehavior)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            }
            else if (!AutoPostBack)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (AutoPostBack && !UseSubmitBehavior)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "if(dxs.click(" + Json.QuoteForAttribute(ClientID) + "))dxs.post(" + Json.QuoteForAttribute(UniqueID) + ",'');return false;");
            }
            else writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "return dxs.click(" + Json.QuoteForAttribute(ClientID) + ")");
            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// This stub writes one bare input element and registers its client object, with no images,
        /// icons or style markup; the DevExpress button renders richer markup of its own, so page
        /// code or styles that depend on that markup behave differently here.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            ClientScriptRegistrar.RegisterClientObject(this, BuildClientOptions());
        }
    }

    /// <summary>
    /// Hyperlink: &lt;a href="NavigateUrl"&gt;Text&lt;/a&gt;. Markup: &lt;dx:ASPxHyperLink ID="fund_name" runat="server" Text="..." NavigateUrl="~/pages/x.aspx" /&gt;.
    /// Client: GetText/SetText, SetNavigateUrl.
    /// </summary>
    public class ASPxHyperLink : ASPxWebControl
    {
        public ASPxHyperLink() : base(HtmlTextWriterTag.A) { }

        [DefaultValue(""), Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue(""), UrlProperty]
        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? ""; }
            set { ViewState["NavigateUrl"] = value; }
        }

        [DefaultValue("")]
        public string Target
        {
            get { return (string)ViewState["Target"] ?? ""; }
            set { ViewState["Target"] = value; }
        }

        protected override string ClientTypeName { get { return "hyperlink"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (NavigateUrl.Length > 0 && Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(NavigateUrl));
            if (Target.Length > 0) writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
        }
    }

    /// <summary>Hint: a tooltip with Content shown over the elements TargetSelector (a CSS selector) matches; renders a hidden span with both.</summary>
    public class ASPxHint : ASPxWebControl
    {
        public ASPxHint() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue("")]
        public string Content { get { return (string)ViewState["Content"] ?? ""; } set { ViewState["Content"] = value; } }

        [DefaultValue("")]
        public string TargetSelector { get { return (string)ViewState["TargetSelector"] ?? ""; } set { ViewState["TargetSelector"] = value; } }

        protected override string ClientTypeName { get { return "hint"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("data-target", TargetSelector);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer) { writer.WriteEncodedText(Content); }
    }
}
