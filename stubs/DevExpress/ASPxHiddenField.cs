// Stand-in for the DevExpress ASP.NET controls: ASPxHiddenField, a bag of values that travels with the page.
//
// Markup: <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
// Renders one <input type="hidden" name="UniqueID"> holding the values as a JSON object ({"cbVal":"0"}); the client
// object (hf.Set/Get/Contains/Remove/Clear) edits that JSON, and the server reads it back on the next postback.
// Values are strings, numbers, booleans or null (JSON numbers come back as int, long or decimal).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace DevExpress.Web
{
    public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
    {
        private Dictionary<string, object> values;

        public ASPxHiddenField() : base(HtmlTextWriterTag.Input) { }

        private Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    Parse((string)ViewState["Json"]);
                }
                return values;
            }
        }

        public object this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        /// <summary>The value under key, or null.</summary>
        public object Get(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) ? v : null;
        }

        public bool TryGet(string key, out object value)
        {
            return Values.TryGetValue(key, out value);
        }

        public void Set(string key, object value)
        {
            Values[key] = value;
        }

        public bool Contains(string key) { return Values.ContainsKey(key); }

        public void Remove(string key) { Values.Remove(key); }

        public void Clear() { Values.Clear(); }

        public int Count { get { return Values.Count; } }

        private void Parse(string json)
        {
            values = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(json)) return;
            var parsed = new JavaScriptSerializer().DeserializeObject(json) as IDictionary<string, object>;
            if (parsed == null) return;
            foreach (KeyValuePair<string, object> kv in parsed) values[kv.Key] = kv.Value;
        }

        private string ToJson()
        {
            var sb = new StringBuilder();
            Json.Write(sb, Values);
            return sb.ToString();
        }

        protected override object SaveViewState()
        {
            // The values also stay in view state, for a postback that does not carry the input (e.g. a link redirect back).
            if (values != null) ViewState["Json"] = ToJson();
            return base.SaveViewState();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted != null) Parse(posted);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override string ClientTypeName { get { return "hiddenfield"; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, ToJson());
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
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
