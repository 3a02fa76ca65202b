// Stand-in for the DevExpress ASP.NET controls: ASPxPopupControl, a window over the page.
//
// Markup (the content controls are fields of the page or user control: the popup is not a naming container):
//   <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="popup" HeaderText="إضافة حساب" Modal="True">
//     <ContentCollection>
//       <dx:PopupControlContentControl runat="server"> ...controls... </dx:PopupControlContentControl>
//     </ContentCollection>
//   </dx:ASPxPopupControl>
// Rendered as a fixed, centred <div>, shown while ShowOnPageLoad is true. The client object's Show() / Hide() toggle it
// and record that in a hidden input named UniqueID ("1"/"0"), which sets ShowOnPageLoad on the next postback; so a popup
// opened in the browser stays open across a postback (e.g. a callback panel inside it) until code sets it false.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>The content of a popup; renders its children only.</summary>
    public class PopupControlContentControl : PanelContent
    {
    }

    public class PopupControlContentCollection : ContentControlCollection<PopupControlContentControl>
    {
        public PopupControlContentCollection(Control owner) : base(owner) { }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxPopupControl : ASPxWebControl, IPostBackDataHandler
    {
        private PopupControlContentCollection contentCollection;

        public ASPxPopupControl() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PopupControlContentCollection ContentCollection
        {
            get { return contentCollection ?? (contentCollection = new PopupControlContentCollection(this)); }
        }

        /// <summary>Whether the popup is shown when the page comes back.</summary>
        [DefaultValue(false)]
        public bool ShowOnPageLoad
        {
            get { object o = ViewState["ShowOnPageLoad"]; return o != null && (bool)o; }
            set { ViewState["ShowOnPageLoad"] = value; }
        }

        [DefaultValue(""), Localizable(true)]
        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? ""; }
            set { ViewState["HeaderText"] = value; }
        }

        /// <summary>True dims the page behind the popup.</summary>
        [DefaultValue(false)]
        public bool Modal
        {
            get { object o = ViewState["Modal"]; return o != null && (bool)o; }
            set { ViewState["Modal"] = value; }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == "1" || posted == "0") ShowOnPageLoad = posted == "1";
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override string ClientTypeName { get { return "popup"; } }

        protected override void AddClientOptions(System.Collections.Generic.IDictionary<string, object> options)
        {
            options["modal"] = Modal;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (CssClass.Length == 0) writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxpc");
            if (!ShowOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Modal)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_M");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxpcModal");
                if (!ShowOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
            }
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_S");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, ShowOnPageLoad ? "1" : "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxpcHeader");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxpcClose");
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxs.get(" + Json.QuoteForAttribute(ClientID) + ").Hide();return false;");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.Write("&times;");
            writer.RenderEndTag();
            writer.WriteEncodedText(HeaderText);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxpcContent");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderChildren(writer);
            writer.RenderEndTag();
        }
    }
}
