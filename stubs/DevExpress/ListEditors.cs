// Stand-in for the DevExpress ASP.NET controls: list editors (ASPxComboBox, ASPxRadioButtonList), their items and events.
//
// Markup:
//   <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comps" TextField="name" ValueField="id"
//       ValueType="System.Int32" IncrementalFilteringMode="Contains" OnItemsRequestedByFilterCondition="...">
//     <Items><dx:ListEditItem Text="رئيسي" Value="0" /></Items>
//   </dx:ASPxComboBox>
//   <dx:ASPxRadioButtonList ID="printer_type" runat="server" RepeatDirection="Horizontal">
//     <Items><dx:ListEditItem Text="A4" Value="1" /><dx:ListEditItem Text="حراري" Value="2" /></Items>
//   </dx:ASPxRadioButtonList>
// The combo box is a <select name="UniqueID">, the radio list radio inputs named UniqueID; the posted string is matched
// to an item's value (as invariant text), so Value is that item's value (typed as bound, or by ValueType).
// Combo box postbacks (__EVENTTARGET = its UniqueID): "custom|param" raises Callback (client: cmb.PerformCallback(param));
// "filter|text" raises ItemsRequestedByFilterCondition (rendered filter box: Enter posts it).
// Items (and the value) are kept in view state; with DataSourceID and no items they are bound when first needed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>An item of a list editor: Text and Value (a markup Value is a string unless the editor has a ValueType).</summary>
    public class ListEditItem
    {
        public ListEditItem() { Text = ""; }
        public ListEditItem(string text) : this(text, text) { }
        public ListEditItem(string text, object value) { Text = text ?? ""; Value = value; }

        [DefaultValue(""), Localizable(true)]
        public string Text { get; set; }

        [DefaultValue(null)]
        public object Value { get; set; }

        /// <summary>Whether two values are the same, comparing as invariant text when the types differ ("1" and 1).</summary>
        internal static bool SameValue(object a, object b)
        {
            if (a == null || a is DBNull) return b == null || b is DBNull;
            if (b == null || b is DBNull) return false;
            return a.Equals(b) || DataSourceHelper.KeyText(a) == DataSourceHelper.KeyText(b);
        }

        internal static object ConvertValue(object value, Type type) { return DataSourceHelper.ConvertValue(value, type); }

        public override string ToString() { return Text; }
    }

    public class ListEditItemCollection : CollectionBase
    {
        public ListEditItem this[int index] { get { return (ListEditItem)List[index]; } }

        public ListEditItem Add(ListEditItem item) { List.Add(item); return item; }
        public ListEditItem Add(string text) { return Add(new ListEditItem(text)); }
        public ListEditItem Add(string text, object value) { return Add(new ListEditItem(text, value)); }
        public int IndexOf(ListEditItem item) { return List.IndexOf(item); }

        public ListEditItem FindByValue(object value)
        {
            int i = IndexOfValue(value);
            return i < 0 ? null : this[i];
        }

        public ListEditItem FindByText(string text)
        {
            foreach (ListEditItem item in this) if (item.Text == text) return item;
            return null;
        }

        internal int IndexOfValue(object value)
        {
            if (value == null || value is DBNull) return -1;
            for (int i = 0; i < Count; i++) if (ListEditItem.SameValue(this[i].Value, value)) return i;
            return -1;
        }

        /// <summary>Adds one item per data row: Text from textField (else the first column), Value from valueField (else the text).</summary>
        internal static void Bind(ListEditItemCollection items, object data, string textField, string valueField, Type valueType)
        {
            DataTable table = DataSourceHelper.ToTable(data, "");
            if (table == null) return;
            foreach (DataRow row in table.Rows)
            {
                object text = Field(row, textField);
                object value = valueField.Length > 0 ? Field(row, valueField) : text;
                if (value is DBNull) value = null;
                items.Add(new ListEditItem(DataSourceHelper.KeyText(text), valueType == null ? value : DataSourceHelper.ConvertValue(value, valueType)));
            }
        }

        private static object Field(DataRow row, string name)
        {
            if (string.IsNullOrEmpty(name)) return row.Table.Columns.Count > 0 ? row[0] : null;
            if (!row.Table.Columns.Contains(name)) throw new ArgumentException("The data has no field named '" + name + "'.");
            return row[name];
        }

        internal object SaveState()
        {
            var state = new object[Count * 2];
            for (int i = 0; i < Count; i++)
            {
                state[2 * i] = this[i].Text;
                state[2 * i + 1] = this[i].Value is DBNull ? null : this[i].Value;
            }
            return state;
        }

        internal void LoadState(object[] state)
        {
            Clear();
            for (int i = 0; i + 1 < state.Length; i += 2) Add((string)state[i], state[i + 1]);
        }
    }

    /// <summary>
    /// Base of the list editors: Items (from markup, code, or a data source with TextField/ValueField), Value,
    /// SelectedIndex, Text, and the posted value.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public abstract class ASPxListEdit : ASPxEditBase, IPostBackDataHandler
    {
        private static readonly object EventSelectedIndexChanged = new object();
        private static readonly object EventValueChanged = new object();

        private ListEditItemCollection items;
        private object dataSource;
        private bool itemsBound;
        private bool itemsFromState;

        protected ASPxListEdit(HtmlTextWriterTag tag) : base(tag) { }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), MergableProperty(false)]
        public ListEditItemCollection Items
        {
            get { return items ?? (items = new ListEditItemCollection()); }
        }

        [DefaultValue(""), IDReferenceProperty(typeof(DataSourceControl))]
        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? ""; }
            set { ViewState["DataSourceID"] = value; }
        }

        /// <summary>DataTable, DataView, a data source control, ... (set on each request; bound by DataBind / DataBindItems).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        [DefaultValue("")]
        public string TextField
        {
            get { return (string)ViewState["TextField"] ?? ""; }
            set { ViewState["TextField"] = value; }
        }

        [DefaultValue("")]
        public string ValueField
        {
            get { return (string)ViewState["ValueField"] ?? ""; }
            set { ViewState["ValueField"] = value; }
        }

        /// <summary>The type values are converted to (items and posted values); null keeps them as they are.</summary>
        [DefaultValue(null), TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType
        {
            get { return (Type)ViewState["ValueType"]; }
            set { ViewState["ValueType"] = value; }
        }

        /// <summary>The selected value (typed as the item's value, or by ValueType), or null.</summary>
        [Browsable(false)]
        public override object Value
        {
            get
            {
                object v = ViewState["Value"];
                return ValueType == null ? v : DataSourceHelper.ConvertValue(v, ValueType);
            }
            set { ViewState["Value"] = value is DBNull ? null : value; }
        }

        [Browsable(false)]
        public int SelectedIndex
        {
            get { EnsureItems(); return Items.IndexOfValue(Value); }
            set { EnsureItems(); Value = value >= 0 && value < Items.Count ? Items[value].Value : null; }
        }

        [Browsable(false)]
        public ListEditItem SelectedItem
        {
            get { int i = SelectedIndex; return i < 0 ? null : Items[i]; }
        }

        /// <summary>The selected item's text; setting it selects the item with that text, else keeps the text as the value.</summary>
        [Browsable(false)]
        public string Text
        {
            get
            {
                ListEditItem item = SelectedItem;
                return item != null ? item.Text : DataSourceHelper.KeyText(Value);
            }
            set
            {
                EnsureItems();
                ListEditItem item = Items.FindByText(value ?? "");
                Value = item != null ? item.Value : (string.IsNullOrEmpty(value) ? null : value);
            }
        }

        public event EventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }

        public event EventHandler ValueChanged
        {
            add { Events.AddHandler(EventValueChanged, value); }
            remove { Events.RemoveHandler(EventValueChanged, value); }
        }

        /// <summary>Raises DataBinding (and binds child expressions), then replaces Items with the data's items.</summary>
        public override void DataBind()
        {
            base.DataBind();
            DataBindItems();
        }

        /// <summary>Replaces Items with the items of DataSource, or of the DataSourceID control.</summary>
        public void DataBindItems()
        {
            object data = dataSource;
            if (data == null && DataSourceID.Length > 0) data = DataSourceHelper.FindDataSource(this, DataSourceID, GetType().Name);
            itemsBound = true;
            if (data == null) return;
            Items.Clear();
            ListEditItemCollection.Bind(Items, data, TextField, ValueField, ValueType);
        }

        /// <summary>Binds the items from the data source when there are none yet in this request (nor from view state).</summary>
        protected void EnsureItems()
        {
            if (itemsBound || itemsFromState || Items.Count > 0) return;
            if (dataSource != null || DataSourceID.Length > 0) DataBindItems();
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureItems();
            base.OnPreRender(e);
        }

        /// <summary>The posted value string ("" for none) became the value: an item's value, or the text converted to ValueType.</summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || !Enabled) return false;
            EnsureItems();
            object old = Value;
            ListEditItem item = posted.Length == 0 ? null : Items.FindByValue(posted) ?? FindRequestedItem(posted);
            Value = item != null ? item.Value : (posted.Length == 0 ? null : DataSourceHelper.ConvertValue(posted, ValueType));
            return !ListEditItem.SameValue(old, Value);
        }

        /// <summary>Combo box: asks ItemRequestedByValue for an item not in the list.</summary>
        protected virtual ListEditItem FindRequestedItem(string value) { return null; }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return LoadPostData(postDataKey, postCollection);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            var h = (EventHandler)Events[EventSelectedIndexChanged];
            if (h != null) h(this, EventArgs.Empty);
            h = (EventHandler)Events[EventValueChanged];
            if (h != null) h(this, EventArgs.Empty);
        }

        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            object itemsState = items == null || items.Count == 0 ? null : items.SaveState();
            return baseState == null && itemsState == null ? null : new Pair(baseState, itemsState);
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = savedState as Pair;
            if (pair == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(pair.First);
            var state = pair.Second as object[];
            if (state != null)
            {
                Items.LoadState(state);
                itemsFromState = true;
            }
        }

        /// <summary>The option value attribute for a value.</summary>
        protected static string ValueText(object value) { return DataSourceHelper.KeyText(value); }

        protected override void AddClientOptions(IDictionary<string, object> options)
        {
            options["callbackPrefix"] = "custom|";
        }
    }

    /// <summary>Accepted for markup; filtering is done by the page's filter box and ItemsRequestedByFilterCondition.</summary>
    public enum IncrementalFilteringMode
    {
        None,
        StartsWith,
        Contains,
    }

    public class ListEditItemsRequestedByFilterConditionEventArgs : EventArgs
    {
        public ListEditItemsRequestedByFilterConditionEventArgs(string filter, int beginIndex, int endIndex)
        {
            Filter = filter ?? "";
            BeginIndex = beginIndex;
            EndIndex = endIndex;
        }

        public string Filter { get; private set; }
        public int BeginIndex { get; private set; }
        public int EndIndex { get; private set; }
    }

    public delegate void ListEditItemsRequestedByFilterConditionEventHandler(object source, ListEditItemsRequestedByFilterConditionEventArgs e);

    public class ListEditItemRequestedByValueEventArgs : EventArgs
    {
        public ListEditItemRequestedByValueEventArgs(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public delegate void ListEditItemRequestedByValueEventHandler(object source, ListEditItemRequestedByValueEventArgs e);

    /// <summary>
    /// Combo box: a &lt;select&gt; (an empty first option while nothing is selected). Client: GetValue/SetValue, GetText,
    /// GetSelectedIndex/SetSelectedIndex, PerformCallback(param). With an ItemsRequestedByFilterCondition handler a filter
    /// box is shown: Enter posts "filter|text" (at least FilterMinLength characters), the handler rebinds the items.
    /// </summary>
    public class ASPxComboBox : ASPxListEdit, IPostBackEventHandler
    {
        private static readonly object EventCallback = new object();
        private static readonly object EventItemsRequestedByFilterCondition = new object();
        private static readonly object EventItemRequestedByValue = new object();

        public ASPxComboBox() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue(0)]
        public int FilterMinLength
        {
            get { object o = ViewState["FilterMinLength"]; return o == null ? 0 : (int)o; }
            set { ViewState["FilterMinLength"] = value; }
        }

        [DefaultValue(IncrementalFilteringMode.None)]
        public IncrementalFilteringMode IncrementalFilteringMode { get; set; }

        /// <summary>Raised by "custom|param" (client: PerformCallback(param)).</summary>
        public event CallbackEventHandlerBase Callback
        {
            add { Events.AddHandler(EventCallback, value); }
            remove { Events.RemoveHandler(EventCallback, value); }
        }

        public event ListEditItemsRequestedByFilterConditionEventHandler ItemsRequestedByFilterCondition
        {
            add { Events.AddHandler(EventItemsRequestedByFilterCondition, value); }
            remove { Events.RemoveHandler(EventItemsRequestedByFilterCondition, value); }
        }

        /// <summary>Raised for a posted value that no item has, so the handler can bind the item for it.</summary>
        public event ListEditItemRequestedByValueEventHandler ItemRequestedByValue
        {
            add { Events.AddHandler(EventItemRequestedByValue, value); }
            remove { Events.RemoveHandler(EventItemRequestedByValue, value); }
        }

        protected override ListEditItem FindRequestedItem(string value)
        {
            var h = (ListEditItemRequestedByValueEventHandler)Events[EventItemRequestedByValue];
            if (h == null) return null;
            h(this, new ListEditItemRequestedByValueEventArgs(value));
            return Items.FindByValue(value);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument ?? "";
            int bar = argument.IndexOf('|');
            string command = bar < 0 ? argument : argument.Substring(0, bar);
            string parameter = bar < 0 ? "" : argument.Substring(bar + 1);
            if (command == "filter")
            {
                var h = (ListEditItemsRequestedByFilterConditionEventHandler)Events[EventItemsRequestedByFilterCondition];
                if (h != null) h(this, new ListEditItemsRequestedByFilterConditionEventArgs(parameter, 0, int.MaxValue));
                ViewState["Filter"] = parameter;
            }
            else
            {
                var h = (CallbackEventHandlerBase)Events[EventCallback];
                if (h != null) h(this, new CallbackEventArgsBase(command == "custom" ? parameter : argument));
            }
        }

        protected override ClientSideEvents CreateClientSideEvents() { return new TextEditClientSideEvents(); }

        protected override string ClientTypeName { get { return "combobox"; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Events[EventItemsRequestedByFilterCondition] != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "search");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_F");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, (string)ViewState["Filter"] ?? "");
                writer.AddAttribute("placeholder", "\u2026");
                writer.AddAttribute("onkeydown", "return dxs.comboFilter(" + Json.QuoteForAttribute(ClientID) + ",event," + FilterMinLength.ToString(CultureInfo.InvariantCulture) + ")");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.AddAttribute("onchange", "dxs.changed(" + Json.QuoteForAttribute(ClientID) + ")");
            writer.AddAttribute("onkeydown", "return dxs.keyDown(" + Json.QuoteForAttribute(ClientID) + ",event)");
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            object value = Value;
            int selected = Items.IndexOfValue(value);
            if (selected < 0) RenderOption(writer, value == null ? "" : ValueText(value), value == null ? "" : ValueText(value), true);
            for (int i = 0; i < Items.Count; i++) RenderOption(writer, ValueText(Items[i].Value), Items[i].Text, i == selected);
            writer.RenderEndTag();
            RenderError(writer);
        }

        private static void RenderOption(HtmlTextWriter writer, string value, string text, bool selected)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            if (selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }
    }

    /// <summary>Radio button list: one radio input per item, named UniqueID. Client: GetValue/SetValue, GetSelectedIndex.</summary>
    public class ASPxRadioButtonList : ASPxListEdit
    {
        public ASPxRadioButtonList() : base(HtmlTextWriterTag.Span) { }

        [DefaultValue(RepeatDirection.Vertical)]
        public RepeatDirection RepeatDirection
        {
            get { object o = ViewState["RepeatDirection"]; return o == null ? RepeatDirection.Vertical : (RepeatDirection)o; }
            set { ViewState["RepeatDirection"] = value; }
        }

        protected override string ClientTypeName { get { return "radiolist"; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0 && RepeatDirection == RepeatDirection.Vertical) writer.WriteBreak();
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "radio");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, ValueText(Items[i].Value));
                if (i == selected) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                writer.AddAttribute("onchange", "dxs.changed(" + Json.QuoteForAttribute(ClientID) + ")");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.WriteEncodedText(Items[i].Text);
                writer.RenderEndTag();
            }
            RenderError(writer);
        }
    }
}
