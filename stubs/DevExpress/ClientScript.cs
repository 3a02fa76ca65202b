// Stand-in for the DevExpress ASP.NET controls: puts the client script on the page and writes each control's client object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;

namespace DevExpress.Web
{
    /// <summary>
    /// The client script (Scripts/dx-standin.js, embedded) is written once per page at the top of the form, with a
    /// small style sheet. Each control then adds, as a startup script at the end of the form,
    ///   dxs.create({type,name,id,uid,props,callback,command,...}, {EventName: function(s,e){...}, ...});
    /// Init handlers, then EndCallback of the postback's target, run when the document has loaded.
    /// </summary>
    internal static class ClientScriptRegistrar
    {
        private const string ScriptKey = "DevExpressStandIn";
        private static string commonScript;

        private static string CommonScript
        {
            get
            {
                if (commonScript == null)
                {
                    using (Stream s = typeof(ClientScriptRegistrar).Assembly.GetManifestResourceStream("DevExpress.Web.Scripts.dx-standin.js"))
                    using (var reader = new StreamReader(s, Encoding.UTF8))
                    {
                        commonScript = "<style type=\"text/css\">" + Styles + "</style>\n<script type=\"text/javascript\">\n//<![CDATA[\n"
                            + reader.ReadToEnd() + "\n//]]>\n</script>\n";
                    }
                }
                return commonScript;
            }
        }

        private const string Styles =
            ".dxgv table.dxgvTable{border-collapse:collapse}" +
            ".dxgv th,.dxgv td{border:1px solid #ccc;padding:3px 6px}" +
            ".dxgv th{background:#eee;cursor:pointer}" +
            ".dxgv tr.dxgvFocusedRow td{background:#cfe2f7}" +
            ".dxgvPager a,.dxgvPager span{margin:0 3px}" +
            ".dxgvToolbar{margin:2px 0}.dxgvToolbar a{display:inline-block;margin:0 2px;padding:2px 8px;border:1px solid #bbb;background:#f4f4f4;text-decoration:none}" +
            ".dxgvDisabled{opacity:.5}.dxgvEditForm td{border:0}.dxeError,.dxgvRowError{color:#c00}" +
            ".dxpc{position:fixed;z-index:1001;top:50%;left:50%;transform:translate(-50%,-50%);background:#fff;border:1px solid #888;min-width:320px;box-shadow:0 2px 12px #0004}" +
            ".dxpcHeader{background:#eee;padding:4px 8px;font-weight:bold}.dxpcClose{float:left;text-decoration:none}.dxpcContent{padding:8px}" +
            ".dxpcModal{position:fixed;z-index:1000;inset:0;background:#0003}" +
            ".dxtv ul{list-style:none;padding-inline-start:16px;margin:0}.dxtvBtn{display:inline-block;width:1.2em}.dxtvSelected{font-weight:bold}" +
            ".dxflCaption{padding:3px 6px;white-space:nowrap}.dxflGroup{margin:4px 0}";

        /// <summary>Called from OnPreRender: the script block, and ASP.NET's __doPostBack (needed by every postback the script makes).</summary>
        public static void RegisterCommonScript(Control control)
        {
            Page page = control.Page;
            if (page == null) return;
            ClientScriptManager cs = page.ClientScript;
            if (!cs.IsClientScriptBlockRegistered(typeof(ASPxWebControl), ScriptKey))
                cs.RegisterClientScriptBlock(typeof(ASPxWebControl), ScriptKey, CommonScript, false);
            cs.GetPostBackEventReference(control, string.Empty);
        }

        /// <summary>Called from Render: the control's client object.</summary>
        public static void RegisterClientObject(ASPxWebControl control, IDictionary<string, object> options)
        {
            Page page = control.Page;
            if (page == null) return;
            var sb = new StringBuilder("dxs.create(");
            Json.Write(sb, options);
            sb.Append(", {");
            bool first = true;
            foreach (KeyValuePair<string, string> h in control.ClientSideEvents.GetHandlers())
            {
                if (!first) sb.Append(',');
                first = false;
                Json.WriteString(sb, h.Key);
                // Works both for a function expression and for a function's name.
                sb.Append(":function(s,e){return (").Append(h.Value).Append(").call(s,s,e);}");
            }
            sb.Append("});");
            page.ClientScript.RegisterStartupScript(typeof(ASPxWebControl), "dxs:" + control.UniqueID, sb.ToString(), true);
        }
    }

    /// <summary>Minimal JSON writer for the client options and JSProperties (safe inside a script block and an HTML attribute).</summary>
    internal static class Json
    {
        /// <summary>A JS string literal in single quotes with no ", ', &amp;, &lt;, &gt; left: safe in any HTML attribute.</summary>
        public static string QuoteForAttribute(string s)
        {
            string q = Quote(s).Replace("\\\"", "\\u0022");
            return "'" + q.Substring(1, q.Length - 2) + "'";
        }

        public static string Quote(string s)
        {
            var sb = new StringBuilder();
            WriteString(sb, s);
            return sb.ToString();
        }

        public static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '<': case '>': case '&': case '\'': case '\u2028': case '\u2029':
                        sb.Append("\\u").Append(((int)c).ToString("x4")); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static void Write(StringBuilder sb, object value)
        {
            if (value == null || value is DBNull) { sb.Append("null"); return; }
            if (value is string) { WriteString(sb, (string)value); return; }
            if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
            if (value is char) { WriteString(sb, value.ToString()); return; }
            if (value is DateTime) { WriteString(sb, ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)); return; }
            if (value is Enum) { WriteString(sb, value.ToString()); return; }
            if (value is double || value is float)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d)) sb.Append("null");
                else sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (value is IConvertible && IsNumber(value))
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            var dict = value as IDictionary;
            if (dict != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
                return;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
                return;
            }
            WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
