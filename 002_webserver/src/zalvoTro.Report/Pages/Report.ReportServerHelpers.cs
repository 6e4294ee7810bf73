using System.Globalization;
using System.Text.Json;
using MudBlazor;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// The report-server part of the page (Report.ReportServer.cs): its names for the page's state and services,
// and the few helpers it calls. Its start-up is the page's one OnInitializedAsync: with no SQL report server in this host
// GarpHelper.GetData has no data, the page keeps its model, and LoadSchedule runs the page's start-up (StartAsync).
// Its WebSocket and REST paths (report rows over a socket, locked answers, saved answers and views from a settings API)
// are not called: the page runs reports through the ERP and keeps answers and views in the plug-in's files.
public partial class Report
{
    /// <summary>
    /// A new set is built from savedAnswers on every access.
    /// </summary>
    private HashSet<string> _userDialogAnswerKeys => savedAnswers.Keys.ToHashSet();
    private int? PageDisplayRow { get => rowsPerPage; set => rowsPerPage = value ?? rowsPerPage; }
    private bool _hasCategory => groupedColumnIds.Any();
    private GridState<DynamicRow>? _gridState;
    private GridData<DynamicRow>? _gridData;
    private string _indexLabel = "", _preLockCurrentServiceLabel = "", _preLockServiceDuration = "";
    private bool _isWebsocketClosed;

    private HttpClient ApiHttpClient => GARPAppPluginService.ApiHttpClient;
    private string UserId => GARPAppPluginService.UserId;
    private string CompanyCode => GARPAppPluginService.CompanyId;
    /// <summary>
    /// A new record is created on each access, so Conditions is always empty and the start-up
    /// filter list is empty. The code falls back from ReportId to the model Id and then to "".
    /// </summary>
    private ReportParams PluginParams => new(ReportId ?? reportModel.Id ?? "", "", new());
    private Task OnSearchTextChangedAsync() => ReloadGridAsync();
    private Task DisposeResourcesAsync() => Task.CompletedTask; // the page holds nothing else to release
    private Task LoadSchedule() => started = StartAsync(); // set before the first render (GenerateReport answers at once)
    private void SetProcessing(bool busy) => SetLoading(busy);
    private Task ShowMessageAsync(string text) { Snackbar.Add(text, Severity.Info); return Task.CompletedTask; }

    // the report named on the page (?report=), the project (none in this host) and the report server's conditions
    private sealed record ReportParams(string Rptcode, string Projcode, Dictionary<string, string> Conditions);

    // operators 1 contains, 2 equals, 3 not equals, 4 starts with, 5 greater than, 6 less than (ColumnFilter.Operator)
    private enum FilterOperator { Contains = 1, Equals, NotEquals, StartsWith, GreaterThan, LessThan }

    // the socket's messages only refresh what the page shows
    private void ReceiveRow() => StateHasChanged();
    private void ReceiveRowCount() => StateHasChanged();
    private void ReceiveHeightAdjust() => StateHasChanged();
    private void ReceiveQueryExecute() => StateHasChanged();
    private void ReceiveExcelDownload() => StateHasChanged();
    private void ReceiveReportView() => StateHasChanged();
    private void ReceiveStatusAsync() => StateHasChanged();
    private Task ResetQueryResult() => ReloadGridAsync();
    private Task ReceiveQuery() => ReloadGridAsync();
    private Task ResetReloadResult() => ReloadGridAsync();
    private Task ReceiveReload() => ReloadGridAsync();

    // the session route of the host (api/session/end/{id}); the report socket on the host the page talks to
    private string _sessionEndpoint => a.ho.쟓쟏().Replace("start", "end/");
    /// <summary>
    /// The socket uses the API client's host with a plain ws scheme. With no BaseAddress, the URI
    /// has no host and the constructor throws inside WaitWebSocketAsync's try.
    /// </summary>
    private string _webSocketUrlPrefix => "ws://" + ApiHttpClient.BaseAddress?.Authority + "/ws/REPORT.";
    private const string _webSocketUrlSuffix = "/";
    private const string apiURL = "api/";
    private const string _reportsettinglockeddialoganswer = "reportsetting/lockeddialoganswer";
    private const string _reportsettinguserdialoganswer = "reportsetting/userdialoganswer";
    private const string _reportsettinguserreportview = "reportsetting/userreportview";
    private const string _deleteSessionError = "[DeleteSession] ", _applyMessageError = "[ApplyWebSocketMessage] ";

    // the socket's message heads (their lengths are the ones ApplyWebSocketMessage cuts off)
    private const string _row = "ROW", _grid = "GRID:", _reportView = "VIEW:", _message = "MESSAGE", _reportFilter = "FILTER",
        _query = "QUERY", _excelDown = "EXCEL", _ignore = "IGNORE", _fetchQuery = "FETCH", _reload = "RELOAD";
    /// <summary>
    /// _queryProcessing uses the same key as _queryExecute, so the status recorded at isEnd is the
    /// waiting label.
    /// </summary>
    private const string _result = "SUI_Report_Rows", _resultDisplay = "SUI_Report_Report", _queryExecute = "SUI_Report_Wait",
        _excelDownLoad = "SUI_Report_ExportExcel", _messageTemplate = "SUI_Report_Message", _indexLabelKey = "SUI_Report_Index",
        _indexKeyPrefix = "SUI_Report_Index_", _queryProcessing = "SUI_Report_Wait", _queryServiceDuration = "";
    private const string _placeholder0 = "{0}", _placeholder1 = "{1}", _placeholder2 = "{2}", _placeholder3 = "{3}", _placeholder4 = "{4}";
    private const string _countPrefix = " (", _countSuffix = ")", _shortIdPrefix = "R-", _longIdPrefix = "RP";

