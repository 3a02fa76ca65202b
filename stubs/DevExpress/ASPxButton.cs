// Stand-in for the DevExpress ASP.NET controls: ASPxButton.
using System;
using System.ComponentModel;
using System.Web.UI;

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

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
        }

        protected override string ClientTypeName { get { return "button"; } }

        protected override void AddClientOptions(System.Collections.Generic.IDictionary<string, object> options)
        {
            options["autoPostBack"] = AutoPostBack;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (AutoPostBack)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            }
            else
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "return dxs.click(" + Json.QuoteForAttribute(ClientID) + ")");
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            ClientScriptRegistrar.RegisterClientObject(this, BuildClientOptions());
        }
    }
}
