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
        쟴잔 = 쟴잯;

        var fixedRows = new List<DynamicRow>();
        var dataRows = new List<DynamicRow>();

        // 분류
        foreach (var row in 쟴잔)
        {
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
        쟴잔 = dataRows;

        // 필터
        쟴잔 = 쟴잔.Where(잕).ToList();

        if (!string.IsNullOrWhiteSpace(쟴쟋))
        {
            쟴잔 = 쟴잔.Where(쟊).ToList();
        }

        if (쟴잤.Any())
        {
            쟴잔 = 쟴잔.Where(잿).ToList();
        }

        // 정렬
        if (!string.IsNullOrEmpty(쟴읾))
        {
            var sortColumn = 쟴입.FirstOrDefault(잿);
            if (sortColumn?.Format == a.ho.잎())
            {
                쟴잔 = 쟴쟱
                    ? 쟴잔.OrderBy(자).ToList()
                    : 쟴잔.OrderByDescending(쟫).ToList();
            }
            else if (sortColumn?.Format == a.ho.인())
            {
                쟴잔 = 쟴쟱
                    ? 쟴잔.OrderBy(쟄).ToList()
                    : 쟴잔.OrderByDescending(쟓).ToList();
            }
            else
            {
                쟴잔 = 쟴쟱
                    ? 쟴잔.OrderBy(쟔).ToList()
                    : 쟴잔.OrderByDescending(쟙).ToList();
            }
        }

        // 하위 요약행 생성 및 배치
        var rows = 쟴잔.Where(row => !row.IsSummaryRow).ToList();

        var tasks = 쟓();

        if (쟊().Any())
        {
            foreach (var groupColumn in 쟊())
            {
                rows = rows.Where(row => !string.IsNullOrEmpty(Convert.ToString(row[groupColumn]))).ToList();
            }
        }

        if (tasks.Any() && 쟊().Any())
        {
            var reversedGroupColumns = 쟊().AsEnumerable().Reverse();

            foreach (var groupColumn in reversedGroupColumns)
            {
                rows = rows.OrderBy(row => Convert.ToString(row[groupColumn])).ToList();
            }
        }

        var totalItems = 자() ? 쟴쟲 : rows.Count;
        var pagedData = rows.Skip(state.Page * state.PageSize).Take(state.PageSize).ToList();

        var items = new List<DynamicRow>();
        if (tasks.Any())
        {
            var groups = pagedData.GroupBy(쟍);

            foreach (var group in groups)
            {
                if (group.Any())
                {
                    items.AddRange(group);

                    // 그룹별 요약행 추가
                    if (쟊().Count > 0)
                    {
                        var groupSummary = 잿(group, tasks);
                        if (groupSummary != null) items.Add(groupSummary);
                    }
                }
            }

            // 전체 요약행은 현재 페이지가 마지막 페이지일 때만 출력
            if ((state.Page + 1) * state.PageSize >= totalItems)
            {
                var totalSummary = 잿(rows, tasks);
                if (totalSummary != null)
                    items.Add(totalSummary);
            }
        }
        else
        {
            items.AddRange(pagedData);
        }

        var orderedFixedRows = fixedRows
            .OrderBy(row => row.RowId)
            .ToList();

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
            var json = await 쟋쟂.GetFile(쟋잁, fileName);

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
        var path = Path.Combine(쟋쟂.PluginPath, string.Concat(a.ho.쟓쟗(), 쟋잁.UserId, a.ho.읻()));

        try
        {
            var bytes = await 쟋잁.ApiHttpClient.GetByteArrayAsync(path);
            var json = Encoding.UTF8.GetString(bytes);
            return JsonSerializer.Deserialize<UserDialogAnswers>(json) ?? new UserDialogAnswers();
        }
        catch
        {
            return new UserDialogAnswers();
        }
    }

    private async Task<UserReportViews> LoadUserReportViewsAsync()
    {
        var path = Path.Combine(쟋쟂.PluginPath, string.Concat(a.ho.쟙읿(), 쟋잁.UserId, a.ho.읻()));

        try
        {
            var bytes = await 쟋잁.ApiHttpClient.GetByteArrayAsync(path);
            var json = Encoding.UTF8.GetString(bytes);
            return JsonSerializer.Deserialize<UserReportViews>(json) ?? new UserReportViews();
        }
        catch
        {
            return new UserReportViews();
        }
    }

    private async Task ApplyViewAsync(string viewName)
    {
        if (string.IsNullOrWhiteSpace(viewName) || !쟴쟕.Reports.TryGetValue(쟴잧.Id, out var views) || !views.TryGetValue(viewName, out var view))
            return;
        잿(new List<string>(view.SelectedColumns));
        쟴잤 = view.ActiveFilters.Select(filter => new ColumnFilter
        {
            ColumnId = filter.ColumnId,
            Operator = filter.Operator,
            Value = filter.Value
        }).ToList();

        쟴(new List<string>(view.GroupByColumns));
        쟴잁 = new Dictionary<string, int>(view.ColumnLogicalOperators);
        쟴읾 = view.SortColumn;
        쟴쟱 = view.SortAscending;
        쟴쟁 = viewName;

        foreach (var column in 쟴입)
        {
            column.IsSelected = 잿().Contains(column.Id);
            column.IsGrouped = 쟊().Contains(column.Id);
        }

        await 쟴쟑.ReloadServerData();

        쟋잱.Add(잿(a.ho.쟙잗()).Replace(a.ho.쟫장(), viewName), Severity.Success);
    }

    private async Task CloseViewDialogAsync()
    {
        쟴잵 = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task ConfirmViewDialogAsync()
    {
        if (!string.IsNullOrWhiteSpace(쟴잷))
        {
            await ApplyViewAsync(쟴잷);
        }

        쟴잵 = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task CloseDialogAsync()
    {
        쟴쟇 = false;
        await InvokeAsync(StateHasChanged);
    }
}
