// Stand-in for the DevExpress ASP.NET controls: ClientSideEvents, the bag of client handlers every control has.
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Web
{
    /// <summary>
    /// Client handlers as markup writes them: a function expression ("function(s,e){...}") or a function's name.
    /// The client script calls each as handler(s, e) with s = the client object.
    /// One class serves all controls, because markup parsing sees the declared property type: to support a new
    /// event name, add a property here (one line, like those below). Types that code casts to (e.g. a future
    /// TextEditClientSideEvents) derive from this one and are returned by the control's CreateClientSideEvents().
    /// </summary>
    public class ClientSideEvents
    {
        private readonly Dictionary<string, string> handlers = new Dictionary<string, string>();

        protected string GetHandler(string name)
        {
            string value;
            return handlers.TryGetValue(name, out value) ? value : "";
        }

        protected void SetHandler(string name, string value)
        {
            if (string.IsNullOrEmpty(value)) handlers.Remove(name);
            else handlers[name] = value;
        }

        /// <summary>The handlers that are set, by event name.</summary>
        public IEnumerable<KeyValuePair<string, string>> GetHandlers() { return handlers; }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string Init { get { return GetHandler("Init"); } set { SetHandler("Init", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string Click { get { return GetHandler("Click"); } set { SetHandler("Click", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string EndCallback { get { return GetHandler("EndCallback"); } set { SetHandler("EndCallback", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string ValueChanged { get { return GetHandler("ValueChanged"); } set { SetHandler("ValueChanged", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string SelectedIndexChanged { get { return GetHandler("SelectedIndexChanged"); } set { SetHandler("SelectedIndexChanged", value); } }

        /// <summary>Editors: e.htmlEvent is the browser's keydown event.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string KeyDown { get { return GetHandler("KeyDown"); } set { SetHandler("KeyDown", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string GotFocus { get { return GetHandler("GotFocus"); } set { SetHandler("GotFocus", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string LostFocus { get { return GetHandler("LostFocus"); } set { SetHandler("LostFocus", value); } }

        /// <summary>Callback panel, grid: before the postback; e.command is the argument.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string BeginCallback { get { return GetHandler("BeginCallback"); } set { SetHandler("BeginCallback", value); } }

        /// <summary>Grid: after a row click focused another row.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string FocusedRowChanged { get { return GetHandler("FocusedRowChanged"); } set { SetHandler("FocusedRowChanged", value); } }

        /// <summary>Grid: e.visibleIndex.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string RowDblClick { get { return GetHandler("RowDblClick"); } set { SetHandler("RowDblClick", value); } }

        /// <summary>Grid: e.item.name; e.processOnServer = false keeps the click on the client.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string ToolbarItemClick { get { return GetHandler("ToolbarItemClick"); } set { SetHandler("ToolbarItemClick", value); } }

        /// <summary>Tree view: e.node (name, GetText()); e.processOnServer = false keeps the click on the client.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string NodeClick { get { return GetHandler("NodeClick"); } set { SetHandler("NodeClick", value); } }

        /// <summary>Upload control: after the postback that carried the file; e.callbackData, e.isValid.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string FileUploadComplete { get { return GetHandler("FileUploadComplete"); } set { SetHandler("FileUploadComplete", value); } }

        /// <summary>Popup: after Show(); CloseUp after Hide() or the close button.</summary>
        [DefaultValue(""), NotifyParentProperty(true)]
        public string Shown { get { return GetHandler("Shown"); } set { SetHandler("Shown", value); } }

        [DefaultValue(""), NotifyParentProperty(true)]
        public string CloseUp { get { return GetHandler("CloseUp"); } set { SetHandler("CloseUp", value); } }

        public override string ToString() { return string.Empty; }
    }

    /// <summary>The client events of text editors (text box, spin, date, combo box); code casts to this type.</summary>
    public class TextEditClientSideEvents : ClientSideEvents
    {
    }
}
