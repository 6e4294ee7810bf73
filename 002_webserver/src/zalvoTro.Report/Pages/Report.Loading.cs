/*
 * Feeds a server-side MudBlazor data grid for a report and loads the per-user data behind it.
 * LoadServerData splits the loaded rows into fixed rows and data rows, then filters and sorts the
 * data rows and orders them by the grouped columns. It adds group and grand-total summary rows,
 * cuts out the requested page and appends the fixed rows on the last page. The loaders read JSON
 * through the plugin service and fall back to null or an empty object on any failure.
 * ApplyViewAsync writes a saved view into the shared filter, grouping and sort fields before
 * asking the grid to reload.
 */
namespace zalvoTro.Report.Pages;
using zalvoTro.Report.Models;
using MudBlazor;
using PluginSettings;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

public partial class Report : ComponentBase, IDisposable
{
    private async Task<GridData<DynamicRow>> LoadServerData(GridState<DynamicRow> state)
    {
        displayedRows = loadedRows;

        var fixedRows = new List<DynamicRow>();
        var dataRows = new List<DynamicRow>();

        // 분류
        foreach (var row in displayedRows)
        {
            // Rows whose Part matches either value, ignoring case, or that are summary rows skip
            // search, filters and sorting and are only added at the end.
            if (row.Part.Equals(a.ho.쟫잖(), StringComparison.OrdinalIgnoreCase) ||
                row.Part.Equals(a.ho.쟫잞(), StringComparison.OrdinalIgnoreCase) ||
                row.IsSummaryRow)
            {
                fixedRows.Add(row);
            }
            else
            {
                dataRows.Add(row);
            }
        }
        displayedRows = dataRows;

        // 필터
        displayedRows = displayedRows.Where(IsDataRow).ToList();

        if (!string.IsNullOrWhiteSpace(searchText))
        {
            displayedRows = displayedRows.Where(MatchesSearch).ToList();
        }

        if (columnFilters.Any())
        {
            displayedRows = displayedRows.Where(MatchesColumnFilters).ToList();
        }

        // 정렬
        if (!string.IsNullOrEmpty(selectedSortingColumn))
        {
            var sortColumn = columnOptions.FirstOrDefault(IsSelectedSortingColumn);
            // Format picks the sort key: one value sorts as decimals and another as dates. Any
            // other format, or no matching column, sorts as text.
            if (sortColumn?.Format == a.ho.잎())
            {
                displayedRows = isSortingAscending
                    ? displayedRows.OrderBy(GetSortDecimalAscending).ToList()
                    : displayedRows.OrderByDescending(GetSortDecimalDescending).ToList();
            }
            else if (sortColumn?.Format == a.ho.인())
            {
                displayedRows = isSortingAscending
                    ? displayedRows.OrderBy(GetSortDateAscending).ToList()
                    : displayedRows.OrderByDescending(GetSortDateDescending).ToList();
            }
            else
            {
                displayedRows = isSortingAscending
                    ? displayedRows.OrderBy(GetSortTextAscending).ToList()
                    : displayedRows.OrderByDescending(GetSortTextDescending).ToList();
            }
        }

        // 하위 요약행 생성 및 배치
        var rows = displayedRows.Where(row => !row.IsSummaryRow).ToList();

        var tasks = GetSumColumns();

        if (groupedColumnIds.Any())
        {
            // Sorting by each grouped column from last to first works because OrderBy is stable.
            // For groups [A, B], rows are sorted by B and then by A, so A is the primary key and B
            // the secondary. The user's sort breaks ties inside each group.
            var reversedGroupColumns = groupedColumnIds.AsEnumerable().Reverse();

            foreach (var groupColumn in reversedGroupColumns)
            {
                rows = rows.OrderBy(row => Convert.ToString(row[groupColumn])).ToList();
            }
        }

        var totalItems = rows.Count;
        var pagedData = rows;

        var items = new List<DynamicRow>();
        if (tasks.Any())
        {
            // GroupBy keeps groups in the order their keys first appear, so each group stays
            // contiguous and its subtotal lands right after its rows.
            var groups = pagedData.GroupBy(GetRowGroupingKey);

            foreach (var group in groups)
            {
                if (group.Any())
                {
                    items.AddRange(group);

                    // 그룹별 요약행 추가
                    if (groupedColumnIds.Count > 0)
                    {
                        // A null summary is dropped, so a group can end without a subtotal.
                        var groupSummary = CreateSummaryRow(group, tasks);
                        if (groupSummary != null) items.Add(groupSummary);
                    }
                }
            }

            // 전체 요약행은 현재 페이지가 마지막 페이지일 때만 출력
            if (rows.Any())
            {
                // The grand total covers all rows, not one group. It is added whenever there are
                // sum columns and at least one row.
                var totalSummary = CreateSummaryRow(rows, tasks);
                if (totalSummary != null)
                    items.Add(totalSummary);
            }
        }
        else
        {
            items.AddRange(pagedData);
        }

        // subtotals and the grand total are made over all rows, then the page is cut; fixed rows close the last page
        totalItems = items.Count;
        items = items.Skip(state.Page * state.PageSize).Take(state.PageSize).ToList();

        var orderedFixedRows = fixedRows
            .OrderBy(row => row.RowId)
            .ToList();

        // Fixed rows are not counted in totalItems. With 45 items and PageSize 20, page index 2
        // gives 60 >= 45, so only that page gets them.
        if ((state.Page + 1) * state.PageSize >= totalItems)
        items.AddRange(orderedFixedRows);

        return new GridData<DynamicRow>
        {
            Items = items,
            TotalItems = totalItems
        };
    }

