// Stand-in for the DevExpress ASP.NET controls: placeholders so that every DevExpress namespace the site imports exists.
// Nothing from these namespaces is used yet; each needs one public type to be importable. Distinct names, none from devexpress.md §5.1.
// When a real type is added to one of these namespaces, its placeholder may stay or go.

namespace DevExpress.Data { public static class DataNamespacePlaceholder { } }
namespace DevExpress.Data.Filtering { public static class FilteringNamespacePlaceholder { } }
namespace DevExpress.Data.Linq { public static class LinqNamespacePlaceholder { } }
namespace DevExpress.Data.Linq.Helpers { public static class LinqHelpersNamespacePlaceholder { } }
namespace DevExpress.Data.PivotGrid { public static class PivotGridNamespacePlaceholder { } }
namespace DevExpress.Utils { public static class UtilsNamespacePlaceholder { } }
namespace DevExpress.Export { public static class ExportNamespacePlaceholder { } }
namespace DevExpress.XtraPrinting { public static class XtraPrintingNamespacePlaceholder { } }
namespace DevExpress.Compression { public static class CompressionNamespacePlaceholder { } }
namespace DevExpress.Web.Data { public static class WebDataNamespacePlaceholder { } }
namespace DevExpress.Web.Internal { public static class WebInternalNamespacePlaceholder { } }
namespace DevExpress.Web.Bootstrap { public static class BootstrapNamespacePlaceholder { } }
