namespace zalvoTro.Report.Models
{
    // What the picking export (Pages/PickingExport) reads per column of its query API.
    public partial class ColumnOption
    {
        public string? Group { get; set; }
        public string? DefaultValue { get; set; }
        public bool Sortable { get; set; }
        /// <summary>
        /// Columns with a value above 0 form the sort dropdown (OnSortBySortDropdown), in ascending
        /// DropdownOrder.
        /// </summary>
        public int DropdownOrder { get; set; }
        /// <summary>
        /// 0 means no place yet: InitializeSave gives such columns places after the highest Order
        /// in the list.
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// New columns start shown; RetrieveReportFromApi then copies a stored Visible over this
        /// for columns the report already knew.
        /// </summary>
        public bool Visible { get; set; } = true;
    }

    // The Format codes of the query API's columns.
    public static class ColumnRegex
    {
        public const string sold = "sold";
        public const string qty = "qty";
        public const string date = "date";
        public const string text = "text";
        public const string integer = "integer";
    }

    public static class ColumnLabels
    {
        public const string shipDate = "shipDate";
    }

    public sealed record CategoryType(string Name)
    {
        public static readonly CategoryType WorkFlow = new("WorkFlow");
    }

    // Column ids a report's sort may not use: 0 never a summary column, 1 keys of the MPT summary, 2 mandatory, 3 exempt.
    public class ColumnRules
    {
        public Dictionary<int, HashSet<string>> Restrictions { get; set; } = [];
    }

    // One report of the picking export (MPT summary or detail): its columns, rows and the user's sort, filters and page.
    public class PickingReport
    {
        public List<ColumnOption> ColumnOptions = [];
        public List<Dictionary<string, dynamic?>>? Data;
        public List<Dictionary<string, dynamic?>> IncompleteRowData = [];
        public List<Dictionary<string, dynamic?>> FilterOutput = [];
        /// <summary>
        /// Column id to sort state: 0 none, 1 ascending, 2 descending.
        /// </summary>
        public Dictionary<string, int> OrderStates = [];
        /// <summary>
        /// Column id to signed sort priority, e.g. 2 = second key ascending, -1 = first key
        /// descending, 0 = not sorted on.
        /// </summary>
        public Dictionary<string, int> SortOrder = [];
        /// <summary>
        /// Column id to (row key the sort reads, column name); holds the same keys as SortOrder.
        /// </summary>
        public Dictionary<string, (string A, string? B)> BaseFields = [];
        public List<ColumnFilter> ColumnFilters = [];
        public ColumnRules? ColumnRules;
        public List<string> SortDropdownIds = [];
        /// <summary>
        /// -1 means no template chosen; a manual column change sets it back to -1.
        /// </summary>
        public int SelectedTemplId = -1;
        public int RowsPerPage, CurrentPage, TotalPages, CurrentStartIndex;
        /// <summary>
        /// Empty means RetrieveReportFromApi asks for the whole report at the default address.
        /// </summary>
        public string CurrentApiUrl = string.Empty;
    }
}
