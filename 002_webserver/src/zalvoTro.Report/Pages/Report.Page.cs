/*
 * Hosts a Blazor report page that builds its layout in code: a settings panel, a toolbar, column
 * and grouping popovers, a status line, a server-paged data grid and a help drawer, with most
 * content coming from fragments on a RenderScope that holds a reference back to the page. After
 * the first render it awaits the start-up task, stores any report named in the query in browser
 * storage, runs InitializeAsync and then OpenReportAsync. OpenReportAsync fetches the report's
 * questions and, when needed, its column cells from the ERP through a socket and report generator,
 * then layers saved answers, locked answers and the default view over that model. The rest of the
 * class holds the state the grid and dialogs share (column options, filters, search, sorting,
 * saved views) and the actions that change it, each followed by a grid reload or a save of the
 * views. The CSV, JSON and print exports all take the same rows and write the selected columns in
 * order.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// The report page: the route the favourites page opens (/Report is declared in Report.ReportServer.cs), the render
// root that calls RenderScope's fragments in sequence order, and the state and actions those fragments use.
[Route("/report.main")] // where the favourites page sends the chosen report
public partial class Report
{
    /// <summary>
    /// Six-digit year, month, day form in which date answers are written and first tried when read;
    /// SetReportDate, AcceptDateDialog, ParseDateAnswer and Common.DateFormat all use it, so
    /// changing it changes the form of stored answers too.
    /// </summary>
    internal const string DateAnswerFormat = "yyMMdd";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    /// <summary>
    /// Read from the query string's "report" value; when it is not blank, OnAfterRenderAsync puts a
    /// report with this id into browser storage before InitializeAsync reads it.
    /// </summary>
    [SupplyParameterFromQuery(Name = "report")] public string? ReportId { get; set; }

    private MudDataGrid<DynamicRow>? dataGrid;
    /// <summary>
    /// Per column id, how that column's filters combine in MatchesColumnFilters: the value 2 means
    /// a row passes if any filter matches, while a missing entry or any other value requires all of
    /// them.
    /// </summary>
    private Dictionary<string, int> columnLogicalOperators = new();
    private bool _showHelpDrawer;
    private bool _showViewDialog;
    private string _selectedViewDialogName = "";
    private bool _showDialog;
    private bool ColumnPopoverOpen;
    private bool _showColumnsPanel;
    private bool _isMaximized;
    private DynamicRow? _selectedRow;
    private int _selectedOption = 1;
    private bool _showApplyButton;
    private bool _showClearFiltersButton = true;
    private bool _showExportButton;
    private bool _buttonPdf;
    private bool _buttonJson;
    private object? ActiveSelection;
    private bool _showSaveViewDialog, _showLoadViewDialog, _showDeleteViewDialog;
    private string _newViewName = "", _selectedLoadViewName = "", _selectedDeleteViewName = "";
    private string statusText = "";
    private string reportJson = "";
    private string garpPath = "";
    private bool IsExistsLBox;
    private int LBoxAfterSummaryRowVisibilityOrdinalIndex;
    private readonly RenderScope scope;

    public Report()
    {
        // The scope gets a back-reference to this page so its render fragments can read and change
        // the page's state.
        scope = new RenderScope { Page = this };
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // Each sequence number is a fixed literal tied to its place in the code so the renderer
        // can match elements between renders; they need not be consecutive but must never come
        // from a runtime value.
        b.OpenComponent<MudPaper>(0);
        b.AddComponentParameter(1, "Class", _isMaximized ? "pa-2 report-page maximized" : "pa-4 ma-2 report-page");
        b.AddComponentParameter(2, "ChildContent", (RenderFragment)(c =>
        {
            c.OpenComponent<MudExpansionPanels>(3);
            c.AddComponentParameter(4, "ChildContent", (RenderFragment)(p =>
            {
                p.OpenComponent<MudExpansionPanel>(5);
                // Shows the localized no-report text until OpenReportAsync sets reportTitle.
                p.AddComponentParameter(6, "Text", string.IsNullOrEmpty(reportTitle) ? Localize("SUI_Report_NoReport") : reportTitle);
                p.AddComponentParameter(7, "Expanded", true);
                p.AddComponentParameter(8, "ChildContent", (RenderFragment)scope.BuildSettingsPanel);
                p.CloseComponent();
            }));
            c.CloseComponent();
            c.OpenComponent<MudToolBar>(213);
            c.AddComponentParameter(214, "Class", "gap-2 px-0");
            c.AddComponentParameter(215, "WrapContent", true);
            c.AddComponentParameter(216, "ChildContent", (RenderFragment)(t =>
            {
                // The scope's own toolbar items render first, then the page's buttons; the Excel,
                // PDF and JSON buttons appear only while their flags are true.
                scope.RenderToolbar(t);
                ToolbarButton(t, 217, Icons.Material.Filled.ViewColumn, "SUI_Report_Columns", () => ColumnPopoverOpen = !ColumnPopoverOpen);
                ToolbarButton(t, 218, Icons.Material.Filled.AccountTree, "SUI_Report_Group", () => _showColumnsPanel = !_showColumnsPanel);
                ToolbarButton(t, 219, Icons.Material.Filled.Save, "SUI_Report_SaveView", SaveViewAsync);
                ToolbarButton(t, 220, Icons.Material.Filled.SaveAs, "SUI_Report_SaveViewAs", SaveViewAsAsync);
                ToolbarButton(t, 221, Icons.Material.Filled.FolderOpen, "SUI_Report_ManageViews", ManageViewsAsync);
                if (_buttonExcel)
                    ToolbarButton(t, 222, Icons.Material.Filled.GridOn, "SUI_Report_ExportExcel", RenderExcel);
                if (_buttonPdf)
                    ToolbarButton(t, 223, Icons.Material.Filled.PictureAsPdf, "SUI_Report_ExportPdf", ExportPdf);
                if (_buttonJson)
                    ToolbarButton(t, 224, Icons.Material.Filled.DataObject, "SUI_Report_ExportJson", ExportJson);
                ToolbarButton(t, 225, Icons.Material.Filled.Help, "SUI_Report_Help", () => _showHelpDrawer = true);
            }));
            c.CloseComponent();
            c.OpenComponent<MudPopover>(150);
            c.AddComponentParameter(151, "Open", ColumnPopoverOpen);
            c.AddComponentParameter(152, "AnchorOrigin", Origin.TopCenter);
            c.AddComponentParameter(153, "TransformOrigin", Origin.TopCenter);
            c.AddComponentParameter(154, "ChildContent", (RenderFragment)scope.BuildColumnPopover);
            c.CloseComponent();
            c.OpenComponent<MudPopover>(184);
            c.AddComponentParameter(185, "Open", _showColumnsPanel);
            c.AddComponentParameter(186, "AnchorOrigin", Origin.TopCenter);
            c.AddComponentParameter(187, "TransformOrigin", Origin.TopCenter);
            c.AddComponentParameter(188, "ChildContent", (RenderFragment)scope.BuildGroupPopover);
            c.CloseComponent();
            // The bar shows only while both a data load and the report-model load are in progress;
            // the toolbar buttons are disabled under the same condition.
            if (isLoading && isReportModelLoading)
            {
                c.OpenComponent<MudProgressLinear>(226);
                c.AddComponentParameter(227, "Indeterminate", true);
                c.AddComponentParameter(228, "Color", Color.Primary);
                c.CloseComponent();
            }
            c.OpenComponent<MudText>(229);
            c.AddComponentParameter(230, "Typo", Typo.caption);
            c.AddComponentParameter(231, "ChildContent", (RenderFragment)(x => x.AddContent(232, statusText)));
            c.CloseComponent();
            c.OpenComponent<MudDataGrid<DynamicRow>>(347);
            c.SetKey(rowsPerPage); // the grid takes RowsPerPage only when it is made: a new page size makes a new grid
            // The grid fetches the rows it shows through LoadServerData, passing its current
            // GridState each time.
            c.AddComponentParameter(497, "ServerData", new Func<GridState<DynamicRow>, Task<GridData<DynamicRow>>>(LoadServerData));
            c.AddComponentParameter(498, "Columns", (RenderFragment)scope.RenderColumns);
            c.AddComponentParameter(499, "Dense", _gridDense);
            c.AddComponentParameter(500, "Hover", _gridHover);
            c.AddComponentParameter(501, "Striped", _gridStriped);
            c.AddComponentParameter(502, "RowsPerPage", rowsPerPage);
            c.AddComponentParameter(507, "Bordered", _gridBordered);
            c.AddComponentParameter(508, "Elevation", _gridElevation);
            c.AddComponentParameter(509, "Class", _gridClass);
            c.AddComponentParameter(503, "Loading", isLoading);
            c.AddComponentParameter(504, "RowStyleFunc", new Func<DynamicRow, int, string>(GetSummaryRowStyle));
            c.AddComponentParameter(505, "Height", _isMaximized ? "calc(100vh - 160px)" : "");
            c.AddComponentParameter(506, "FixedHeader", true);
            c.AddComponentParameter(511, "PagerContent", (RenderFragment)scope.RenderPagerContent);
            // The grid instance goes to scope.CaptureGrid after each render that creates it, which
            // includes every new grid that the key above forces.
            c.AddComponentReferenceCapture(512, scope.CaptureGrid);
            c.CloseComponent();
            c.OpenComponent<MudDrawer>(568);
            c.AddComponentParameter(569, "Open", _showHelpDrawer);
            // When the drawer changes its own open state, the new value goes to
            // scope.SetHelpDrawerOpen.
            c.AddComponentParameter(570, "OpenChanged", EventCallback.Factory.Create<bool>(this, scope.SetHelpDrawerOpen));
            c.AddComponentParameter(571, "Anchor", Anchor.End);
            c.AddComponentParameter(572, "Variant", DrawerVariant.Temporary);
            c.AddComponentParameter(573, "Width", "420px");
            c.AddComponentParameter(574, "ChildContent", (RenderFragment)scope.RenderHelpDrawer);
            c.CloseComponent();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// Builds one small outlined button inside its own region; the region takes the caller's
    /// sequence number, so the inner numbers 0 to 7 belong to each button and several calls in one
    /// fragment don't clash. The click callback is bound to this page, so Blazor re-renders the
    /// page after the handler's task completes.
    /// </summary>
    private void ToolbarButton(RenderTreeBuilder t, int seq, string icon, string key, Func<Task> onClick)
    {
        t.OpenRegion(seq);
        t.OpenComponent<MudButton>(0);
        t.AddComponentParameter(1, "StartIcon", icon);
        t.AddComponentParameter(2, "Variant", Variant.Outlined);
        t.AddComponentParameter(3, "Size", Size.Small);
        t.AddComponentParameter(4, "Disabled", isLoading && isReportModelLoading);
        t.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        t.AddComponentParameter(6, "ChildContent", (RenderFragment)(x => x.AddContent(7, Localize(key))));
        t.CloseComponent();
        t.CloseRegion();
    }

    /// <summary>
    /// Adapter for synchronous handlers such as the panel toggles: it runs the action and returns a
    /// completed task, so both kinds share one builder.
    /// </summary>
    private void ToolbarButton(RenderTreeBuilder t, int seq, string icon, string key, Action onClick)
        => ToolbarButton(t, seq, icon, key, () => { onClick(); return Task.CompletedTask; });

    // start-up: the plug-in's path and language before the first render; then (JS interop at hand) InitializeAsync
    // (token, session, settings, saved answers and views, the report handed over in the browser's storage)
    private PluginSettings.Settings? _settings;

    /// <summary>
    /// OnAfterRenderAsync awaits whatever task this holds before initializing; as set here it is
    /// already complete, so nothing waits.
    /// </summary>
    private Task started = Task.CompletedTask;

    /// <summary>
    /// Sets the plug-in path, then loads the language; any language failure is swallowed, and
    /// Localize then returns the key itself whenever no translation other than empty or "N/A" comes
    /// back.
    /// </summary>
    private async Task StartAsync()
    {
        await AppHelper.InitializeAndSetPath();
        try { await LanguageService.InitializeAndLoad(GARPAppPluginService, AppHelper); } catch { }
    }

    /// <summary>
    /// Runs only once, on the first render. The order matters: the query's report is stored before
    /// InitializeAsync so it is found there, with Name equal to the id and no cells, so
    /// OpenReportAsync reads the cells from the definition. OpenReportAsync runs even when
    /// InitializeAsync throws, which is only logged.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;
        await started;
        if (!string.IsNullOrWhiteSpace(ReportId)) // the README's way in: the report named in the query, handed over as the favourites page does
            await JSRuntime.InvokeVoidAsync("storeReportSettings", Common.ReportResultKey, JsonSerializer.Serialize(new ReportModel { Id = ReportId, Name = ReportId, Data = new() }));
        try { await InitializeAsync(); } // with no report handed over (none stored, or the settings page's cleared "{}") it stops at the report
        catch (Exception ex) { Console.WriteLine(ex.Message); }
        await OpenReportAsync();
    }

    /// <summary>
    /// Name of the JavaScript function that reads a value from browser storage;
    /// Common.GetItemFunction and ReadDateQuestionsAsync use this same name.
    /// </summary>
    internal const string StorageGetItem = "getStoredSetting";

    // The report InitializeAsync read: its questions from the ERP, and the definition's cells where the report names none.
    internal async Task OpenReportAsync()
    {
        // The data-loading flag is cleared first; with no report id the page shows the no-report
        // text, ends the model load and stops, so nothing below runs against an empty id.
        SetLoading(false);
        if (string.IsNullOrEmpty(reportModel.Id))
        {
            statusText = Localize("SUI_Report_NoReport");
            isReportModelLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }
        try
        {
            // The socket exists only for this block and is disposed when it ends, so both
            // generator calls must finish inside it.
            using var socket = new AlriTec.GarpSocket(GARPAppPluginService.ApiHttpClient, currentSession.SessionId, GARPAppPluginService.CompanyId);
            var generator = new AlriTec.ReportGenerator(socket);
            // Questions are de-duplicated by their trimmed text with the first one kept; a null
            // result counts as no questions and null answers become empty strings. Example: keys
            // "Customer" and "Customer " yield one question "Customer".
            foreach (var question in (await generator.GetReportDialogAsync(reportModel.Id) ?? new()).DistinctBy(q => q.Key.Trim()))
                reportModel.Dialog.Add(new ReportDialog { Question = question.Key.Trim(), Answer = question.Value?.Trim() ?? "" });
            // Only a model without cells reads the definition, as with the model built from the
            // query's report id.
            if (reportModel.Data.Count == 0)
                reportModel.Data = ReadCells(await generator.readTheReportDefinitionAsync('F', reportModel.Id, "", [], 'E'));
        }
        catch (Exception ex)
        {
            // Failures are only logged; the steps below still run with whatever questions and
            // cells were loaded before the error.
            Console.WriteLine(ex.Message);
        }
        // Saved answers go in first and locked answers after them, so a locked answer is never
        // replaced by a saved one.
        ApplySavedAnswers();
        ApplyGlobalLockedDialogAnswers();
        reportTitle = reportModel.Name;
        // Options are built only when none exist yet; each takes the cell's text as caption, or
        // its id when the text is blank, and starts selected and marked for export.
        if (columnOptions.Count == 0) // the definition's cells
            columnOptions = reportModel.Data.Select(c => new ColumnOption { Id = c.Id, Name = string.IsNullOrWhiteSpace(c.TXT) ? c.Id : c.TXT, Format = c.Format, IsSelected = true, Export = true }).ToList();
        isReportModelLoading = false;
        statusText = Localize(a.ho.쟙쟟());
        await InvokeAsync(StateHasChanged);
        // The user's default view for this report, if any, is applied last, after the flags and
        // status above are rendered.
        if (userReportViews.DefaultViews.TryGetValue(reportModel.Id, out var defaultView))
            await ApplyViewAsync(defaultView);
    }

    // The definition's cell record: count (3 digits), then per cell 40 bytes: number (3), field (4), width (3), caption (30).
    private static List<ReportColumn> ReadCells(byte[] record)
    {
        // Latin-1 maps each byte to exactly one character, so character offsets match byte offsets
        // in the record; a null record reads as empty.
        var text = Encoding.Latin1.GetString(record ?? []);
        var cells = new List<ReportColumn>();
        // A record shorter than three characters, or whose first three are not a number, yields no
        // cells. Example: "002" followed by 80 characters gives count 2, with cells read from
        // offsets 3 and 43.
        if (text.Length < 3 || !int.TryParse(text[..3], out var count))
            return cells;
        // The loop stops at the count or once fewer than 33 characters remain for the next cell; a
        // shorter final cell is padded to 40 with spaces so the fixed offsets below still work.
        for (var i = 0; i < count && 3 + 40 * i + 43 <= text.Length + 10; i++)
        {
            var cell = text.Substring(3 + 40 * i, Math.Min(40, text.Length - 3 - 40 * i)).PadRight(40);
            // A cell whose first three characters are not a number is skipped; the caption comes
            // from offset 10, and POS is the cell's index padded to three digits, so index 7
            // becomes "007".
            if (int.TryParse(cell[..3], out var key))
                cells.Add(new ReportColumn { KEY = key, TXT = cell.Substring(10, 30).Trim(), POS = i.ToString("D3") });
        }
        return cells;
    }

    // the localiser and the generator's message callback
    private string Localize(string text) => LanguageService.Get(text) is { Length: > 0 } value && value != "N/A" ? value : text;
    /// <summary>
    /// Passed to the generator as its message callback; each message replaces the status line shown
    /// above the grid on the next render.
    /// </summary>
    private void OnGeneratorMessage(ref string message) => statusText = message;

    /// <summary>
    /// Sets only the data-loading flag; isReportModelLoading is kept separately through
    /// SetReportModelLoading.
    /// </summary>
    private void SetLoading(bool busy)
    {
        isLoading = busy;
    }

    // the state that CreateSession, LoadData and ResetColumns keep
    private int rowCount, configuredPageSize = 10;
    private string loadingText = "", status = "", pageInput = "", message = "";
    private bool hasPendingAction, isDefaultView = true, isIdle = true;
    private object? currentSelection;
    private List<int> pageNumbers = new();
    private void ClearSelection() => _selectedRow = null;
    /// <summary>
    /// Question-to-answer map of the current report's saved answers, empty when none are stored;
    /// ToDictionary needs each question to appear only once.
    /// </summary>
    private Dictionary<string, string> savedAnswers => userDialogAnswers.Reports.GetValueOrDefault(reportModel.Id ?? "")?.ToDictionary(d => d.Question, d => d.Answer) ?? new();
    /// <summary>
    /// Selects columns by caption, unlike SetVisibleColumns, which goes by id.
    /// </summary>
    private void UpdateColumns(List<string> names) => columnOptions.ForEach(c => c.IsSelected = names.Contains(c.Name));
    private void OnLargeResult(int count) => statusText = $"{count} {Localize("SUI_Report_Rows")}";
    private Task RunPendingActionAsync() => Task.CompletedTask; // nothing queues an action while a report runs yet

    private bool IsLoading() => isLoading;
    private string GetSearchText() => searchText;
    private bool HasRows() => loadedRows.Any();
    private IEnumerable<ColumnOption> GetAllColumns() => columnOptions;
    /// <summary>
    /// Ids of the selected columns in columnOptions order; the exports take both their columns and
    /// the column order from this.
    /// </summary>
    private List<string> GetColumnOrder() => columnOptions.Where(c => c.IsSelected).Select(c => c.Id).ToList();
    private List<string> GetHiddenColumns() => columnOptions.Where(c => !c.IsSelected).Select(c => c.Id).ToList();
    private List<string> GetVisibleColumnIds() => GetColumnOrder();
    /// <summary>
    /// An unknown id falls back to the id itself.
    /// </summary>
    private string GetColumnName(string id) => columnOptions.FirstOrDefault(c => c.Id == id)?.Name ?? id;
    private bool IsDialogQuestionHidden(string question) => hiddenDialogQuestions.Contains(question);
    /// <summary>
    /// Joins the grouped columns' values with "|": for grouped columns Region and Team holding
    /// "North" and "A" the key is "North|A".
    /// </summary>
    private string GetRowGroupingKey(DynamicRow row) => string.Join("|", groupedColumnIds.Select(id => row[id]));

    /// <summary>
    /// Invariant culture, thousands separators and a sign on either side: "1,234.50" gives 1234.50,
    /// "5-" gives -5, and anything unparsable, including an empty string, gives null.
    /// </summary>
    private decimal? ParseNumber(string value)
        => decimal.TryParse(value, NumberStyles.Number | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var number) ? number : null;

    /// <summary>
    /// A null value clears the search; the grid then reloads so LoadServerData applies the new
    /// text.
    /// </summary>
    private async Task SetSearch(string value)
    {
        searchText = value ?? "";
        await ReloadGridAsync();
    }

    // filters: predicates of LoadServerData and the actions of the toolbar and header popovers
    private bool IsDataRow(DynamicRow row) => !row.IsSummaryRow;

    /// <summary>
    /// A row matches when any cell contains the search text, ignoring case; null cells never match,
    /// and an empty search matches every row with at least one non-null cell.
    /// </summary>
    private bool MatchesSearch(DynamicRow row) => row.Values.Values.Any(v => v?.Contains(searchText, StringComparison.OrdinalIgnoreCase) == true);

    /// <summary>
    /// Filters are grouped per column, and every column must pass. Within a column, operator 2
    /// needs one matching filter, otherwise all must match: a Status column with filters "open" and
    /// "closed" under operator 2 passes a row matching either. A column missing from columnOptions
    /// is checked against a default ColumnOption.
    /// </summary>
    private bool MatchesColumnFilters(DynamicRow row)
    {
        foreach (var column in columnFilters.GroupBy(f => f.ColumnId))
        {
            var any = columnLogicalOperators.TryGetValue(column.Key, out var join) && join == 2;
            var option = columnOptions.FirstOrDefault(c => c.Id == column.Key) ?? new ColumnOption();
            var matches = column.Select(f => IsMatchFilter(row[column.Key], f, option));
            if (any ? !matches.Any(m => m) : !matches.All(m => m))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the filter of the column whose id is in selectedColumnFilterId.
    /// </summary>
    private Task ApplyFilters() => ApplyFilter(selectedColumnFilterId);

    /// <summary>
    /// Clears the column filters and the search together, then reloads the grid once; column
    /// selection is left as it is.
    /// </summary>
    private async Task ClearAllFilters()
    {
        columnFilters.Clear();
        searchText = "";
        await ReloadGridAsync();
    }

    /// <summary>
    /// Also shows every column again before clearing the filters.
    /// </summary>
    private async Task ClearColumnFilters()
    {
        foreach (var column in columnOptions)
            column.IsSelected = true;
        await ClearAllFilters();
    }

    // totals: the number columns, and one summary row over a set of rows
    private List<string> GetSumColumns() => columnOptions.Where(c => c.Format == a.ho.잎() || reportModel.Data?.Any(d => d.Id == c.Id && d.Summarize) == true).Select(c => c.Id).ToList();

    // run the report
    private async Task SubmitAsync()
    {
        // The row count goes into the status only after LoadData succeeds. On failure the message
        // goes to both the status line and an error snackbar and the loading flag is reset, so the
        // grid does not stay in its loading state; either way the page re-renders.
        try
        {
            await LoadData();
            statusText = $"{loadedRows.Count} {Localize("SUI_Report_Rows")}";
        }
        catch (Exception ex)
        {
            statusText = ex.Message;
            Snackbar.Add(ex.Message, Severity.Error);
            SetLoading(false);
        }
        await InvokeAsync(StateHasChanged);
    }

    // new rows: columns the definition gave no format that hold amounts (numbers with decimals) are summed and sorted as numbers
    private async Task ReloadLoadedRowsAsync()
    {
        // A column without a format gets the number format that GetSumColumns treats as summable
        // only when at least one value contains '.' and every value is empty or parses: "12.50",
        // "" and "-3" qualify, but a single "n/a" leaves it unformatted. A format once set is not
        // checked again on later loads.
        foreach (var column in columnOptions.Where(c => string.IsNullOrEmpty(c.Format)))
            if (loadedRows.Any(r => r[column.Id].Contains('.')) && loadedRows.All(r => r[column.Id] == "" || ParseNumber(r[column.Id]) != null))
                column.Format = a.ho.잎();
        await ReloadGridAsync();
    }

    /// <summary>
    /// A full refresh runs the whole report again rather than only reloading the grid.
    /// </summary>
    private Task FullRefresh() => SubmitAsync();

    private async Task SortByAsync(string column)
    {
        // Clicking the current column flips the direction; a different column starts ascending.
        // With A ascending, clicking A gives A descending, and clicking B then gives B ascending.
        isSortingAscending = selectedSortingColumn != column || !isSortingAscending;
        selectedSortingColumn = column;
        await ReloadGridAsync();
    }

    /// <summary>
    /// Reads the stored date text back through ParseDateAnswer.
    /// </summary>
    private DateTime? GetReportDate() => ParseDateAnswer(reportModel.Date);
    /// <summary>
    /// A null date is stored as an empty string.
    /// </summary>
    private void SetReportDate(DateTime? value) => reportModel.Date = value?.ToString(DateAnswerFormat) ?? "";

    // the questions the report's mapping marks as dates (handed over by the favourites page)
    private HashSet<string> dateFormatQuestions = new();
    private bool IsDateQuestion(string question) => dateFormatQuestions.Contains(question);

    /// <summary>
    /// The six-digit form is tried first so such answers are never read by the general parser;
    /// null, empty or unparsable answers give null.
    /// </summary>
    private DateTime? ParseDateAnswer(string? answer)
        => DateTime.TryParseExact(answer, DateAnswerFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            || DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : null;

    // saved dialog answers: save (SaveDialogAnswersAsync), restore, delete (Configuration/dialoganswers_<user>.json in the plug-in's files)
    private Task PrimaryActionAsync() => SaveDialogAnswersAsync();

    /// <summary>
    /// Returns false when the report has no saved answers. Only questions the report still asks
    /// receive an answer, and locked questions keep theirs. The range comes from the first saved
    /// entry alone; with an empty list or a null range value the model keeps its own.
    /// </summary>
    private bool ApplySavedAnswers()
    {
        if (!userDialogAnswers.Reports.TryGetValue(reportModel.Id ?? "", out var answers))
            return false;
        foreach (var answer in answers)
        {
            var dialog = reportModel.Dialog.FirstOrDefault(d => d.Question == answer.Question);
            if (dialog != null && !IsQuestionLocked(dialog.Question))
                dialog.Answer = answer.Answer;
        }
        var range = answers.FirstOrDefault();
        reportModel.RangeFrom = range?.RangeFrom ?? reportModel.RangeFrom;
        reportModel.RangeTo = range?.RangeTo ?? reportModel.RangeTo;
        return true;
    }

    // saved views, through the three view dialogs
    private Dictionary<string, ReportView> CurrentViews()
    {
        // A report with no views gets an empty dictionary stored in userReportViews, so views
        // added to the returned dictionary belong to what SaveReportViewsToServer writes.
        if (!userReportViews.Reports.TryGetValue(reportModel.Id ?? "", out var views))
            userReportViews.Reports[reportModel.Id ?? ""] = views = new Dictionary<string, ReportView>();
        return views;
    }

    /// <summary>
    /// Save and Save As share one flow and differ only in the dialog shown.
    /// </summary>
    private Task SaveViewAsync() => SaveViewWithAsync<SaveViewDialog>();
    private Task SaveViewAsAsync() => SaveViewWithAsync<ReportViewSaveDialog>();

    private async Task SaveViewWithAsync<TDialog>() where TDialog : IComponent
    {
        var parameters = new DialogParameters { ["ExistingViews"] = CurrentViews().Keys.ToList(), ["CurrentViewName"] = selectedViewName };
        var dialog = await DialogService.ShowAsync<TDialog>(Localize("SUI_Report_SaveView"), parameters);
        var result = await dialog.Result;
        // Cancelled, missing or differently typed results and blank names end here without saving;
        // otherwise the name goes into _newViewName, which ConfirmSaveView reads.
        if (result is null || result.Canceled || result.Data is not ValueTuple<string, bool> saved || string.IsNullOrWhiteSpace(saved.Item1))
            return;
        _newViewName = saved.Item1;
        await ConfirmSaveView();
    }

    private async Task ManageViewsAsync()
    {
        var parameters = new DialogParameters { ["Views"] = CurrentViews(), ["CurrentViewName"] = selectedViewName };
        var dialog = await DialogService.ShowAsync<ManageViewsDialog>(Localize("SUI_Report_ManageViews"), parameters);
        var result = await dialog.Result;
        // The manage dialog returns an action and a view name; an unknown action changes nothing,
        // but the page still re-renders.
        if (result is null || result.Canceled || result.Data is not ValueTuple<string, string> chosen)
            return;
        switch (chosen.Item1)
        {
            case "load":
                await ApplyViewAsync(chosen.Item2);
                break;
            case "delete":
                await DeleteConfigAsync(chosen.Item2);
                break;
            case "setdefault":
                await SetDefaultConfigAsync(chosen.Item2);
                break;
        }
        await InvokeAsync(StateHasChanged);
    }

    private async Task DeleteConfigAsync(string viewName)
    {
        // Removing an unknown name does nothing; the default is cleared only when it named the
        // deleted view, and the views are written to the server afterwards.
        CurrentViews().Remove(viewName);
        if (_defaultConfig == viewName)
            userReportViews.DefaultViews.Remove(reportModel.Id);
        await SaveReportViewsToServer();
    }

    private async Task SetDefaultConfigAsync(string viewName)
    {
        // Replaces any earlier default of this report, then saves the views.
        userReportViews.DefaultViews[reportModel.Id] = viewName;
        await SaveReportViewsToServer();
    }

    // the view-list panel (Report.ViewList.cs) on the same views: pick one in the list, or load, make default, delete in the table
    private string? _active;
    /// <summary>
    /// Null when the report has no default view.
    /// </summary>
    private string? _defaultConfig => userReportViews.DefaultViews.GetValueOrDefault(reportModel.Id ?? "");
    /// <summary>
    /// Sorts by the view's own name, or by its dictionary key when that name is null.
    /// </summary>
    private static string ListSortKey(KeyValuePair<string, ReportView> entry) => entry.Value.Name ?? entry.Key;
    private static DateTime TableSortKey(KeyValuePair<string, ReportView> entry) => entry.Value.ModifiedDate;
    private void SelectConfig(string viewName) => _active = viewName;
    private Task LoadConfigAsync(string viewName) => ApplyViewAsync(viewName);
    private Task LoadSelectedAsync() => ApplyViewAsync(_active ?? "");
    private Task SaveCurrentAsync() => SaveViewAsync();
    /// <summary>
    /// Synchronous despite its name: it only clears the list's selection.
    /// </summary>
    private void CancelAsync() => _active = null;
    /// <summary>
    /// A null date clears the answer; otherwise the answer is written in DateAnswerFormat.
    /// </summary>
    private void AcceptDateDialog(ReportDialog dialog, DateTime? date) => dialog.Answer = date?.ToString(DateAnswerFormat) ?? "";

    /// <summary>
    /// Shows the captions of the view's selected columns, separated by commas.
    /// </summary>
    private RenderFragment ConfigDetails(KeyValuePair<string, ReportView> entry)
        => builder => builder.AddContent(0, string.Join(", ", entry.Value.SelectedColumns.Select(GetColumnName)));

    private RenderFragment DeleteButton(KeyValuePair<string, ReportView> entry) => builder =>
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(2, "Size", Size.Small);
        builder.AddComponentParameter(3, "Color", Color.Error);
        // Each button captures its own entry, so it deletes exactly that view by key.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteConfigAsync(entry.Key)));
        builder.CloseComponent();
    };

    // exports: Excel (RenderExcel), CSV, JSON, PDF (the browser's print of the grid's table)
    private string ExportFileName(string extension) => (string.IsNullOrEmpty(reportModel.Name) ? "Report" : reportModel.Name) + extension;

    /// <summary>
    /// Exports use the rows currently shown when there are any, otherwise all loaded rows.
    /// </summary>
    private List<DynamicRow> ExportRows() => displayedRows.Count > 0 ? displayedRows : loadedRows;

    /// <summary>
    /// The CSV bytes go to the browser as Base64 together with a file name built from the report
    /// name.
    /// </summary>
    private async Task ExportCsv()
        => await JSRuntime.InvokeVoidAsync(a.ho.쟓잏(), Convert.ToBase64String(await CreateAsync(ExportRows())), ExportFileName(".csv"));

    /// <summary>
    /// Semicolon-separated UTF-8 text: a header of captions, then one line per row in column order,
    /// with each value written as it is.
    /// </summary>
    private Task<byte[]> CreateAsync(List<DynamicRow> rows)
    {
        var columns = GetColumnOrder();
        var csv = new StringBuilder(string.Join(";", columns.Select(GetColumnName))).AppendLine();
        foreach (var row in rows)
            csv.AppendLine(string.Join(";", columns.Select(c => row[c])));
        return Task.FromResult(Encoding.UTF8.GetBytes(csv.ToString()));
    }

    private async Task ExportJson()
    {
        var columns = GetColumnOrder();
        // ToDictionary needs unique keys for each row, so two columns captioned Amount with ids A1
        // and A2 become "Amount (A1)" and "Amount (A2)".
        var keys = columns.ToDictionary(c => c, c => columns.Count(o => GetColumnName(o) == GetColumnName(c)) > 1 ? $"{GetColumnName(c)} ({c})" : GetColumnName(c)); // a caption two columns share gets the column's id
        // Each row becomes a caption-to-value object, and the sequence is serialized as one JSON
        // array.
        var rows = ExportRows().Select(r => columns.ToDictionary(c => keys[c], c => r[c]));
        await JSRuntime.InvokeVoidAsync(a.ho.쟓잏(), Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(rows)), ExportFileName(".json"));
    }

    private async Task ExportPdf()
    {
        var columns = GetColumnOrder();
        // The print HTML is built from the shared text pieces with the report name, captions and
        // cell values HTML-encoded, then passed to the browser's printReport function along with
        // the encoded file name.
        var html = new StringBuilder(ReportLocalizedTexts.html_style).Append(ReportLocalizedTexts.headingStart).Append(System.Net.WebUtility.HtmlEncode(reportModel.Name)).Append(ReportLocalizedTexts.headingEnd).Append(ReportLocalizedTexts.table_start);
        foreach (var c in columns)
            html.Append(ReportLocalizedTexts.table_header).Append(System.Net.WebUtility.HtmlEncode(GetColumnName(c))).Append(ReportLocalizedTexts.close_header);
        html.Append(ReportLocalizedTexts.close_header_row);
        foreach (var row in ExportRows())
        {
            html.Append(ReportLocalizedTexts.tr);
            foreach (var c in columns)
                html.Append(ReportLocalizedTexts.table_data).Append(System.Net.WebUtility.HtmlEncode(row[c])).Append(ReportLocalizedTexts.close_data);
            html.Append(ReportLocalizedTexts.close_tr);
        }
        await JSRuntime.InvokeVoidAsync("printReport", System.Net.WebUtility.HtmlEncode(ExportFileName("")), html.Append("</table>").ToString());
    }
    // row images and charts (Report.RowImages.cs): the column chosen for images shows each row's image from the plug-in's folder
    // the plug-in's image folder (the name 'Plugins' kept inside the page, not to hide the Plugins namespace)
    internal static class Plugins
    {
        internal static class defaultFolder
        {
            public const string chart = "images/";
            public const string imageFile = "chart.png";
        }
    }

    // the start-up's strings (Report.Startup.cs): browser-storage keys and files the page uses
    internal static class Common
    {
        public const string ConfirmTitle = "DeleteView";
        public const string ConfirmMessage = "DeleteView";
        public const string NamePlaceholder = "{0}";
        public const string YesText = "Yes";
        public const string NoText = "No";
        /// <summary>
        /// Points at the page's own storage-reading function name so the two always match.
        /// </summary>
        public const string GetItemFunction = Report.StorageGetItem;
        public const string TokenKey = "token";
        public const string LoginUrl = "/login?redirectTo=Report";
        public static readonly string SessionEndpoint = a.ho.쟓쟏();
        public const string JsonMediaType = "application/json";
        public const string SessionErrorPrefix = "Session: ";
        public static readonly string DefaultSettingsKey = a.ho.쟓잼();
        public const string DialogAnswersErrorPrefix = "Dialog answers: ";
        public const string ReportViewsErrorPrefix = "Report views: ";
        public const string LoadingText = "SUI_Report_Wait";
        public const string ReadyText = "SUI_Report_Report";
        public static readonly string ReportResultKey = a.ho.쟔쟥();
        /// <summary>
        /// Shares the page's date-answer format.
        /// </summary>
        public const string DateFormat = Report.DateAnswerFormat;
        public const string LockedAnswersKey = "lockedDialogAnswersCache";
        public const string LockedAnswersErrorPrefix = "Locked answers: ";
        public const string SavedKeysKey = "lockedDialogAnswerKeys";
        public const string SavedKeysErrorPrefix = "Locked keys: ";
        public const string ExportFileName = "Report.csv";
    }
    private string jsonSerialized = "";
    private SessionDto? sessionResult;
    private string? selectedImageColumn;

    /// <summary>
    /// Fetches the named image under the plug-in's path; only HTTP request failures give null, so
    /// callers can treat a missing image as none, while other exceptions propagate.
    /// </summary>
    private async Task<byte[]?> GetImageIsolated(string name)
    {
        try { return await GARPAppPluginService.ApiHttpClient.GetByteArrayAsync(Path.Combine(AppHelper.PluginPath, Defaults.pageId.pathdefault + name)); }
        catch (HttpRequestException) { return null; }
    }
    // Navigate/ReloadFields (Report.Questions.cs): the report's questions again, with the stored answers and range
    private string currentReportId => reportModel.Id ?? "";
    private (InfoDto Info, bool) plugins = (new InfoDto(), false);
    private Dictionary<string, string> configDialog = new();
    private HashSet<string> lockHash = new();
    private void SetReportModelLoading(bool busy) => isReportModelLoading = busy;
    /// <summary>
    /// Any '*' or '?' in a question makes it count as a pattern.
    /// </summary>
    private static bool IsWildcardPattern(string question) => question.Contains('*') || question.Contains('?');

    // the start-up (Report.Startup.cs, the page's InitializeAsync): it names the page's state
    // directly; the grid, its summary rows and the toolbar use the settings it reads; its Excel export is the CSV export
    private string _summaryBackgroundColor = "", _summaryTextColor = "", _gridClass = "";
    private bool _validationOnRun, _gridDense, _gridHover, _gridBordered, _gridStriped, _autoSizeExcel, _buttonExcel;
    private int _gridElevation;
    /// <summary>
    /// The Excel exporter is the page itself, and its data is the same rows the other exports use.
    /// </summary>
    private Report _excelExporter => this;
    private List<DynamicRow> _exportData => ExportRows();
    private Task PrepareAsync() => AppHelper.InitializeAndSetPath();
    /// <summary>
    /// Builds the user's settings key with the user id between two fixed parts.
    /// </summary>
    private string GetUserSettingsKey() => a.ho.잴쟥() + GARPAppPluginService.UserId + a.ho.읻();
    private Task<UserDialogAnswers> LoadDialogAnswersAsync() => LoadUserDialogAnswersAsync();
    private Task<UserReportViews> LoadReportViewsAsync() => LoadUserReportViewsAsync();
    private Task LoadAsync(string viewName) => ApplyViewAsync(viewName);
    private Task SaveAsync(string viewName, bool isEditMode) => SaveReportViewAsync(viewName, isEditMode);
    private Task RemoveAsync(string viewName) => DeleteConfigAsync(viewName);

    /// <summary>
    /// Shows exactly the listed ids and hides the rest; a column with a null id matches only an
    /// empty string in the list.
    /// </summary>
    private void SetVisibleColumns(List<string> columnIds)
    {
        foreach (var column in columnOptions)
            column.IsSelected = columnIds.Contains(column.Id ?? "");
    }

    // the date questions handed over in the browser's storage
    private async Task ReadDateQuestionsAsync()
    {
        // A blank or missing value keeps the current set; a stored JSON null gives an empty set.
        var dates = await JSRuntime.InvokeAsync<string?>(StorageGetItem, "DateFormatQuestionsCache");
        if (!string.IsNullOrWhiteSpace(dates))
            dateFormatQuestions = JsonSerializer.Deserialize<HashSet<string>>(dates) ?? new();
    }
}
