/*
 * Holds the picking export page's state and the pipeline that loads, sorts, filters and pages its
 * two reports. RetrieveReportFromApi fetches columns and rows, keeps the user's column order and
 * visibility, converts JSON cells to plain values, collects date, ship-via and item values, and
 * then hands over to InitializeSaveAndSort. InitSortOrderAndSave and InitSortData rebuild the
 * per-column sort states, sort keys and filters, and the result is stored in local storage.
 * FilterSortAndPaginateOutput applies the due-date range, the column filters and the sort keys to
 * Data, then recomputes the page.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using MudBlazor;
using DrararoSASI.Shared.Extensions;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    // The picking export's state and the helpers its code calls.
    public partial class PickingExport
    {
        [Inject] private IConfiguration Configuration { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private ApiClient Client { get; set; } = null!;

        private sealed record ReportLabel(string Value);
        /// <summary>
        /// The Value of each label is the key into _reports, _queries and _allowedStagesFilter;
        /// Home has no entry in _apiReports.
        /// </summary>
        private static readonly ReportLabel Home = new("Home"), MPTSummary = new("MPTSummary"), Detail = new("Detail");
        // A click on a column's sort icon: none (0) -> ascending (1) -> descending (2) -> none.
        private static readonly Dictionary<int, int> OrderStates = new() { [0] = 1, [1] = 2, [2] = 0 };
        /// <summary>
        /// The first entry, 10, is the rows-per-page fallback when no default is registered for a
        /// report.
        /// </summary>
        private static readonly int[] pageSizes = [10, 25, 50];
        private const int _defaultFilterType = 0;
        /// <summary>
        /// These are appended after "api/v1/query/" with no separator, so _apiBaseUrl must end in
        /// '/'.
        /// </summary>
        private const string _mptSummaryApi = "picking-summary", _detailApi = "picking-detail";

        private readonly FilterService _filterService = new();
        /// <summary>
        /// Only the MPTSummary and Detail keys exist. Indexing with any other label throws
        /// KeyNotFoundException, while _selectedReport yields null instead.
        /// </summary>
        private Dictionary<string, PickingReport> _apiReports = new() { [MPTSummary.Value] = new(), [Detail.Value] = new() };
        /// <summary>
        /// The constructor points all three names at one dictionary, so a change made through any
        /// of them is seen through the others.
        /// </summary>
        private Dictionary<string, PickingReport> _localReports, _reports;
        private PickingReport? _selectedReport => _reports.GetValueOrDefault(_reportLabelSelected);
        private string _reportLabelSelected = MPTSummary.Value;
        private readonly Dictionary<string, string> _queries = new() { [nameof(Report)] = "", [MPTSummary.Value] = "", [Detail.Value] = "" };
        private readonly Dictionary<string, List<string>> _allowedStagesFilter = new() { [MPTSummary.Value] = [], [Detail.Value] = [] };
        private readonly Dictionary<string, int> _defaultRowsPerPage = [];
        private readonly Dictionary<string, bool> _filterOpenStates = [];
        private List<ColumnOption> _summaryColumns = [];
        private List<string> _stockSummaryColumns = [];
        private List<string?> _requestTemplates = [];
        private List<string> _dates = [], _shipVias = [], _items = [];
        private DateTime?[]? _due;
        private bool _isLoading, _autoLoadApi, _loadReportFromLocal;
        private string? _apiBaseUrl;
        private int _defaultPageSize, _dropdownSortDir;

        // One set of reports: what is shown is what was loaded and what is kept in local storage.
        public PickingExport() => _reports = _localReports = _apiReports;

        /// <summary>
        /// Rows stay as JsonElement so that ToValue decides each cell's CLR type.
        /// </summary>
        private sealed record QueryResult(List<ColumnOption> Columns, List<Dictionary<string, JsonElement>> Rows);

        // Loads a report's columns and rows from the query API (its current address, else the whole report); the user's
        // column order and visibility stay.
        private async Task RetrieveReportFromApi(string reportLabel)
        {
            var report = _reports[reportLabel];
            // An empty CurrentApiUrl gives the whole report, for example base +
            // "api/v1/query/picking-summary" for the summary label. Otherwise the stored address,
            // with its query parts, is reused.
            var url = string.IsNullOrEmpty(report.CurrentApiUrl)
                ? $"{_apiBaseUrl}api/v1/query/{(reportLabel == MPTSummary.Value ? _mptSummaryApi : _detailApi)}" : report.CurrentApiUrl;
            var response = await Client.GetAsync<Plugin.Shared.Models.ApiResponse<QueryResult>>(url);
            // On failure, ColumnOptions and Data keep their previous content and the sort-and-save
            // step is skipped.
            if (!response.IsSuccess || response.Data is null)
            {
                ToastSvc.ShowToast(response.ErrorMessage ?? "An error occured", severity: Severity.Error);
                return;
            }
            foreach (var column in response.Data.Columns)
            {
                // Columns are matched by Id. New columns keep the API's values, and old columns
                // missing from the response disappear when the list is replaced below.
                if (report.ColumnOptions.FirstOrDefault(c => c.Id == column.Id) is { } old)
                    (column.Order, column.Visible, column.DropdownOrder) = (old.Order, old.Visible, old.DropdownOrder);
            }
            report.ColumnOptions = response.Data.Columns;
            report.Data = response.Data.Rows.Select(r => r.ToDictionary(c => c.Key, c => ToValue(c.Value))).ToList();
            // This is set only when the value is zero, so a page size the user chose survives a
            // reload.
            if (report.RowsPerPage == 0)
                report.RowsPerPage = _defaultRowsPerPage.GetValueOrDefault(reportLabel, pageSizes[0]);
            // Collects the distinct, sorted text of every non-null cell in the columns with the
            // given format.
            string[] Values(string format) => report.Data.SelectMany(r => report.ColumnOptions.Where(c => c.Format == format && r.GetValueOrDefault(c.Id!) is not null)
                .Select(c => (string)Convert.ToString(r[c.Id!]))).Distinct().Order().ToArray();
            // Dates and item ids are unioned across both reports; ship-via values are replaced,
            // and only by the summary report.
            _dates = [.. _dates.Union(Values(ColumnRegex.date))];
            if (reportLabel == MPTSummary.Value)
                _shipVias = [.. Values(ColumnRegex.text)];
            // Items are column ids of qty-format columns, not cell values.
            _items = [.. _items.Union(report.ColumnOptions.Where(c => c.Format == ColumnRegex.qty).Select(c => c.Id!))];
            await InitializeSaveAndSort(reportLabel);
        }

        /// <summary>
        /// A number that fits Int32 becomes int, for example 12 becomes 12; any other number
        /// becomes decimal, for example 12.5 becomes 12.5m. Objects, arrays and null become null.
        /// </summary>
        private static dynamic? ToValue(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.Number => value.TryGetInt32(out var i) ? i : value.GetDecimal(),
            JsonValueKind.String => value.GetString(),
            JsonValueKind.True or JsonValueKind.False => value.GetBoolean(),
            _ => null
        };

        // Columns without a place get the next one.
        private Task<List<ColumnOption>> InitializeSave(List<ColumnOption> columnOptions)
        {
            // DefaultIfEmpty makes an empty list start at 0. For example, orders [3, 0, 5, 0] give
            // next = 5, and the two zeros become 6 and 7.
            var next = columnOptions.Select(c => c.Order).DefaultIfEmpty().Max();
            foreach (var column in columnOptions.Where(c => c.Order == 0))
                column.Order = ++next;
            return Task.FromResult(columnOptions);
        }

        // Keeps the user's choices of a report (columns, sort, filters, page size) in the browser's local storage.
        private async Task SaveStateToLocal(string reportLabel)
        {
            if (!RendererInfo.IsInteractive)
                return; // prerendering: no browser yet
            var report = _reports[reportLabel];
            // Only the user's choices are stored, not Data or FilterOutput, under the key
            // "PickingExport." plus the label, for example "PickingExport.Detail".
            var state = JsonSerializer.Serialize(new { report.ColumnOptions, report.OrderStates, report.SortOrder, report.SortDropdownIds, report.ColumnFilters, report.RowsPerPage });
            await JS.InvokeVoidAsync("localStorage.setItem", $"PickingExport.{reportLabel}", state);
        }

        /// <summary>
        /// The result follows the order of columnOptions, not summaryColumns, and keeps the first
        /// column of each Id.
        /// </summary>
        private Task<List<ColumnOption>> GetSummaryColumns(List<ColumnOption> columnOptions, List<string> summaryColumns) =>
            Task.FromResult(columnOptions.Where(c => summaryColumns.Contains(c.Id!)).DistinctBy(c => c.Id).ToList());

        private void AddFilteredDateData(string reportLabel, DateTime?[] dates)
        {
            // _due is shared by both reports, but only the given report is refiltered here.
            _due = dates;
            FilterSortAndPaginateOutput(reportLabel);
        }

        // The due-date range as query parts of the query API.
        private List<string> BuildFilterQuery() =>
            [.. new[] { ("from", _due?.ElementAtOrDefault(0)), ("to", _due?.ElementAtOrDefault(1)) }
                .Where(p => p.Item2 != null).Select(p => $"{p.Item1}={p.Item2:yyyy-MM-dd}")];

        // Sort state of the sortable columns the rules allow (kept across calls), their sort keys (InitSortData), and one filter
        // per column (kept across calls); then saved.
        private Task InitSortOrderAndSave(List<ColumnOption> columnOptions, out Dictionary<string, int> orderStates, out Dictionary<string, int> sortOrder,
            out Dictionary<string, (string A, string? B)> baseFields, out List<ColumnFilter> columnFilters, ColumnRules rules)
        {
            // The report is found by reference to its current ColumnOptions list; a list that
            // belongs to no report throws InvalidOperationException.
            var report = _reports.First(r => r.Value.ColumnOptions == columnOptions);
            var oldStates = report.Value.OrderStates;
            var oldFilters = report.Value.ColumnFilters;
            report.Value.ColumnRules = rules;
            // Columns listed in restriction set 0 never get a sort state.
            var sortable = columnOptions.Where(c => c.Sortable && !rules.Restrictions.GetValueOrDefault(0, []).Contains(c.Id!)).DistinctBy(c => c.Id).ToList();
            // A column keeps its earlier state by Id, a new column starts at 0 (unsorted), and
            // states of columns that are no longer sortable are dropped.
            orderStates = sortable.ToDictionary(c => c.Id!, c => oldStates.GetValueOrDefault(c.Id!));
            sortOrder = [];
            baseFields = [];
            InitSortData(columnOptions, ref sortOrder, ref baseFields);
            // Existing filters are reused by ColumnId. New ones use operator 0 (contains) with an
            // empty value, which filtering ignores until text is entered.
            columnFilters = columnOptions.DistinctBy(c => c.Id)
                .Select(c => oldFilters.FirstOrDefault(f => f.ColumnId == c.Id) ?? new ColumnFilter { ColumnId = c.Id!, Operator = _defaultFilterType, Value = "" }).ToList();
            return SaveStateToLocal(report.Key);
        }

        // Sort keys of the visible sortable columns: priority by the sort dropdown, then column order; the sign is the column's
        // sort state (ascending +, descending -, none 0).
        private Task InitSortData(List<ColumnOption> columnOptions, ref Dictionary<string, int> sortOrder, ref Dictionary<string, (string A, string? B)> baseFields)
        {
            // Uses the same reference lookup as InitSortOrderAndSave, so columnOptions must be a
            // report's own list.
            var report = _reports.Values.First(r => r.ColumnOptions == columnOptions);
            // For example, with dropdown ["b"] and columns a, b, c at orders 1, 2, 3, the priority
            // is b, a, c.
            var columns = columnOptions.Where(c => c.Sortable && c.Visible).DistinctBy(c => c.Id)
                .OrderBy(c => report.SortDropdownIds.IndexOf(c.Id!) is var i and >= 0 ? i : int.MaxValue).ThenBy(c => c.Order).ToList();
            // Continuing the example, states a = 2, b = 1, c = 0 give b: 1, a: -2, c: 0.
            sortOrder = columns.Select((c, i) => (c.Id!, i + 1))
                .ToDictionary(x => x.Item1, x => report.OrderStates.GetValueOrDefault(x.Item1) switch { 1 => x.Item2, 2 => -x.Item2, _ => 0 });
            // The sort reads cells by A, the column id; B carries the column's name.
            baseFields = columns.ToDictionary(c => c.Id!, c => (c.Id!, c.Name));
            return Task.CompletedTask;
        }

        // The rows shown: in the due-date range, matching every column filter (contains, or equals with operator 1),
        // sorted by the sort keys (priority order; negative = descending), then paged.
        private void FilterSortAndPaginateOutput(string reportLabel)
        {
            var report = _reports[reportLabel];
            // Only the first date-format column takes part in the due-date range.
            var date = report.ColumnOptions.FirstOrDefault(c => c.Format == ColumnRegex.date)?.Id;
            IEnumerable<Dictionary<string, dynamic?>> rows = report.Data ?? [];
            // Once _due has two entries, rows whose date cell does not parse are excluded, even
            // when both bounds are null.
            if (date != null && _due is [var from, var to, ..])
                rows = rows.Where(r => DateTime.TryParse((string?)Convert.ToString(r.GetValueOrDefault(date)), out var d) && (from == null || d >= from) && (to == null || d <= to));
            // Filters with an empty value are skipped. Operator 1 compares the whole text, and any
            // other operator matches a substring; both ignore case.
            foreach (var filter in report.ColumnFilters.Where(f => !string.IsNullOrEmpty(f.Value)))
                rows = rows.Where(r => (string)Convert.ToString(r.GetValueOrDefault(filter.ColumnId)) is string text
                    && (filter.Operator == 1 ? string.Equals(text, filter.Value, StringComparison.OrdinalIgnoreCase) : text.Contains(filter.Value, StringComparison.OrdinalIgnoreCase)));
            IOrderedEnumerable<Dictionary<string, dynamic?>>? sorted = null;
            // Zero keys are skipped, and ordering by absolute value makes 1 the primary key. With
            // b: 1 and a: -2, rows are ordered ascending by b, then descending by a.
            foreach (var (key, order) in report.SortOrder.Where(s => s.Value != 0).OrderBy(s => Math.Abs(s.Value)))
            {
                // Every key of SortOrder needs an entry in BaseFields; InitSortData builds both
                // from the same columns.
                Func<Dictionary<string, dynamic?>, object?> by = r => (object?)r.GetValueOrDefault(report.BaseFields[key].A);
                sorted = sorted == null ? (order > 0 ? rows.OrderBy(by) : rows.OrderByDescending(by)) : (order > 0 ? sorted.ThenBy(by) : sorted.ThenByDescending(by));
            }
            // The deferred filters and sort all run here, once.
            report.FilterOutput = (sorted ?? rows).ToList();
            // Max keeps a zero page size from dividing by zero. For example, 23 rows at 10 per
            // page give 3 pages.
            report.TotalPages = (int)Math.Ceiling((double)report.FilterOutput.Count / Math.Max(report.RowsPerPage, 1));
            // CurrentPage is zero-based and is clamped to the last page; an empty output gives 0
            // pages and page 0.
            report.CurrentPage = Math.Clamp(report.CurrentPage, 0, Math.Max(report.TotalPages - 1, 0));
            // For example, page 2 at 10 rows per page starts at index 20, which is clamped to the
            // row count.
            report.CurrentStartIndex = Math.Clamp(report.RowsPerPage * report.CurrentPage, 0, report.FilterOutput.Count);
        }

        // The picking API answers {"success": bool, "message": text}.
        private static bool JsonIsResponseSuccessful(object? result, out string message)
        {
            // Other result types are serialized first, so they are checked the same way as a
            // JsonElement.
            var json = result is JsonElement e ? e : JsonSerializer.SerializeToElement(result);
            // A non-object answer yields the message "No answer".
            message = json.ValueKind == JsonValueKind.Object && json.TryGetProperty("message", out var m) ? m.GetString() ?? "" : "No answer";
            // Only a JSON true counts as success; a string "true" or the number 1 is a failure.
            return json.ValueKind == JsonValueKind.Object && json.TryGetProperty("success", out var s) && s.ValueKind == JsonValueKind.True;
        }

        // Orders the rows of the picking preview by their sort values, key by key.
        private static readonly IComparer<IEnumerable<dynamic>> SortKeyComparer = Comparer<IEnumerable<dynamic>>.Create((a, b) =>
            a.Zip(b, (x, y) => Comparer<object>.Default.Compare((object?)x, (object?)y)).FirstOrDefault(c => c != 0));
    }
}
