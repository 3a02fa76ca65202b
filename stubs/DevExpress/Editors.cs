// Stand-in for the DevExpress ASP.NET controls: editors (ASPxEditBase, ASPxTextEdit, ASPxTextBox, ASPxSpinEdit, ASPxDateEdit,
// ASPxCheckBox) and ASPxLabel. Each editor is an input named by its UniqueID; the posted value becomes its Text/Value.
//
// Markup:
//   <dx:ASPxTextBox ID="acc_name_add" runat="server" NullText="...">
//     <ValidationSettings><RequiredField IsRequired="True" ErrorText="مطلوب" /></ValidationSettings>
//   </dx:ASPxTextBox>
//   <dx:ASPxSpinEdit ID="curr_price_value" runat="server" NumberType="Float" />
//   <dx:ASPxDateEdit ID="f_date_" runat="server" OnLoad="f_date__Load" />     (Text is yyyy-MM-dd; an HTML date input)
//   <dx:ASPxCheckBox ID="qr_bill" runat="server" Text="..." />
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>Markup: &lt;ValidationSettings&gt;&lt;RequiredField IsRequired="True" ErrorText="..." /&gt;&lt;/ValidationSettings&gt;.</summary>
    public class ValidationSettings
    {
        private RequiredFieldValidationPattern requiredField;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public RequiredFieldValidationPattern RequiredField
        {
            get { return requiredField ?? (requiredField = new RequiredFieldValidationPattern()); }
        }

        public override string ToString() { return string.Empty; }
    }

    public class RequiredFieldValidationPattern
    {
        [DefaultValue(false), NotifyParentProperty(true)]
        public bool IsRequired { get; set; }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string ErrorText { get; set; } = "";

        public override string ToString() { return string.Empty; }
    }

    /// <summary>Common base of the editors (the type of a grid's e.Editor).</summary>
    public abstract class ASPxEditBase : ASPxWebControl
    {
        private ValidationSettings validationSettings;

        protected ASPxEditBase() : base(HtmlTextWriterTag.Div) { }
        protected ASPxEditBase(HtmlTextWriterTag tag) : base(tag) { }

        /// <summary>The editor's value; each editor decides what it holds.</summary>
        [Browsable(false)]
        public abstract object Value { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public ValidationSettings ValidationSettings
        {
            get { return validationSettings ?? (validationSettings = new ValidationSettings()); }
        }

        /// <summary>False after Validate() found an error (ErrorText says which); shown next to the editor.</summary>
        [Browsable(false)]
        public bool IsValid { get; set; } = true;

        [Browsable(false)]
        public string ErrorText { get; set; } = "";

        /// <summary>Checks ValidationSettings (a required value must not be empty) and sets IsValid / ErrorText.</summary>
        public void Validate()
        {
            IsValid = true;
            ErrorText = "";
            RequiredFieldValidationPattern required = validationSettings == null ? null : validationSettings.RequiredField;
            if (required != null && required.IsRequired && (Value == null || Convert.ToString(Value, CultureInfo.InvariantCulture).Length == 0))
            {
                IsValid = false;
                ErrorText = required.ErrorText.Length > 0 ? required.ErrorText : "*";
            }
        }

        /// <summary>Renders ErrorText after the editor while it is not valid.</summary>
        protected void RenderError(HtmlTextWriter writer)
        {
            if (IsValid) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxeError");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.WriteEncodedText(ErrorText);
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// A single-line text editor: renders &lt;input name="UniqueID" id="ClientID"&gt; and takes Text from the posted
    /// form field of that name. Derived editors (date, spin) change InputType and the Value conversion.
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

        /// <summary>Client events of text editors (KeyDown, ValueChanged, ...).</summary>
        protected override ClientSideEvents CreateClientSideEvents() { return new TextEditClientSideEvents(); }

        protected override string ClientTypeName { get { return "textbox"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (NullText.Length > 0) writer.AddAttribute("placeholder", NullText);
            if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            AddInputAttributes(writer);
            writer.AddAttribute("onchange", "dxs.changed(" + Json.QuoteForAttribute(ClientID) + ")");
            writer.AddAttribute("onkeydown", "return dxs.keyDown(" + Json.QuoteForAttribute(ClientID) + ",event)");
            base.AddAttributesToRender(writer);
        }

        /// <summary>Extra attributes of the input (min, step, ...).</summary>
        protected virtual void AddInputAttributes(HtmlTextWriter writer) { }

        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            RenderError(writer);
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

    /// <summary>Text box with buttons; here a text box (the buttons' ButtonClick is not raised).</summary>
    public class ASPxButtonEdit : ASPxTextBox { }

    public class ButtonEditClickEventArgs : EventArgs
    {
        public int ButtonIndex { get; set; }
    }

    /// <summary>An editor's Validation: IsValid / ErrorText.</summary>
    public class ValidationEventArgs : EventArgs
    {
        public object Value { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }

    public enum SpinEditNumberType
    {
        Float,
        Integer,
    }

    /// <summary>
    /// Number editor: &lt;input type="number"&gt; whose posted text (invariant, "12.5") is Text. Number is the decimal value
    /// (0 when empty), Value the decimal or null.
    /// </summary>
    public class ASPxSpinEdit : ASPxTextEdit
    {
        [DefaultValue(SpinEditNumberType.Float)]
        public SpinEditNumberType NumberType
        {
            get { object o = ViewState["NumberType"]; return o == null ? SpinEditNumberType.Float : (SpinEditNumberType)o; }
            set { ViewState["NumberType"] = value; }
        }

        [Browsable(false)]
        public decimal Number
        {
            get { decimal d; return TryParse(Text, out d) ? d : 0m; }
            set { Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public override object Value
        {
            get { decimal d; return TryParse(Text, out d) ? (object)d : null; }
            set
            {
                if (value == null || value is DBNull) { Text = ""; return; }
                decimal d;
                Text = TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out d) ? d.ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static bool TryParse(string text, out decimal d)
        {
            return decimal.TryParse((text ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        protected override string InputType { get { return "number"; } }

        protected override void AddInputAttributes(HtmlTextWriter writer)
        {
            writer.AddAttribute("step", NumberType == SpinEditNumberType.Integer ? "1" : "any");
        }
    }

    /// <summary>
    /// Date editor: an HTML date input, so Text is "yyyy-MM-dd" (or empty). Date is the DateTime (DateTime.MinValue when
    /// empty), Value the DateTime or null; setting either writes Text as yyyy-MM-dd.
    /// </summary>
    public class ASPxDateEdit : ASPxTextEdit
    {
        private const string Format = "yyyy-MM-dd";

        [Browsable(false)]
        public DateTime Date
        {
            get { DateTime d; return TryParse(Text, out d) ? d : DateTime.MinValue; }
            set { Text = value == DateTime.MinValue ? "" : value.ToString(Format, CultureInfo.InvariantCulture); }
        }

        public override object Value
        {
            get { DateTime d; return TryParse(Text, out d) ? (object)d : null; }
            set
            {
                if (value == null || value is DBNull) { Text = ""; return; }
                Date = value is DateTime ? (DateTime)value : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
        }

        private static bool TryParse(string text, out DateTime d)
        {
            text = (text ?? "").Trim();
            return DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        protected override string InputType { get { return "date"; } }
    }

    /// <summary>
    /// Check box: &lt;input type="checkbox" name="UniqueID" value="1"&gt; with a label. Unchecked boxes post nothing, so the
    /// control asks for its post data on every postback. Value is the Checked bool.
    /// </summary>
    public class ASPxCheckBox : ASPxEditBase, IPostBackDataHandler
    {
        private static readonly object EventCheckedChanged = new object();

        public ASPxCheckBox() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue(false)]
        public bool Checked
        {
            get { object o = ViewState["Checked"]; return o != null && (bool)o; }
            set { ViewState["Checked"] = value; }
        }

        public override object Value
        {
            get { return Checked; }
            set { Checked = value != null && !(value is DBNull) && new CheckBoxProperties().IsChecked(value); }
        }

        [DefaultValue(""), Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public event EventHandler CheckedChanged
        {
            add { Events.AddHandler(EventCheckedChanged, value); }
            remove { Events.RemoveHandler(EventCheckedChanged, value); }
        }

        protected override string ClientTypeName { get { return "checkbox"; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Enabled) Page.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "1");
            if (Checked) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.AddAttribute("onchange", "dxs.changed(" + Json.QuoteForAttribute(ClientID) + ")");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (Text.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID + "_I");
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(Text);
                writer.RenderEndTag();
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            bool posted = postCollection[postDataKey] != null;
            if (posted == Checked) return false;
            Checked = posted;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            var h = (EventHandler)Events[EventCheckedChanged];
            if (h != null) h(this, EventArgs.Empty);
        }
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
