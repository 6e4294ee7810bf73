/*
 * Saves a user's dialog answers and named report views. Each is written as indented JSON and
 * posted as a multipart upload to a per-user file path under the plugin path. Answers for the
 * current report are rebuilt from its visible items, and views are snapshots of the grid state
 * stored by report id and view name. Both upload methods catch every failure, show it in a
 * snackbar and return false, so success messages appear only after a true result. The dialog
 * methods reset their selection field, set a visibility flag and request a re-render.
 */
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
        // A null model or an empty dialog leaves the stored answers untouched and sends nothing.
        if (reportModel?.Dialog != null && reportModel.Dialog.Any())
        {
            var answers = reportModel.Dialog
                .Where(IsVisibleDesignatedDialog)
                .Select(CreateDialogAnswer)
                .ToList();

            // This replaces any earlier answers for this report id, and the whole answers object,
            // covering every report, is uploaded.
            userDialogAnswers.Reports[reportModel.Id] = answers;

            if (await SaveDialogAnswersToServer())
                Snackbar.Add(Localize("DialogAnswersSaved"), Severity.Success);
        }
    }
    public async Task<bool> SaveDialogAnswersToServer()
    {
        try
        {
            // The same combined path is used both as the POST target and as the multipart field
            // name.
            var path = Path.Combine($"{AppHelper.PluginPath}", $"{UserFiles.DialogAnswersPrefix}{GARPAppPluginService.UserId}{UserFiles.JsonExtension}");
            var jsonDialogAnswers = System.Text.Json.JsonSerializer.Serialize(userDialogAnswers, new JsonSerializerOptions { WriteIndented = true });
            using var streamDialogAnswers = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonDialogAnswers));

            using var content = new MultipartFormDataContent();
            content.Add(new StreamContent(streamDialogAnswers), path, $"{UserFiles.DialogAnswersPrefix}{GARPAppPluginService.UserId}{UserFiles.JsonExtension}");

            using var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = content
            };
            using var response = await GARPAppPluginService.ApiHttpClient.SendAsync(request);
            // A non-success status throws here, so it reaches the catch and the method returns
            // false.
            response.EnsureSuccessStatusCode();
            return true;
        }
        catch (Exception ex)
        {
            // No exception escapes, whether it comes from serialization, the network or the status
            // check.
            Console.WriteLine($"Error saving dialog answers: {ex.Message}");
            Snackbar.Add(ex.Message, Severity.Error);
            return false;
        }
    }
    private async Task<bool> SaveReportViewsToServer()
    {
        try
        {
            // в root плагина
            var path = Path.Combine($"{AppHelper.PluginPath}", $"{UserFiles.ReportViewsPrefix}{GARPAppPluginService.UserId}{UserFiles.JsonExtension}");
            // userReportViews is serialized whole, so one request writes this user's views for
            // every report.
            var jsonSetup = System.Text.Json.JsonSerializer.Serialize(userReportViews, new JsonSerializerOptions { WriteIndented = true });
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonSetup));

            using var content = new MultipartFormDataContent();
            content.Add(new StreamContent(stream), path, $"{UserFiles.ReportViewsPrefix}{GARPAppPluginService.UserId}{UserFiles.JsonExtension}");

            using var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = content
            };
            using var response = await GARPAppPluginService.ApiHttpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error SaveReportViewsToServer: {ex.Message}");
            Snackbar.Add(ex.Message, Severity.Error);
            return false;
        }
    }
    private async Task SaveReportViewAsync(string viewName, bool isEditMode)
    {
        if (string.IsNullOrWhiteSpace(viewName)) return;
        // The collections are copied, so later changes to the grid's columns, filters or grouping
        // don't alter the saved view.
        var reportView = new ReportView
        {
            Name = viewName,
            SelectedColumns = new List<string>(GetColumnOrder()),
            ActiveFilters = columnFilters.Select(f => new ColumnFilter { ColumnId = f.ColumnId, Operator = f.Operator, Value = f.Value }).ToList(),
            GroupByColumns = new List<string>(groupedColumnIds),
            ColumnLogicalOperators = new Dictionary<string, int>(columnLogicalOperators),
            SortColumn = selectedSortingColumn,
            SortAscending = isSortingAscending,
            ModifiedDate = DateTime.Now
        };
        // A new view gets the current time. An edit keeps the stored creation date when the view
        // is found and falls back to the current time when it is not.
        if (!isEditMode)
            reportView.CreatedDate = DateTime.Now;
        else if (userReportViews.Reports.TryGetValue(reportModel.Id, out var views) && views.TryGetValue(viewName, out var v))
            reportView.CreatedDate = v.CreatedDate;
        else
            reportView.CreatedDate = DateTime.Now;

        // The per-report dictionary is created on first save, and a view with the same name is
        // overwritten.
        if (!userReportViews.Reports.ContainsKey(reportModel.Id))
            userReportViews.Reports[reportModel.Id] = new Dictionary<string, ReportView>();
        userReportViews.Reports[reportModel.Id][viewName] = reportView;
        selectedViewName = viewName;
        // On a failed upload the in-memory view and selectedViewName stay changed, and only the
        // success message is skipped.
        if (!await SaveReportViewsToServer()) return;
        // The localized text's literal "{0}" is filled by string replacement.
        var msg = isEditMode ? Localize("ReportViewUpdated").Replace("{0}", viewName) : Localize("ReportViewSaved").Replace("{0}", viewName);
        Snackbar.Add(msg, Severity.Success);
    }
    private async Task CloseSaveViewDialog()
    {
        _showSaveViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }
    private async Task ConfirmSaveView()
    {
        if (string.IsNullOrWhiteSpace(_newViewName)) return;
        // Edit mode is chosen when this report already has a view with that name, so its creation
        // date survives the overwrite.
        var exists = userReportViews.Reports.ContainsKey(reportModel.Id) && userReportViews.Reports[reportModel.Id].ContainsKey(_newViewName);
        await SaveReportViewAsync(_newViewName, exists);
        // The dialog closes even when the upload failed, but a blank name returns earlier and
        // leaves it open.
        _showSaveViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenLoadViewDialog()
    {
        // The load dialog does not open when this report has no stored views.
        if (!userReportViews.Reports.TryGetValue(reportModel.Id, out var views) || !views.Any()) return;
        _selectedLoadViewName = string.Empty;
        _showLoadViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenDeleteViewDialog()
    {
        // The same empty-views guard applies to the delete dialog.
        if (!userReportViews.Reports.TryGetValue(reportModel.Id, out var views) || !views.Any()) return;
        _selectedDeleteViewName = string.Empty;
        _showDeleteViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
    private async Task OpenSaveViewDialog()
    {
        // The name is cleared on every open, so an earlier entry is not offered again.
        _newViewName = string.Empty;
        _showSaveViewDialog = true;
        await InvokeAsync(StateHasChanged);
    }
}
