/*
 * Drives a Blazor page that shows report tables and turns a report's sorted rows into picking
 * export requests posted to an API. Every handler works on the shared _reports dictionary, keyed
 * by report label, which points at either _localReports or _apiReports and holds each report's
 * rows, column options, sort order, filters and paging. Loading keeps a fixed order: BuildApiUrl
 * stores the report's query URL, RetrieveReportFromApi fetches rows, InitializeSave prepares the
 * column options, and SaveStateToLocal persists the result. Dialog, sort and filter handlers
 * change a report's state, call FilterSortAndPaginateOutput to recompute its visible rows, then
 * persist the state again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using Plugin.Shared.Models;
using SortDirection = MudBlazor.SortDirection;
using System.Text.Json;
using DrararoSASI.Shared.Extensions;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    public partial class PickingExport : ComponentBase, IDisposable
    {
        #region Services

        /// <summary>
        /// Shows the success and error toasts raised by SendRequest.
        /// </summary>
        [Inject] private ToastService ToastSvc { get; set; } = null!;

        #endregion

        #region Page Lifecycle
        /// <summary>
        /// Reads the report settings, seeds default page sizes, loads the reports and derives the
        /// summary columns; _isLoading stays true from the first step until every await has
        /// finished.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _isLoading = true;

            _autoLoadApi = Configuration.GetValue<bool>($"PluginSettings:Report:AutoLoadApiOnLoad");
            _apiBaseUrl = Configuration.GetValue<string>($"PluginSettings:Report:ApiBaseUrl");
            // The ?? [] covers a JSON null literal; the setting itself must be present, because
            // JsonSerializer.Deserialize rejects a null string.
            _stockSummaryColumns = JsonSerializer.Deserialize<List<string>>(Configuration.GetValue<string>($"PluginSettings:Report:StockSummaryColumns")) ?? [];
            _dropdownSortDir = Configuration.GetValue<int>($"PluginSettings:Report:DropdownSortDirection");
            // Each child's Value is taken as it is, so a child that is itself a section
            // contributes null to the list.
            _requestTemplates = Configuration.GetSection($"PluginSettings:Report:RequestTemplates")
                   .GetChildren() // Looking inside the RequestTemplates section
                   .Select(child => child.Value) // Get the string inside each item
                   .ToList(); // Convert back to a list

            // The first entry of pageSizes becomes the starting page size for both the MPT summary
            // and the detail tables.
            _defaultPageSize = pageSizes[0];
            _defaultRowsPerPage[MPTSummary.Value] = _defaultPageSize;
            _defaultRowsPerPage[Detail.Value] = _defaultPageSize;

            if (_autoLoadApi)
            {
                // The API fetch runs before the local branch, so when both flags are set _reports
                // is reassigned to the local reports afterwards.
                await RetrieveReportFromApi(_reportLabelSelected);
            }

            if (_loadReportFromLocal)
            {
                _reports = _localReports;

                foreach (var reportKvp in _reports)
                {
                    // Column options are replaced by InitializeSave's result before the report is
                    // saved, so the saved state holds the prepared options.
                    reportKvp.Value.ColumnOptions = await InitializeSave(reportKvp.Value.ColumnOptions);
                    await SaveStateToLocal(reportKvp.Key);
                }
            }

            // Requires an MPT summary entry in _reports; the dictionary indexer throws if it is
            // absent.
            _summaryColumns = await GetSummaryColumns(_reports[MPTSummary.Value].ColumnOptions, _stockSummaryColumns);

            _isLoading = false;
        }

        /// <summary>
        /// Holds nothing to release, so the body is empty.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region Data

        /// <summary>
        /// Builds one picking request per distinct sold-to value from a report's rows, ordered by
        /// the report's sort settings. Returns an empty list when the label is unknown or the
        /// report has no data.
        /// </summary>
        private List<PickingRequestModel> GetPickingPreviewData(string reportLabel)
        {
            if (!_reports.TryGetValue(reportLabel, out var report) || report.Data == null)
                return [];

            // The Where condition never looks at the row: if no column has a nonzero sort value
            // every row is dropped and the result is empty, otherwise all rows pass.
            var filteredData = report.Data
                .Where(r => report.SortOrder.Values.Any(so => so != 0)) // Check if any column has a sort value
                .OrderBy(r =>
                {
                    // Project the row to its base column values.
                    var sortValues = report.SortOrder
                        // Filter a column only if there are existing filter
                        .Where(sortPair => sortPair.Value != 0)
                        // Order by the provided SortOrder int value
                        .OrderBy(sortPair => Math.Abs(sortPair.Value))
                        // Project into a new anonymous type with base and selected values
                        .Select(sortPair =>
                        {
                            // Determine the sort direction (ascending or descending)
                            var ascending = Math.Sign(sortPair.Value) == -1;

                            // Get the selected column option (SoldToCode or Quantity)
                            var selectedColumn = report.ColumnOptions.FirstOrDefault(co => co.Id == report.BaseFields[sortPair.Key].A);

                            // If no selected column option, handle fallback (for example, 0 or empty)
                            var selectedValue = selectedColumn != null ? r[selectedColumn.Id] : 0;

                            // If Ascending is true, invert the value by making it negative
                            selectedValue = ascending ? -selectedValue :
                                                        selectedValue;

                            // Worked example: SortOrder {a: 2, b: -1} puts b first because 1 is
                            // below 2; b is ascending because its value is negative, so its cell
                            // is negated, while a keeps its cell, giving keys [-cell(b), cell(a)],
                            // where each column id comes from BaseFields[key].A.
                            return new
                            {
                                Ascending = ascending, // Ascending value (True/False or 0/1)
                                SelectedValue = selectedValue // Value from the selected column
                            };
                        })
                        .ToList();

                    // The selected values in the columns' sort priority order
                    var sortKeys = sortValues
                        .Select(sv => sv.SelectedValue);

                    // The key is the whole sequence of per-column values in priority order, with 0
                    // for a column that has no matching option; SortKeyComparer decides how two
                    // such sequences compare.
                    return sortKeys;
                }, SortKeyComparer);

            var output = new List<PickingRequestModel>();
            // Groups come out in the order each sold-to value first appears in the sorted rows, so
            // job numbers follow the sort order; the sold-to column is the first column whose
            // Format is ColumnRegex.sold, and First throws if there is none.
            int job = 0;

            // Group by sold-to-code so each output row is one row per job.
            foreach (var group in filteredData.GroupBy(r => r[report
                                                             .ColumnOptions
                                                             .First(co => co.Format == ColumnRegex.sold)
                                                             .Id]))
            {
                var job_number = ++job;
                // The 00000 format pads to five digits: job 7 gives JOB00007 here and PLOT00007 as
                // the order number.
                var reference_number = $"JOB{job_number:00000}";

                // One entry per qty-format column id, so two such columns sharing an id make
                // ToDictionary throw.
                var quantity_list = report.ColumnOptions
                    .Where(co => co.Format == ColumnRegex.qty)
                    .ToDictionary(co => co.Id,
                                  co =>
                    {
                        // Sum the column values for the current left-side group.
                        int sum = 0;
                        foreach (var row in group)
                        {
                            // Null cells count as 0; Convert.ToInt32 throws on text that is not a
                            // whole number.
                            sum += Convert.ToInt32(row[co.Id] ?? 0);
                        }
                        // A total of zero or less is sent as 1: cells 3, null and 4 give 7, while
                        // cells 0 and -2 give -2 and become 1.
                        return sum <= 0 ? 1 : sum;
                    });

                // OrderType is the same fixed text for every request, and SoldToAddress carries
                // the group's sold-to value.
                output.Add(new PickingRequestModel
                {
                    ReferenceNumber = reference_number,
                    SoldToAddress = group.Key,
                    OrderType = "Store Transfer",
                    OrderNumber = $"PLOT{job_number:00000}",
                    QuantityList = quantity_list
                });
            }

            return output.ToList();
        }

        /// <summary>
        /// Posts a single picking request, wrapped in a one-item list, and reports the outcome both
        /// as a toast and as the returned bool.
        /// </summary>
        private async Task<bool> SendRequest(PickingRequestModel requestPayload)
        {
            string baseUrl = _apiBaseUrl;
            string file = "pl/picking/export";
            // Plain concatenation, so _apiBaseUrl must end with a slash: a base of api/ yields
            // api/pl/picking/export.
            string apiUrl = $"{baseUrl}{file}";
            var apiResponse = await Client.PostAsync<ApiResponse<object>, List<PickingRequestModel>>(
                                      url: apiUrl,
                                      payload: [requestPayload]);

            // This check covers a failed call; the next one covers a call that went through but
            // whose body reports failure.
            if (!apiResponse.IsSuccess)
            {
                ToastSvc.ShowToast(apiResponse.ErrorMessage ?? "An error occured", severity: Severity.Error);
                return false;
            }

            var result = apiResponse.Data;
            // JsonIsResponseSuccessful also supplies the message used in both the error and the
            // success toast.
            if (!JsonIsResponseSuccessful(result, out string message))
            {
                ToastSvc.ShowToast(message, severity: Severity.Error);
                return false;
            }

            ToastSvc.ShowToast(message, severity: Severity.Success);
            return true;
        }
        #endregion

        #region Components Page
        /// <summary>
        /// Opens the date-range filter dialog and, on confirmation, reloads or refilters the
        /// reports for the chosen dates.
        /// </summary>
        private async Task OpenFilterAsync()
        {
            DialogOptions options = new()
            {
                BackdropClick = true,
                MaxWidth = MaxWidth.ExtraLarge,
                CloseOnEscapeKey = true,
                FullWidth = true,
                CloseButton = true
            };

            // Passes the current range, or an empty array before any range has been chosen.
            var parameters = new DialogParameters
            {
                ["DateRange"] = _due ?? [],
            };

            var dialog = (await DialogService.ShowAsync<Filter>("Filter", parameters, options))!;
            var result = await dialog.Result;

            // Cancelling or closing the dialog leaves _due and every report untouched, and
            // _isLoading has not been set yet.
            if (result!.Data is not DateTime?[] selectedDates)
            {
                return; // Dialog was closed or no valid result
            }

            _due = selectedDates; // Update global state with selected dates

            _isLoading = true;
            // The filter query is built once from the chosen dates and shared by every report in
            // the loop.
            var sortedQueryBuilder = BuildFilterQuery();

            foreach (var reportKvp in _reports)
            {

                // In API mode each report first takes its saved view settings from _localReports
                // and restarts at page 0, then gets a new URL and is fetched again.
                if (_autoLoadApi)
                {
                    reportKvp.Value.ColumnOptions = _localReports[reportKvp.Key].ColumnOptions;
                    reportKvp.Value.SortOrder = _localReports[reportKvp.Key].SortOrder;
                    reportKvp.Value.BaseFields = _localReports[reportKvp.Key].BaseFields;
                    reportKvp.Value.IncompleteRowData = _localReports[reportKvp.Key].IncompleteRowData;
                    reportKvp.Value.SelectedTemplId = _localReports[reportKvp.Key].SelectedTemplId;
                    reportKvp.Value.ColumnFilters = _localReports[reportKvp.Key].ColumnFilters;
                    reportKvp.Value.FilterOutput = _localReports[reportKvp.Key].FilterOutput;
                    reportKvp.Value.RowsPerPage = _localReports[reportKvp.Key].RowsPerPage;
                    reportKvp.Value.CurrentPage = 0;

                    // BuildApiUrl writes this report's CurrentApiUrl before the fetch; this
                    // two-argument overload relies on a query already stored in _queries for the
                    // label.
                    await BuildApiUrl(reportKvp.Key, sortedQueryBuilder);
                    await RetrieveReportFromApi(reportKvp.Key);
                    // The fetched report is prepared and saved in the same order as at start-up.
                    reportKvp.Value.ColumnOptions = await InitializeSave(reportKvp.Value.ColumnOptions);
                    await SaveStateToLocal(reportKvp.Key);
                    continue;
                }

                // Outside API mode only the MPT summary is refreshed, by narrowing its rows to the
                // selected dates; other reports stay as they are.
                if (string.Equals(reportKvp.Key, MPTSummary.Value))
                {
                    reportKvp.Value.ColumnOptions = _localReports[reportKvp.Key].ColumnOptions;
                    reportKvp.Value.SortOrder = _localReports[reportKvp.Key].SortOrder;
                    reportKvp.Value.BaseFields = _localReports[reportKvp.Key].BaseFields;
                    reportKvp.Value.IncompleteRowData = _localReports[reportKvp.Key].IncompleteRowData;
                    reportKvp.Value.SelectedTemplId = _localReports[reportKvp.Key].SelectedTemplId;
                    reportKvp.Value.ColumnFilters = _localReports[reportKvp.Key].ColumnFilters;
                    reportKvp.Value.FilterOutput = _localReports[reportKvp.Key].FilterOutput;
                    reportKvp.Value.RowsPerPage = _localReports[reportKvp.Key].RowsPerPage;
                    reportKvp.Value.CurrentPage = 0;
                    AddFilteredDateData(reportKvp.Key, selectedDates);
                    await SaveStateToLocal(reportKvp.Key);
                    continue;
                }
            }

            // Summary columns are derived again because the MPT summary's column options were
            // reassigned in the loop.
            _summaryColumns = await GetSummaryColumns(_reports[MPTSummary.Value].ColumnOptions, _stockSummaryColumns);

            _isLoading = false;
        }

        /// <summary>
        /// Recomputes a report's sort order and filters, refreshes its visible rows and page count,
        /// and returns the save task for the caller to await. The Home report skips the sort setup
        /// and is only refreshed.
        /// </summary>
        private Task InitializeSaveAndSort(string reportLabel)
        {
            var report = _reports[reportLabel];
            Task saveTask;
            switch (reportLabel)
            {
                case var _ when reportLabel == Home.Value:
                    {
                        saveTask = Task.CompletedTask;

                        break;
                    }

                default:
                    {
                        // Get all columns from MPT summary to determine which columns are summary columns for Detail.
                        var mptHeaders = _reports[MPTSummary.Value].ColumnOptions
                            .Where(c => _stockSummaryColumns.Contains(c.Id))
                            .Select(c => c.Id)
                            .Distinct()
                            .ToHashSet();

                        // Get detail column cannot serve as a summary column.
                        var invalidSummaryDetailColumns = _reports[Detail.Value].ColumnOptions
                            .Where(c => c.Format == ColumnRegex.date || c.Format == ColumnRegex.text || c.Format == ColumnRegex.integer)
                            .Where(c => !c.Sortable)
                            .Select(c => c.Id)
                            .Distinct()
                            .ToHashSet();

                        var wfColumns = report.ColumnOptions
                            .Where(c => c.Group == CategoryType.WorkFlow.Name)
                            .Select(c => c.Id)
                            .Distinct()
                            .ToHashSet();

                        // Keeps the MPT summary headers that are not workflow columns of this
                        // report: headers {x, y} with workflow columns {y} give {x}.
                        var overrideMPTHeaders = mptHeaders.Except(wfColumns).ToHashSet();

                        // Initialize restrictions only once
                        var rules = (report.ColumnRules)
                        ?? new ColumnRules()
                        {
                            Restrictions = new()
                            {
                                { 0, invalidSummaryDetailColumns },         // Summary can never become summary column again or something that is not sortable
                                { 1, mptHeaders },                         // Detail can never use keys from the MPT
                                { 2, _stockSummaryColumns.ToHashSet() },  // Mandatory columns
                                { 3, overrideMPTHeaders }                 // Columns exclude from restriction
                            }
                        };


                        // Pass the updated restrictions back to the method
                        saveTask = InitSortOrderAndSave(report.ColumnOptions, out report.OrderStates, out report.SortOrder, out report.BaseFields,
                                                        out report.ColumnFilters, rules);
                        break;
                    }
            }
            // InitSortOrderAndSave is not async, so its out arguments have already replaced
            // OrderStates, SortOrder, BaseFields and ColumnFilters before the rows are refiltered
            // here; the report's ColumnRules are used when present, otherwise a new set is built
            // from the sets above on each call.
            FilterSortAndPaginateOutput(reportLabel);
            // Example: 45 filtered rows at 20 per page give the ceiling of 2.25, which is 3 pages.
            _reports[reportLabel].TotalPages = (int)Math.Ceiling((double)_reports[reportLabel].FilterOutput.Count / _reports[reportLabel].RowsPerPage);
            // The save may still be running when this returns; callers that await the method wait
            // for it.
            return saveTask;
        }

        #endregion

        #region Components Actions
        /// <summary>
        /// Points _reports at the local set for Detail and at the API set otherwise, then rebuilds
        /// the report's query, fetches it and saves the prepared state.
        /// </summary>
        private async Task ChooseOptions(string reportLabel)
        {
            _isLoading = true;
            _reports = (reportLabel == Detail.Value) ? _localReports! : _apiReports!;
            var report = _reports[reportLabel];

            // A stage passes when it is blank, one of the report's allowed stages, or a stock
            // summary column; only workflow columns whose DefaultValue fails this test add a query
            // clause.
            Func<string, bool> stageExcludingSummaryColumns = stageName =>
                string.IsNullOrWhiteSpace(stageName) ||
                    this._allowedStagesFilter[reportLabel].Contains(stageName) ||
                    _stockSummaryColumns.Contains(stageName);

            // Example: column s1 with allowed stages ["Packed"] gives (!EXITS(qa, f:=f='s1' AND v
            // = 'Packed')).
            var queryRestrictions = report.ColumnOptions
                                        .Where(c => c.Group == CategoryType.WorkFlow.Name
                                                        && !stageExcludingSummaryColumns(c.DefaultValue))
                                        .Select(c => $"(!EXITS(qa, f:=f='{c.Id}' AND v = '{String.Join(" OR v=", _allowedStagesFilter[reportLabel])}'))")
                                        .ToList();

            var queryBuilder = $"{_queries[nameof(Report)]}";

            // With no clauses the base query is used unchanged; otherwise the clauses are joined
            // with AND and appended as a q parameter.
            queryBuilder = (queryRestrictions.Count == 0) ? queryBuilder :
                                        $"{queryBuilder}&q={String.Join(" AND ", queryRestrictions)}";
            await BuildApiUrl(reportLabel, [queryBuilder], BuildFilterQuery());

            switch (reportLabel)
            {
                case var _ when reportLabel == Home.Value:
                    {
                        break;
                    }

                case var _ when reportLabel == Detail.Value:
                    {
                        break;
                    }
            }

            await RetrieveReportFromApi(reportLabel);
            // Same order as at start-up: fetch, prepare the options, then persist.
            _reports[reportLabel].ColumnOptions = await InitializeSave(_reports[reportLabel].ColumnOptions);
            await SaveStateToLocal(reportLabel);

            _summaryColumns = await GetSummaryColumns(_reports[MPTSummary.Value].ColumnOptions, _stockSummaryColumns);

            _isLoading = false;
        }

        /// <summary>
        /// Opens the column dialog for the selected report's workflow columns and applies the
        /// returned order and visibility.
        /// </summary>
        private async Task ShowColumnHideShowMenu(MouseEventArgs e, bool visible)
        {
            DialogOptions options = new()
            {
                BackdropClick = true,
                MaxWidth = MaxWidth.Large,
                CloseOnEscapeKey = true,
                FullWidth = true,
                CloseButton = true
            };

            // Columns are listed by DropdownOrder, then by the OrderStates value at position Order
            // - 1; ElementAtOrDefault gives the default for an Order of 0 or one past the count,
            // so such columns sort as that default.
            var parameters = new DialogParameters
            {
                ["ReportOptions"] = _selectedReport!
                .ColumnOptions.Where(col => col.Group == CategoryType.WorkFlow.Name)
                .DistinctBy(x => x.Id)
                .OrderBy(x => x.DropdownOrder)
                .ThenBy(x => _selectedReport.OrderStates.Values.ElementAtOrDefault(x.Order - 1))
                .ToList(),
                ["FilterModel"] = _reports[_reportLabelSelected].OrderStates,
                ["AllowedStage"] = _allowedStagesFilter[_reportLabelSelected],
            };

            var dialog = (await DialogService.ShowAsync<ColumnOptions>("ColumnOptions", parameters, options))!;
            var result = await dialog.Result;

            // A closed dialog, or no selected report, ends the method before _isLoading is set.
            if (result!.Data is not List<ColumnOption> selectedOptions || _selectedReport == null)
            {
                // Dialog was closed or no valid result
                return;
            }

            _isLoading = true;

            // SelectedTemplId is set to -1 before the manual column changes are applied.
            _selectedReport.SelectedTemplId = -1;
            foreach (var option in selectedOptions)
            {
                // Each returned option must match an existing column id, otherwise FirstOrDefault
                // yields null and the assignment throws; only the first column with that id is
                // updated.
                _selectedReport.ColumnOptions.Where(col => col.Id == option.Id).FirstOrDefault()!.Order = option.Order;
                _selectedReport.ColumnOptions.Where(col => col.Id == option.Id).FirstOrDefault()!.Visible = option.Visible;
            }
            // The save is started before InitSortData runs and both are awaited together, so the
            // rows are refiltered only after the sort data is rebuilt.
            var saveTask = SaveStateToLocal(_reportLabelSelected);

            var saveSortTask = InitSortData(_reports[_reportLabelSelected].ColumnOptions,
                                             ref _reports[_reportLabelSelected].SortOrder,
                                             ref _reports[_reportLabelSelected].BaseFields);

            await Task.WhenAll(saveTask, saveSortTask);
            FilterSortAndPaginateOutput(_reportLabelSelected);

            _isLoading = false;
        }

        /// <summary>
        /// Rebuilds SortDropdownIds from the columns with a positive DropdownOrder, one id per
        /// column in DropdownOrder order, then reruns sorting and saving.
        /// </summary>
        private async Task OnSortBySortDropdown()
        {
            _selectedReport!.SortDropdownIds = [.. _selectedReport!.ColumnOptions
                                                                    .Where(col => col.DropdownOrder > 0)
                                                                    .DistinctBy(x => x.Id)
                                                                    .OrderBy(x => x.DropdownOrder)
                                                                    .Select(col => $"{col.Id}")];

            await InitializeSaveAndSort(_reportLabelSelected);
        }

        private async Task OnSortBySortIcon(string? column)
        {
            _isLoading = true;

            // The column's order state is replaced by the entry the OrderStates lookup holds for
            // its current value; a column id with no state throws.
            _reports[_reportLabelSelected].OrderStates[column!] = OrderStates[_reports[_reportLabelSelected].OrderStates[column!]];
            await InitializeSaveAndSort(_reportLabelSelected);

            _isLoading = false;
        }
        #endregion

        #region Table Footer
        /// <summary>
        /// Applies a new page size, recomputes the page count and returns to the first page; at
        /// page 0 the start index is always 0.
        /// </summary>
        public async Task ChangePagination(string reportLabel, int rowsPerPage)
        {
            var report = _reports[reportLabel];
            report.RowsPerPage = rowsPerPage;
            report.TotalPages = (int)Math.Ceiling((double)report.FilterOutput.Count / report.RowsPerPage);
            report.CurrentPage = 0;
            report.CurrentStartIndex = Math.Clamp(report.RowsPerPage * report.CurrentPage, 0, report.FilterOutput.Count);

            // State is persisted under _reportLabelSelected.
            await SaveStateToLocal(_reportLabelSelected);
        }

        private string ShowPageData(string reportLabel)
        {
            var report = _reports[reportLabel];
            // Example: start index 40, 20 rows per page and 45 filtered rows give "Showing 41 -
            // 45"; with no rows the text reads "Showing 1 - 0".
            return $"Showing {report.CurrentStartIndex + 1} - {Math.Min(report.CurrentStartIndex + report.RowsPerPage, report.FilterOutput.Count)}";
        }

        private async Task ChangePage(string reportLabel, bool addition)
        {
            var report = _reports[reportLabel];
            int delta = addition ? 1 : -1;
            // The page stays between 0 and TotalPages - 1: on page 2 of 3 a forward step stays at
            // 2, and with 0 pages the page stays 0.
            report.CurrentPage = Math.Clamp(report.CurrentPage + delta, 0, Math.Max(report.TotalPages - 1, 0));
            report.CurrentStartIndex = Math.Clamp(report.RowsPerPage * report.CurrentPage, 0, report.FilterOutput.Count);
            await SaveStateToLocal(_reportLabelSelected);
        }
        #endregion
        #region ColumnFilters
        /// <summary>
        /// Clears the value of the column's filter, sets its entry in _filterOpenStates to false
        /// and refilters; a column with no filter entry makes the assignment throw.
        /// </summary>
        private async Task AddColumnFilter(string id)
        {
            var filter = _reports[_reportLabelSelected].ColumnFilters.FirstOrDefault(f => f.ColumnId == id);
            filter!.Value = "";

            _filterOpenStates[id] = false;
            FilterSortAndPaginateOutput(_reportLabelSelected);

            await SaveStateToLocal(_reportLabelSelected);
        }

        private async Task RemoveColumnFilter(ColumnFilter columnFilter)
        {
            // With no filters there is nothing to reset and nothing is saved.
            if (_reports[_reportLabelSelected].ColumnFilters.Count == 0) return;

            var filter = _reports[_reportLabelSelected].ColumnFilters.FirstOrDefault(f => f.ColumnId == columnFilter.ColumnId);
            // Resetting means the default operator and an empty value.
            filter!.Operator = _defaultFilterType;
            filter.Value = "";

            FilterSortAndPaginateOutput(_reportLabelSelected);

            await SaveStateToLocal(_reportLabelSelected);
        }
        #endregion

        #region Utility
        /// <summary>
        /// Flattens the paginated parts into the stored query for the label first, so the
        /// two-argument overload reads the new query.
        /// </summary>
        private async Task BuildApiUrl(string reportLabel, List<string> paginatedQueryBuilder, List<string> sortedQueryBuilder)
        {
            _queries[reportLabel] = await _filterService.FlattenPaginatedQuery(paginatedQueryBuilder);
            await BuildApiUrl(reportLabel, sortedQueryBuilder);
        }

        private async Task BuildApiUrl(string reportLabel, List<string> sortedQueryBuilder)
        {
            // The MPT summary uses _mptSummaryApi and every other label uses _detailApi; the base
            // URL gets api/v1/query/ appended.
            _reports[reportLabel].CurrentApiUrl = await _filterService.BuildApiUrl(reportLabel == MPTSummary.Value ? _mptSummaryApi : _detailApi, _queries[reportLabel], sortedQueryBuilder, $"{_apiBaseUrl}api/v1/query/");
        }

        /// <summary>
        /// Supplies suggestions for a column: the ship date column, matched case-sensitively
        /// against the lowercased label, gets every entry of _dates, a column unknown to the MPT
        /// summary gets none, and any other gets the _shipVias entries containing the typed value.
        /// </summary>
        public async ValueTask<IEnumerable<string>> NetSuiteEDI(string columnId, string value)
        {
            if(EqualityComparer<String?>.Default.Equals(columnId, ColumnLabels.shipDate.ToLower()))
                return _dates;
            if (!_reports[MPTSummary.Value].ColumnOptions.Any(col => col.Id == columnId))
                return [];

            // The short delay makes the method yield before returning; the Where is lazy and runs
            // when the caller enumerates it, and string.Contains matches case-sensitively.
            await Task.Delay(1);
            return _shipVias.Where(c => c.Contains(value));
        }

        /// <summary>
        /// Works like NetSuiteEDI without the ship date shortcut, suggesting from _items instead.
        /// </summary>
        public async ValueTask<IEnumerable<string>> SyteLineNetSuite(string columnId, string value)
        {
            if (!_reports[MPTSummary.Value].ColumnOptions.Any(col => col.Id == columnId))
                return [];

            await Task.Delay(1);
            return _items.Where(c => c.Contains(value));
        }

        #endregion
    }
}
