// Stand-in for the DevExpress ASP.NET controls: editors (ASPxEditBase, ASPxTextEdit, ASPxTextBox) and ASPxLabel.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>Common base of the editors (the type of a grid's e.Editor later on).</summary>
    public abstract class ASPxEditBase : ASPxWebControl
    {
        protected ASPxEditBase() : base(HtmlTextWriterTag.Div) { }
        protected ASPxEditBase(HtmlTextWriterTag tag) : base(tag) { }

        /// <summary>The editor's value; each editor decides what it holds.</summary>
        [Browsable(false)]
        public abstract object Value { get; set; }
    }

    /// <summary>
    /// A single-line text editor: renders &lt;input name="UniqueID" id="ClientID"&gt; and takes Text from the posted
    /// form field of that name. Derived editors (date, spin, ...) change InputType and the Value conversion.
    /// </summary>
    public abstract class ASPxTextEdit : ASPxEditBase, IPostBackDataHandler
    {
        private static readonly object EventValueChanged = new object();

        protected ASPxTextEdit() : base(HtmlTextWriterTag.Input) { }

        [DefaultValue("")]
        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>Text, or null when empty (as the real editors return).</summary>
        public override object Value
        {
            get { string t = Text; return t.Length == 0 ? null : t; }
            set { Text = value == null ? "" : Convert.ToString(value); }
        }

        /// <summary>Placeholder shown while empty.</summary>
        [DefaultValue("")]
        public string NullText
        {
            get { return (string)ViewState["NullText"] ?? ""; }
            set { ViewState["NullText"] = value; }
        }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { object o = ViewState["ReadOnly"]; return o != null && (bool)o; }
            set { ViewState["ReadOnly"] = value; }
        }

        /// <summary>Raised after a postback that changed the text.</summary>
        public event EventHandler ValueChanged
        {
            add { Events.AddHandler(EventValueChanged, value); }
            remove { Events.RemoveHandler(EventValueChanged, value); }
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            var h = (EventHandler)Events[EventValueChanged];
            if (h != null) h(this, e);
        }

        /// <summary>The input's type attribute.</summary>
        protected virtual string InputType { get { return "text"; } }

        protected override string ClientTypeName { get { return "textbox"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (NullText.Length > 0) writer.AddAttribute("placeholder", NullText);
            if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            writer.AddAttribute("onchange", "dxs.changed(" + Json.QuoteForAttribute(ClientID) + ")");
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            ClientScriptRegistrar.RegisterClientObject(this, BuildClientOptions());
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return LoadPostData(postDataKey, postCollection);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnValueChanged(EventArgs.Empty);
        }

        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || ReadOnly) return false;
            if (posted == Text) return false;
            Text = posted;
            return true;
        }
    }

    /// <summary>Text box: &lt;input type="text" name="UniqueID"&gt;. Client: GetValue/SetValue/GetText/SetText.</summary>
    public class ASPxTextBox : ASPxTextEdit
    {
        [DefaultValue(false)]
        public bool Password
        {
            get { object o = ViewState["Password"]; return o != null && (bool)o; }
            set { ViewState["Password"] = value; }
        }

        protected override string InputType { get { return Password ? "password" : "text"; } }
    }

    /// <summary>
    /// Label: a &lt;span&gt; whose text keeps its line breaks (white-space:pre-line). Text is HTML-encoded unless
    /// EncodeHtml is false. Client: GetText/SetText, GetValue/SetValue (same as the text).
    /// </summary>
    public class ASPxLabel : ASPxEditBase
    {
        public ASPxLabel() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue(""), Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public override object Value
        {
            get { return Text; }
            set { Text = value == null ? "" : Convert.ToString(value); }
        }

        [DefaultValue(true)]
        public bool EncodeHtml
        {
            get { object o = ViewState["EncodeHtml"]; return o == null || (bool)o; }
            set { ViewState["EncodeHtml"] = value; }
        }

        protected override string ClientTypeName { get { return "label"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "pre-line");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(EncodeHtml ? HttpUtility.HtmlEncode(Text) : Text);
        }
    }
}
