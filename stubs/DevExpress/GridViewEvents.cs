// Stand-in for the DevExpress ASP.NET controls: the grid's event argument types and delegates.
using System;

namespace DevExpress.Web
{
    /// <summary>Arguments of ASPxGridView.CustomCallback: Parameters is the client's PerformCallback argument.</summary>
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters ?? ""; }
        public string Parameters { get; private set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
}
