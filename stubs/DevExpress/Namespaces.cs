// Stand-in for the DevExpress ASP.NET controls: placeholders so that every DevExpress namespace the site imports exists.
// Each needs one public type to be importable (DevExpress.Web.Data holds the grid's data event types, GridViewEvents.cs). Distinct names, none from devexpress.md §5.1.
// When a real type is added to one of these namespaces, its placeholder may stay or go.

namespace DevExpress.Data
{
    public static class DataNamespacePlaceholder { }
    /// <summary>What a grid summary computes (ASPxSummaryItem.SummaryType).</summary>
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}
namespace DevExpress.Data.Filtering { public static class FilteringNamespacePlaceholder { } }
namespace DevExpress.Data.Linq { public static class LinqNamespacePlaceholder { } }
namespace DevExpress.Data.Linq.Helpers { public static class LinqHelpersNamespacePlaceholder { } }
namespace DevExpress.Data.PivotGrid { public static class PivotGridNamespacePlaceholder { } }
namespace DevExpress.Utils
{
    /// <summary>A three-way setting: Default leaves the decision to the control.</summary>
    public enum DefaultBoolean { True, False, Default }
}
namespace DevExpress.Export { public static class ExportNamespacePlaceholder { } }
namespace DevExpress.XtraPrinting { public static class XtraPrintingNamespacePlaceholder { } }
namespace DevExpress.Compression { public static class CompressionNamespacePlaceholder { } }
namespace DevExpress.Web.Internal { public static class WebInternalNamespacePlaceholder { } }
namespace DevExpress.Web.Bootstrap { public static class BootstrapNamespacePlaceholder { } }
