// Stand-in for OWIN / ASP.NET Identity (Microsoft.Owin, Microsoft.Owin.Host.SystemWeb, Microsoft.AspNet.Identity.Owin; not served):
// the request's OWIN context (an environment dictionary kept in HttpContext.Items) and the user manager stored in it.
using System.Collections.Generic;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment) { Environment = environment; }

        public IDictionary<string, object> Environment { get; private set; }

        public T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        // One environment per request, as the OWIN host keeps it.
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            var environment = context.Items["owin.Environment"] as IDictionary<string, object>;
            if (environment == null) context.Items["owin.Environment"] = environment = new Dictionary<string, object>();
            return new OwinContext(environment);
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinContextExtensions
    {
        // The manager registered for the request under its type's name (null when none was).
        public static T GetUserManager<T>(this IOwinContext context)
        {
            return context.Get<T>("AspNet.Identity.Owin:" + typeof(T).AssemblyQualifiedName);
        }
    }
}
