// Stand-in for Telerik UI for Blazor (not served by any registry here): the types that BraveTo's pages
// use, written from their calls.
using System.Collections;

namespace Telerik.Blazor
{
    /// <summary>
    /// Each enum holds only the member that the pages use, while Telerik's own enums have more,
    /// such as other loader types and scroll modes.
    /// </summary>
    public enum LoaderType { ConvergingSpinner }
    public enum GridScrollMode { Scrollable }
    public enum GridFilterMode { FilterRow }
    public enum StringFilterOperator { Contains }
    public enum DropDownScrollMode { Virtual }
    public enum NotificationHorizontalPosition { Center }
    public enum NotificationVerticalPosition { Top }
}

namespace Telerik.DataSource
{
    public enum FilterOperator { Contains }

    public class FilterDescriptor
    {
        public string Member { get; set; }
        public object Value { get; set; }
    }

    public class DataSourceRequest
    {
        public List<FilterDescriptor> Filters { get; set; } = new();
        public int PageSize { get; set; }
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }
}

namespace Telerik.DataSource.Extensions
{
    using Telerik.Blazor.Components;

    public static class QueryableExtensions
    {
        // Keeps the items whose Member contains each filter's text, counts them, then returns the
        // first page.
        public static DataSourceResult ToDataSourceResult(this IEnumerable source, DataSourceRequest request)
        {
            // Each filter here acts as a case-insensitive contains, and there is no Page, unlike
            // Telerik's own ToDataSourceResult, which applies each filter's operator and also
            // sorts, groups and pages by Page.
            var items = source.Cast<object>()
                .Where(item => request.Filters.All(filter => Fields.Contains(item, filter.Member, filter.Value?.ToString())))
                .ToList();
            return new DataSourceResult { Total = items.Count, Data = items.Take(request.PageSize).ToList() };
        }
    }
}

namespace Telerik.SvgIcons
{
    public record SvgIcon(string Glyph)
    {
        public static SvgIcon Trash { get; } = new("🗑");
        public override string ToString() => Glyph;
    }
}

namespace Telerik.Blazor.Components
{
    public class GridCommandEventArgs
    {
        public object Item { get; set; }
    }

    public class ComboBoxReadEventArgs
    {
        public Telerik.DataSource.DataSourceRequest Request { get; set; }
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    public class NotificationModel
    {
        public string Text { get; set; }
        public int CloseAfter { get; set; }
        public string ThemeColor { get; set; }
        public bool Closable { get; set; }
    }

    // Reads an item's property by the name that a Field, TextField or ValueField parameter gives.
    internal static class Fields
    {
        public static object Read(object item, string name) =>
            name == null ? null : item?.GetType().GetProperty(name)?.GetValue(item);

        public static string Text(object item, string name) => Read(item, name)?.ToString() ?? "";

        public static bool Contains(object item, string name, string text) =>
            Text(item, name).Contains(text ?? "", StringComparison.OrdinalIgnoreCase);
    }
}
