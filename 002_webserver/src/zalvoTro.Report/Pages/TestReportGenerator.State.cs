/*
 * Holds the services, model and UI flags of the test-report generator, plus handlers that reset
 * the report data, cancel the new-report dialog, or save a named report under the current model
 * id.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using PluginServer.Core.Component;
using PluginServer.Core.Providers.Toast;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages;

// The test-report generator's services and state.
public partial class TestReportGenerator
{
    [Inject] private JsService JsService { get; set; } = default!;
    [Inject] private ToastProvider Toast { get; set; } = default!;
    [Inject] private ProviderContext ProviderContext { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    private TestReportModel Model { get; set; } = new();
    private bool showReportTemplate = true, showScenarioReport = true, showHelpDialog, helpDrawerOpen, showNewReportDialog;
    private string loadingMessage = "Loading the reports…", newReportName = string.Empty;

    // No language table for this page: a text is its own translation.
    private static string L(string text) => text;

    /// <summary>
    /// Events from JavaScript can arrive outside the renderer's context, so StateHasChanged is
    /// routed through InvokeAsync and the returned task is discarded.
    /// </summary>
    private void OnJsEvent(string message) => _ = InvokeAsync(StateHasChanged);

    private void OnClickResetReport()
    {
        showHelpDialog = helpDrawerOpen = false;
        // Both panels close before Data is replaced by a fresh object and the reports reload.
        Data = new();
        LoadReports();
    }

    private void OnClickCancelNewReport()
    {
        showNewReportDialog = false;
        newReportName = string.Empty;
    }

    /// <summary>
    /// The list for Model.Id is created on first use. TryAdd leaves any report already stored under
    /// that name untouched; the dialog then closes and the name is cleared.
    /// </summary>
    private void OnClickSaveNewReport()
    {
        if (!Data.Reports.TryGetValue(Model.Id, out var reports))
            Data.Reports[Model.Id] = reports = [];
        reports.TryAdd(newReportName, []);
        OnClickCancelNewReport();
    }
}