    // totals: number and date formats of the columns, the separator and labels; sums keep the cells' own decimals ("G")
    private static readonly string _numberFormat = a.ho.잎(), _dateFormat = a.ho.인(), _separator = a.ho.잕잱();
    private const string totalNumberFormat = "G", _totalToken = "SUI_Report_Total", _allValue = "*";
    /// <summary>
    /// The total-pages token is the same key as the total label.
    /// </summary>
    private const string _numberOfResultsFoundToken = "Σ", _resultsRangeIndicatorPlaceholder = " ", _pageNumberToken = "SUI_Report_Page",
        _totalPagesToken = "SUI_Report_Total";
    private const string UiSettingKey = "Report";

    // the columns a total row labels: the shown columns that are not summed
    private List<string> GetOrderedKeys() => GetColumnOrder().Except(GetSumColumns()).ToList();

    // a total row over rows (CreateTotalRow); a group's total also shows the group's values, its key before the label
    private DynamicRow? CreateSummaryRow(IEnumerable<DynamicRow> rows, List<string> sumColumns)
    {
        // The rows are materialized once so the sum does not re-run a lazy grouping; no rows gives
        // null.
        var list = rows.ToList();
        var total = list.Count == 0 ? null : CreateTotalRow(list, sumColumns);
        if (total == null || rows is not IGrouping<string, DynamicRow>)
            return total;
        var first = GetOrderedKeys().FirstOrDefault();
        // The label is read before the grouped columns are overwritten. The sums overload puts the
        // localized total text there, so a group "East" shows "East " followed by that text.
        var label = first == null ? "" : total[first];
        // Grouped columns that are not summed show the first row's values; only the grouping key
        // is shared by all rows of a group.
        foreach (var id in groupedColumnIds.Where(id => !sumColumns.Contains(id)))
            total.Values[id] = list[0][id];
        if (first != null)
            total.Values[first] = (groupedColumnIds.Contains(first) ? list[0][first] + " " : "") + label;
        return total;
    }

    private bool IsQuestionLocked(string question) => IsLocked(question);

    // the report-server grid path (LoadServerDataWrapped, not called: the page's grid loads through LoadServerData): the generator wrapper is the page
    private Report ReportGeneratorWrapper => this;
    private Task<IEnumerable<DynamicRow>> GetItems() => Task.FromResult<IEnumerable<DynamicRow>>(loadedRows);
    private IEnumerable<DynamicRow> GetCalculatedOriginDataSource(List<DynamicRow> items) => items;
    /// <summary>
    /// One total over all rows is appended when it can be built.
    /// </summary>
    private IEnumerable<DynamicRow> GetDataRow(string categoryKey, IEnumerable<DynamicRow> items) => CreateSummaryRow(items, GetSumColumns()) is { } total ? items.Append(total) : items;
    private GridState<DynamicRow> GetGrid(Task<IEnumerable<DynamicRow>> items) => new();

    /// <summary>
    /// A blank input or JSON null keeps the current model. Invalid JSON throws to the caller.
    /// </summary>
    private Task<ReportModel> GenerateReport(string? json)
        => Task.FromResult(string.IsNullOrWhiteSpace(json) ? reportModel : JsonSerializer.Deserialize<ReportModel>(json) ?? reportModel);

    /// <summary>
    /// Page is zero-based: Page 2 with PageSize 25 skips 50 and takes 25. TotalItems counts all
    /// rows, and the settings come back unchanged.
    /// </summary>
    private Task<(GridData<DynamicRow>, PluginSettings.Settings)> LoadServerData(GridState<DynamicRow> state, PluginSettings.Settings settings, GridData<DynamicRow> data, Initialization.UiSettings ui)
        => Task.FromResult((new GridData<DynamicRow> { Items = data.Items.Skip(state.Page * state.PageSize).Take(state.PageSize).ToList(), TotalItems = data.Items.Count() }, settings));

    /// <summary>
    /// The new state wins, then the previous one, then a fresh state.
    /// </summary>
    private GridState<DynamicRow> SetUiColumn(GridState<DynamicRow> state, GridState<DynamicRow>? previous) => state ?? previous ?? new();

    /// <summary>
    /// Groups follow the order each category value first appears. Groups with no total are dropped
    /// by OfType.
    /// </summary>
    private IEnumerable<DynamicRow> GetSubtotals(List<DynamicRow> items, string categoryKey, List<string> keys)
        => items.GroupBy(r => r[categoryKey]).Select(g => CreateSummaryRow(g, GetSumColumns())).OfType<DynamicRow>();

    /// <summary>
    /// Summary rows are left out so subtotals are not summed again. The result is empty when no
    /// total can be built.
    /// </summary>
    private IEnumerable<DynamicRow> GetGrandTotal(List<DynamicRow> items, string categoryKey, List<string> keys, string label)
        => CreateTotalRow(items.Where(r => !r.IsSummaryRow).ToList(), GetSumColumns()) is { } total ? [total] : [];

    private IEnumerable<DynamicRow> TranslateSubtotals(IEnumerable<DynamicRow> items, string categoryKey, Func<string, string> translate)
        => items;

    // the report-server client, a stand-in: no SQL report server is configured in this host, so it has no data
    private static class GarpHelper
    {
        public const string sEmpty = "";
        public sealed record Filter(string Key, string Value);
        public static string? GetData(ReportParams parameters, string query, int size, int page, List<Filter> filters) => null;
        public static void ResetSubData() { }
    }

    private static class SqlReportHelper
    {
        public static string GetPreview(int page, string reportCode) => reportCode;
    }
}