    private async Task<PluginSettings.Settings?> LoadSettingsAsync(string fileName)
    {
        try
        {
            var json = await AppHelper.GetFile(GARPAppPluginService, fileName);

            // A blank file and any exception, including bad JSON, both give null, so callers must
            // handle a missing settings object.
            if (string.IsNullOrWhiteSpace(json))
                return null;

            return JsonSerializer.Deserialize<Settings>(json);
        }
        catch
        {
            return null;
        }
    }

    private async Task<UserDialogAnswers> LoadUserDialogAnswersAsync()
    {
        // The file name is a prefix, the user id and a suffix, so each user has a separate file
        // under the plugin path.
        var path = Path.Combine(AppHelper.PluginPath, string.Concat(a.ho.쟓쟗(), GARPAppPluginService.UserId, a.ho.읻()));

        try
        {
            var bytes = await GARPAppPluginService.ApiHttpClient.GetByteArrayAsync(path);
            var json = Encoding.UTF8.GetString(bytes);
            // A failed request, bad JSON or JSON that reads as null all return an empty object, so
            // a user with no saved file starts from defaults.
            return JsonSerializer.Deserialize<UserDialogAnswers>(json) ?? new UserDialogAnswers();
        }
        catch
        {
            return new UserDialogAnswers();
        }
    }

    private async Task<UserReportViews> LoadUserReportViewsAsync()
    {
        var path = Path.Combine(AppHelper.PluginPath, string.Concat(a.ho.쟙읿(), GARPAppPluginService.UserId, a.ho.읻()));

        try
        {
            var bytes = await GARPAppPluginService.ApiHttpClient.GetByteArrayAsync(path);
            var json = Encoding.UTF8.GetString(bytes);
            // Uses the same per-user fetch as the dialog answers, with a different prefix and the
            // same empty-object fallback.
            return JsonSerializer.Deserialize<UserReportViews>(json) ?? new UserReportViews();
        }
        catch
        {
            return new UserReportViews();
        }
    }

    private async Task ApplyViewAsync(string viewName)
    {
        // Returns without changes when the name is blank, the report has no saved views or the
        // view is absent.
        if (string.IsNullOrWhiteSpace(viewName) || !userReportViews.Reports.TryGetValue(reportModel.Id, out var views) || !views.TryGetValue(viewName, out var view))
            return;
        // Here and below, new lists and dictionaries are built from the view, so later changes to
        // grid state leave the stored view as it was.
        SetVisibleColumns(new List<string>(view.SelectedColumns));
        columnFilters = view.ActiveFilters.Select(filter => new ColumnFilter
        {
            ColumnId = filter.ColumnId,
            Operator = filter.Operator,
            Value = filter.Value
        }).ToList();

        groupedColumnIds = new List<string>(view.GroupByColumns);
        columnLogicalOperators = new Dictionary<string, int>(view.ColumnLogicalOperators);
        selectedSortingColumn = view.SortColumn;
        isSortingAscending = view.SortAscending;
        selectedViewName = viewName;

        // The column flags are synced before the reload so that columnOptions matches the applied
        // view.
        foreach (var column in columnOptions)
        {
            column.IsSelected = GetVisibleColumnIds().Contains(column.Id);
            column.IsGrouped = groupedColumnIds.Contains(column.Id);
        }

        // The reload comes after every field is set, so the grid's next data request sees the
        // whole view.
        await dataGrid.ReloadServerData();

        // The localized message holds a placeholder that is replaced by the view name.
        Snackbar.Add(Localize(a.ho.쟙잗()).Replace(a.ho.쟫장(), viewName), Severity.Success);
    }

    private async Task CloseViewDialogAsync()
    {
        _showViewDialog = false;
        // InvokeAsync runs StateHasChanged on the component's dispatcher, so the re-render is safe
        // even when the call comes from outside it.
        await InvokeAsync(StateHasChanged);
    }

    private async Task ConfirmViewDialogAsync()
    {
        if (!string.IsNullOrWhiteSpace(_selectedViewDialogName))
        {
            await ApplyViewAsync(_selectedViewDialogName);
        }

        // The dialog closes whether or not a view was applied.
        _showViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task CloseDialogAsync()
    {
        _showDialog = false;
        await InvokeAsync(StateHasChanged);
    }
}
