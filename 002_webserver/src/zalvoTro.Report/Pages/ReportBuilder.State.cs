// The report builder's state and actions that its markup (ReportBuilder.razor) and its ERP look-ups (ReportBuilder.razor.cs) use.
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    public partial class ReportBuilder
    {
        /// <summary>
        /// Gives the HTTP client used for the session and save requests.
        /// </summary>
        [Inject] private IAppPluginService _clientService { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;

        /// <summary>What the user enters in the builder.</summary>
        public sealed class BuilderAnswers
        {
            public string ReportName { get; set; } = string.Empty;
            public string Columns { get; set; } = string.Empty;
            public string ExportFormat { get; set; } = "xlsx";
            public string? ExportFileName { get; set; }
            public List<string> GroupBy { get; set; } = [];
        }

        private sealed record PluginFiles(string PluginPath);

        /// <summary>
        /// Root for saved builds: a report named "Sales" goes to
        /// plugins/Report/ReportBuilder/Sales.json.
        /// </summary>
        private readonly PluginFiles _pluginFiles = new("plugins/Report");
        /// <summary>
        /// Set by OnInitializedAsync; stays null if the response body has no session, and in that
        /// case Dispose ends nothing.
        /// </summary>
        private SessionDto? _session;
        private string serverPath = string.Empty;
        private string companyFolderName = string.Empty;
        private MudDataGrid<ColumnOption>? _optionsGrid;
        private List<ColumnOption> _columnOptions = [];
        private BuilderAnswers _dialogAnswers = new();

        private bool _showDialog = true;
        private bool _showOptionsDialog;
        private bool _isShowingInitialSpinner = true;
        private readonly DialogOptions _dialogOptions = new() { MaxWidth = MaxWidth.Large, FullWidth = true, CloseButton = true };
        private readonly DialogOptions _optionsDialogOptions = new() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseButton = true };
        private readonly string _dialogClass = string.Empty;
        private readonly string _dialogStyle = string.Empty;
        private readonly string _dialogIcon = Icons.Material.Filled.Build;
        private readonly string _optionsDialogIcon = Icons.Material.Filled.Settings;
        private readonly Color _dialogColor = Color.Primary;

        /// <summary>
        /// Saving needs a non-blank report name and at least one selected column.
        /// </summary>
        private bool CanSave => !string.IsNullOrWhiteSpace(_dialogAnswers.ReportName) && _columnOptions.Any(c => c.IsSelected);

        protected override async Task OnInitializedAsync()
        {
            // Starts a session before the spinner is cleared; if the request throws,
            // _isShowingInitialSpinner stays true.
            var response = await _clientService.ApiHttpClient.PostAsync("api/session/start", null);
            _session = await response.Content.ReadFromJsonAsync<SessionDto>();
            _isShowingInitialSpinner = false;
        }

        private string ExcelExportFormat() => "xlsx";

        private void OnDialogVisibilityChanged(bool visible) => _showDialog = visible;

        private void OnOptionsDialogVisibilityChanged(bool visible) => _showOptionsDialog = visible;

        private void OpenOptionsDialog() => _showOptionsDialog = true;

        private void CloseOptionsDialog() => _showOptionsDialog = false;

        /// <summary>
        /// Throws InvalidOperationException when no option has that column.
        /// </summary>
        private string LabelOf(string column) => _columnOptions.First(c => c.Column == column).GarpLabel;

        /// <summary>
        /// The returned task is discarded, so the caller does not wait for it and its exceptions
        /// are not observed here.
        /// </summary>
        private void UpdateIsSelected(string column, bool value) => _ = SelectedOption(LabelOf(column), value);

        private void UpdateIsGrouped(string column, bool value) => _ = GroupedOption(LabelOf(column), value);

        /// <summary>
        /// Joined with ", "; ModifyCurrentOptions splits on commas and trims, so this text reads
        /// back as the same labels.
        /// </summary>
        private void OnSelectedOptions(List<string> labels) => _dialogAnswers.Columns = string.Join(", ", labels);

        private void OnGroupedOptions(List<string> labels) => _dialogAnswers.GroupBy = labels;

        /// <summary>Makes the column options follow the comma-separated columns: new names get an option, left-out ones are hidden.</summary>
        private void ModifyCurrentOptions()
        {
            // For "A, B, ,A" the empty entry is dropped and the duplicate removed, leaving [A, B];
            // an option stays selected only if its label is in this list.
            var names = _dialogAnswers.Columns.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct().ToList();
            foreach (var option in _columnOptions)
                option.IsSelected = names.Contains(option.GarpLabel);
            // A new name becomes a selected option, with that name used as its column, label and
            // header.
            foreach (var name in names.Where(n => _columnOptions.All(c => c.GarpLabel != n)))
                _columnOptions.Add(new ColumnOption { Column = name, GarpLabel = name, HeaderDisplay = name, IsSelected = true });
            Snackbar.Add($"{_dialogAnswers.ReportName}: {names.Count} columns", Severity.Info);
        }

        /// <summary>After the user confirms, saves the built report (answers and column options) in the plug-in file store.</summary>
        private async Task ConfirmSave()
        {
            var name = _dialogAnswers.ReportName.Trim();
            // A blank name returns before any prompt; ShowMessageBox returns bool?, and only an
            // explicit true (Save) goes on.
            if (name.Length == 0 || await DialogService.ShowMessageBox("Export Report", $"Save report '{name}'?", "Save", cancelText: "Cancel") != true)
                return;
            var path = $"{_pluginFiles.PluginPath}/ReportBuilder/{name}.json";
            var json = JsonSerializer.Serialize(new { Answers = _dialogAnswers, Columns = _columnOptions });
            // The JSON is sent as one multipart part named by the path, with the file name
            // name.json, and posted to that same path on the client's base address.
            using var form = new MultipartFormDataContent { { new StringContent(json), path, name + ".json" } };
            var response = await _clientService.ApiHttpClient.PostAsync(path, form);
            Snackbar.Add(response.IsSuccessStatusCode ? $"Saved {path}" : $"Not saved: {response.StatusCode}", response.IsSuccessStatusCode ? Severity.Success : Severity.Error);
        }

        public void Dispose()
        {
            // The DELETE is not awaited; disposal returns at once and the request's outcome is not
            // observed.
            if (_session is not null)
                _ = _clientService.ApiHttpClient.DeleteAsync($"api/session/end/{_session.SessionId}");
        }
    }
}
