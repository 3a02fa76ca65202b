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

        public override string ToString() { return string.Empty; }
    }
}
