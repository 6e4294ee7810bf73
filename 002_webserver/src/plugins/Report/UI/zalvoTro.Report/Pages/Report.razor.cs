using System.Text.Json;
using zalvoTro;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
    private async Task SaveDialogAnswersAsync()
    {
        if (_selectedReport?.Dialog != null && _selectedReport.Dialog.Any())
        {
            var answers = _selectedReport.Dialog
                .Where(d => d.IsVisible)
                .Select(d => new DialogAnswer
                {
                    ReportID = d.ReportID,
                    DialogID = d.ID,
                    Presencement = d.Presencement,
                    Req = d.Req,
                    Date = SetDate(d)
                })
                .ToList();

            _dialogAnswers.Reports[_selectedReport.Id] = answers;

            await SaveDialogAnswersToServer();
            _snackbar.Add(Lang("DialogAnswersSaved"), Severity.Success);
        }
    }
    public async Task SaveDialogAnswersToServer()
    {
        try
        {
            var path = Path.Combine($"{_system.PluginPath}", $"{UserDown.DialogAnswersHttp}{_user.UserId}{UserDown.Json}");
            var jsonDialogAnswers = System.Text.Json.JsonSerializer.Serialize(_dialogAnswers, new JsonSerializerOptions { WriteIndented = true });
            using var streamDialogAnswers = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonDialogAnswers));

            using var content = new MultipartFormDataContent();
            content.Add(new StreamContent(streamDialogAnswers), path, $"{UserDown.DialogAnswersHttp}{_user.UserId}{UserDown.Json}");

            using var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = content
            };
            await _user.ApiHttpClient.SendAsync(request);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error saving dialog answers: {ex.Message}");
        }
    }
    private async Task SaveReportViewsToServer()
    {
        try
        {
            // в root плагина
            var path = Path.Combine($"{_system.PluginPath}", $"{UserDown.ReportViewsHttp}{_user.UserId}{UserDown.Json}");
            var jsonSetup = System.Text.Json.JsonSerializer.Serialize(_reportViews, new JsonSerializerOptions { WriteIndented = true });
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonSetup));

            using var content = new MultipartFormDataContent();
            content.Add(new StreamContent(stream), path, $"{UserDown.ReportViewsHttp}{_user.UserId}{UserDown.Json}");

            using var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = content
            };
            await _user.ApiHttpClient.SendAsync(request);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error SaveReportViewsToServer: {ex.Message}");
        }
    }
    private async Task SaveReportViewAsync(string viewName, bool isEditMode)
    {
        if (string.IsNullOrWhiteSpace(viewName)) return;
        var reportView = new ReportView
        {
            Name = viewName,
            SelectedColumns = new List<string>(SelectedReportColumns()),
            ActiveFilters = _activeFilters.Select(f => f).ToList(),
            GroupByColumns = new List<string>(GroupByColumns()),
            ColumnLogicalOperators = new Dictionary<string, int>(_columnLogicalOperators),
            SortColumn = _sortColumn,
            SortAscending = _sortAscending,
            ModifiedDate = DateTime.Now
        };
        if (!isEditMode)
            reportView.CreatedDate = DateTime.Now;
        else if (_reportViews.Reports.TryGetValue(_selectedReport.Id, out var views) && views.TryGetValue(viewName, out var v))
            reportView.CreatedDate = v.CreatedDate;
        else
            reportView.CreatedDate = DateTime.Now;

        if (!_reportViews.Reports.ContainsKey(_selectedReport.Id))
            _reportViews.Reports[_selectedReport.Id] = new Dictionary<string, ReportView>();
        _reportViews.Reports[_selectedReport.Id][viewName] = reportView;
        _currentViewName = viewName;
        await SaveReportViewsToServer();
        var msg = isEditMode ? Lang("ReportViewUpdated").Replace("{0}", viewName) : Lang("ReportViewSaved").Replace("{0}", viewName);
        _snackbar.Add(msg, Severity.Success);
    }
    private async Task CloseSaveViewDialog()
    {
        _showSaveViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }
    private async Task ConfirmSaveView()
    {
        if (string.IsNullOrWhiteSpace(_newViewName)) return;
        var exists = _reportViews.Reports.ContainsKey(_selectedReport.Id) && _reportViews.Reports[_selectedReport.Id].ContainsKey(_newViewName);
        await SaveReportViewAsync(_newViewName, exists);
        _showSaveViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenLoadViewDialog()
    {
        if (!_reportViews.Reports.TryGetValue(_selectedReport.Id, out var views) || !views.Any()) return;
        _selectedLoadViewName = string.Empty;
        _showLoadViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenDeleteViewDialog()
    {
        if (!_reportViews.Reports.TryGetValue(_selectedReport.Id, out var views) || !views.Any()) return;
        _selectedDeleteViewName = string.Empty;
        _showDeleteViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenSaveViewDialog()
    {
        _newViewName = string.Empty;
        _showSaveViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
}
