/*
 * Manages the server-side session, the Excel import and the live updates of the report
 * configuration page. InitSessionAsync loads the first session and the settings. HeartBeat then
 * reports activity every ten seconds until Dispose cancels it and ends the session.
 * HandleSubmitAsync decodes each uploaded workbook into MappingRow entries in Rows and registers
 * new context reports. ReceiveMessage handles tagged text messages: it grafts tree nodes into
 * menus, updates status labels and the report index, and switches IsGlobalUploading. That flag
 * starts and stops the rotating upload titles through Start and End.
 */
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using static AlriTec.ReportGenerator;
using AlriTec;
using System.Net.Http.Json;
using System.Text.Json;
using MudBlazor;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;
using System.IO.Compression;
using Plugin.Shared;
using System.IO;
using System.Linq;
using System;
using System.Collections.Generic;
using zalvoTro.Report.Models;
using zalvoTro.Report.Services;
namespace zalvoTro.Report.Pages
{
    [Authorize]
    public partial class Report_Config : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        [Microsoft.AspNetCore.Components.Inject]
        private ISnackbar SnackbarRef { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private AppStateService AppState { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private IDialogService DialogService { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private AppHelper AppHelper { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private LocalLanguageService LocalLanguageService { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.AspNetCore.Components.NavigationManager Navigation { get; set; } = null!;

        /// <summary>
        /// Reads the client from AppPluginService on every access, so it always matches the
        /// service's current client.
        /// </summary>
        private System.Net.Http.HttpClient Http => AppPluginService.ApiHttpClient;

        [Microsoft.AspNetCore.Components.Inject]
        private IAppPluginService AppPluginService { get; set; } = null!;

        [Microsoft.AspNetCore.Components.Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        private bool _showImport;
        private bool _isLoading;
        private bool _isSaving;
        private bool _isGlobalUploading;
        private bool _isDirty;
        private ReportNode? _rootNode;
        /// <summary>
        /// Alias over selectedReport: reading or writing either name affects the same value.
        /// </summary>
        private ReportNode? _selectedNode { get => selectedReport; set => selectedReport = value; }
        private ReportNode? _editedNode;
        private string? _selectedSheet;
        private bool _isFirstDrawerOpen;
        private bool _isSecondDrawerOpen;
        private bool _isThirdDrawerOpen;
        private bool _showRawFormats;

        /// <summary>
        /// Setting the same value again returns early, so a second Start loop is never launched for
        /// an upload already in progress. True launches Start, which keeps cycling titles while the
        /// flag stays true; false calls End to stop the title service.
        /// </summary>
        private bool IsGlobalUploading
        {
            get => _isGlobalUploading;
            set
            {
                if (_isGlobalUploading == value) return;
                _isGlobalUploading = value;

                if (value)
                    Start();
                else
                    End();
            }
        }

        /// <summary>
        /// A non-null date is also written into _reportModel.Date in yyyy-MM-dd form. Null only
        /// clears the backing field and leaves the model's Date untouched.
        /// </summary>
        private DateTime? ActionDate
        {
            get => actionDate;
            set
            {
                actionDate = value;
                if (value.HasValue)
                {
                    _reportModel.Date = value.Value.ToString("yyyy-MM-dd");
                }
            }
        }

        /// <summary>
        /// Recomputed from Rows on every read: each distinct non-blank Source file name that has at
        /// least one mapped row.
        /// </summary>
        private HashSet<string> MappedSourceFiles
        {
            get
            {
                return Rows
                    .Where(m => !string.IsNullOrWhiteSpace(m.Source))
                    .Select(m => m.Source)
                    .ToHashSet();
            }
        }

        /// <summary>
        /// Falls back to the key itself when the language service has no entry, so callers always
        /// get a non-null string.
        /// </summary>
        private string getTextTranslate(string key)
        {
            return LocalLanguageService.Get(key) ?? key;
        }

        private string SessionBackgroundColor => currentSettings.Config.TextRowBackgroundColor;
        private string SessionTextColor => currentSettings.Config.TextRowTextColor;

        /// <summary>
        /// Exposes notes as one multi-line string. Blank input resets to an empty list. Otherwise
        /// the text is split on Environment.NewLine and on "\n" with empty entries kept, so
        /// "a\n\nb" yields three notes, the middle one empty.
        /// </summary>
        private string? newFilterText
        {
            get
            {
                if (notes is null || !notes.Any())
                    return string.Empty;
                return string.Join(Environment.NewLine, notes);
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    notes = new List<string>();
                    return;
                }
                notes = value
                    .Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None)
                    .ToList();
            }
        }
        /// <summary>
        /// Imports every pending upload in turn. Each successful file adds its definition rows to
        /// Rows, gets a display name and is removed from _files; skipped or failed files stay in
        /// _files. Listeners are notified only when at least one new context report was registered.
        /// </summary>
        private async Task HandleSubmitAsync()
        {
            bool moduleExists = false;


            // Iterates over a copy because successful files are removed from _files inside the
            // loop.
            foreach (var file in this._files.ToList())
            {
                try
                {
                    // Incremented before decoding, so the progress callback already counts the
                    // current file.
                    _currentFileIndex++;

                    using var streamDocument =
                        await file.OpenReadStream(long.MaxValue).ReadAllBytesAsync();

                    // Progress callback passed to the decoder. With two files and
                    // _currentFileIndex at 1, percentGlobal is 50 and a file block is 50, so half
                    // of the sub-steps done gives 50 + 0.5 × 50 = 75. Reaching 100 clamps the
                    // value and logs a completion line for the file.
                    async Task _UpdateProgress(string message, int part, int sub, int subTotal)
                    {
                        double percentGlobal = ((double)_currentFileIndex / _totalFiles) * 100;

                        double subProgress = subTotal > 0
                            ? (double)sub / subTotal
                            : 0;

                        double fileBlockSize = ((double)1 / _totalFiles) * 100;

                        double globalProgress =
                            percentGlobal + subProgress * fileBlockSize;

                        if (globalProgress >= 100)
                        {
                            _progress = 100;
                            _infos.Add($"{_fileDisplayNames.GetValueOrDefault(file.Name, file.Name)} :Exec completed");
                        }
                        else

                            _progress = Math.Round(globalProgress, 2);

                        await InvokeAsync(StateHasChanged);
                    }

                    ExtractedData extractedData = await ReportGenerator.DecodeExcelFile(file.Name, streamDocument, _UpdateProgress);

                    _progress = 0;
                    await InvokeAsync(StateHasChanged);


                    // 🔐 Sécurité
                    if (extractedData.Definitions == null || !extractedData.Definitions.Any())
                        continue;

                    if (extractedData.Reports == null || !extractedData.Reports.Any())
                        continue;

                    // Récupération ID / Libellé depuis les headers
                    var reportE = extractedData.Reports.FirstOrDefault();

                    string reportId = null!;
                    string reportLabel = null!;
                    string reportIndex = null!;
                    if (reportE != null)
                    {
                        // The id comes from cell B3 and the label from B4, each used only when its
                        // value contains "PF". The index is the part before the first '-', so
                        // "PF12-A" gives "PF12".
                        reportId = (reportE.RawsQuery.FirstOrDefault(q => (q.Cell == "B3" && (q.CellValue?.ToString()?.Contains("PF") ?? false)))?.CellValue ?? null)?.ToString();
                        reportIndex = reportId?.Split('-')[0];
                        reportLabel = reportE.RawsQuery.FirstOrDefault(q => (q.Cell == "B4" && (q.CellValue?.ToString()?.Contains("PF") ?? false)))?.CellValue?.ToString();
                        // Compares the existing context reports by ModuleName, while the new entry
                        // below takes reportId as its Id when one was found.
                        bool present = ReportModel.GetContextReports().Any(e => e.Id == reportE.ModuleName);

                        // A context report is appended only when an index and a label were found
                        // and no report with that module name exists yet; moduleExists then
                        // triggers the notification after the loop.
                        if (reportIndex != null && !string.IsNullOrWhiteSpace(reportLabel) && !present)
                        {
                            moduleExists = true;
                            ReportModel ReportModel = new ReportModel
                            {
                                Id = reportId ?? reportE.ModuleName,
                                Index = reportIndex,
                                Label = reportLabel,
                                JSONSTR = string.Empty
                            };
                            ReportModel.AppendContextReports(ReportModel);
                        }
                    }



                    // Only the first definition set is mapped. CELL becomes "CELL,RangeMax" when
                    // both are set, otherwise CELL or FirstCell. Description falls back through
                    // Ref1, then TXT without a leading '=', then the cell. A definition with only
                    // TXT "=SUM(A1)" gets Description "SUM(A1)" and IsFunction true.
                    var data = extractedData.Definitions[0].Select(x => new MappingRow
                    {
                        CELL = (x.CELL != null && x.RangeMax != null) ? $"{x.CELL},{x.RangeMax}" :
                        x.CELL ?? x.FirstCell,
                        Description = !string.IsNullOrWhiteSpace(x.Description)
                        ? x.Description ?? string.Empty
                        : !string.IsNullOrWhiteSpace(x.Ref1)
                            ? x.Ref1
                            : !string.IsNullOrWhiteSpace(x.TXT)
                                ? x.TXT.StartsWith("=") ? x.TXT.Substring(1) : x.TXT
                                : x.CELL ?? x.FirstCell ?? string.Empty,

                        TXT = x.TXT ?? string.Empty,
                        IsFunction = !string.IsNullOrWhiteSpace(x.TXT) && x.TXT.StartsWith("="),
                        RangeMax = x.RangeMax ?? x.CELL ?? x.FirstCell ?? string.Empty,
                        FX4 = x.FX4 ?? string.Empty,
                        FX5 = x.FX5 ?? string.Empty,
                        Source = file.Name

                    }).ToList();

                    Rows.AddRange(data);

                    // Display name used by the progress messages, for example "(PF12-A)
                    // book.xlsx", or "(-) book.xlsx" when no id, index or label was found.
                    _fileDisplayNames[file.Name] = $"({reportId ?? reportIndex ?? reportLabel ?? "-"}) {file.Name}";
                    this._files.Remove(file);
                }
                catch (InvalidOperationException)
                {
                    SnackbarRef.Add(file.Name + " already exist", Severity.Info);
                }
                catch (Exception e)
                {
                    // Any other failure resets the progress bar and sets the file counter back to
                    // 1 before showing the error.
                    _progress = 0;
                    _currentFileIndex = 1;
                    SnackbarRef.Add(e.Message, Severity.Error);
                }


            }

            if (moduleExists)
            {
                AppState.NotifyStateChanged();
            }

            // Render errors at this final refresh are swallowed, so the import itself never fails
            // here.
            try
            {
                await InvokeAsync(StateHasChanged);
            }
            catch { }
        }

        /// <summary>
        /// Takes the first session returned by the API, or an empty SessionDto when there is none.
        /// Both _path and _host come from NasMapping, and the endpoint name is upper-cased. The
        /// default worksheets are appended upper-cased to SelectedWorkSheet. _lastSaveDb starts as
        /// "#" and ends as the stored last modification or AppHelper.DEFAULT_DATE.
        /// </summary>
        private async Task InitSessionAsync()
        {
            var path_sessions = AppState.ApiUrl + "/api/Session";
            var sessionsJson = await AppPluginService.ApiHttpClient.GetStreamAsync(path_sessions);

            var sessions = await JsonSerializer.DeserializeAsync<List<SessionDto>>(sessionsJson);
            _sessioninfo = sessions?.FirstOrDefault() ?? new SessionDto();
            _path = _sessioninfo?.NasMapping;
            _host = _sessioninfo?.NasMapping;
            currentSettings = await LoadSettingsAsync();
            _lastSaveDb = currentSettings.Config.LastModification ?? "#";
            _excel = PackageEngine.Create("package");
            _sessioninfo.EndPoint = _sessioninfo.EndPoint?.ToUpper();
            await AppState.LoadDataSourceAsync();
           currentSettings = await LoadSettingsAsync();
            currentSettings = await LoadSettingsAsync();

            currentSettings.Config.DefaultWorkSheets.ToList().ForEach(item => currentSettings.Config.SelectedWorkSheet.Add(item.ToUpper()));

            _lastSaveDb = currentSettings.Config.LastModification ?? AppHelper.DEFAULT_DATE;
        }

        private async Task SaveAction()
        {
            await SaveReport();
        }
        /// <summary>
        /// Issues a DELETE to api/session/end/{SessionId}, resolved against the client's base
        /// address; only exceptions raised when issuing the call are logged.
        /// </summary>
        public void DeleteSession(SessionDto session)
        {
            try
            {
                AppPluginService.ApiHttpClient.DeleteAsync("api/session/end/" + session.SessionId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur API : " + ex.Message);
            }
        }

        /// <summary>
        /// Cancels the heartbeat loop first, then asks the server to end the session.
        /// </summary>
        public void Dispose()
        {
            _heartBeatCancel.Cancel();
            DeleteSession(_sessioninfo);
        }
        /// <summary>
        /// Treats the input as Brotli-compressed base64 whose content is itself deflate-compressed
        /// text, and returns that text. When decoding throws FormatException, the input is returned
        /// unchanged and used as a plain URL.
        /// </summary>
        private async Task<string> HandleInsertVariablesAsync(string url)
        {
            try
            {
                using var decompressedStream = await PackageEngine.BrotliBase64ToStreamAsync(url);

                await using var jsonStream = new DeflateStream(
                    decompressedStream,
                    CompressionMode.Decompress,
                    leaveOpen: false);

                using var reader = new StreamReader(jsonStream);
                return await reader.ReadToEndAsync();
            }
            catch (FormatException)
            {
                return url; // Mode HTTP
            }
        }

        /// <summary>
        /// A blank filter shows every row. Otherwise a row matches when the filter occurs, ignoring
        /// case, in its cell, description, TXT, FX4, FX5 or source file name.
        /// </summary>
        private bool ShouldDisplayRow(ReportDefinition arg)
        {
            if (string.IsNullOrWhiteSpace(definitionFilter))
                return true;

            return
                arg.CELL.ToString().Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ||
                (arg.Description?.Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ?? false) ||
                (arg.TXT?.Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ?? false) ||
                (arg.FX4?.Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ?? false) ||
                (arg.FX5?.Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ?? false) ||
                (arg.Source?.Contains(definitionFilter, StringComparison.OrdinalIgnoreCase) ?? false);
        }
        private readonly CancellationTokenSource _heartBeatCancel = new();
        /// <summary>
        /// Patches the session every ten seconds with the model's creation time and the action
        /// counter, and swallows request failures. The loop ends only when Dispose cancels the
        /// token, which makes Task.Delay throw OperationCanceledException.
        /// </summary>
        private async Task HeartBeat()
        {
            while (true)
            {
                var content = new
                {
                    UpdatedAt = DateTime.UtcNow,
                    FirstModification = _reportModel.CreatedAt,
                    Type = "text/xml",
                    LastFile = AppHelper.FILE_DATA,
                    Content = _action_number,
                };
                try
                {

                    using var response = await AppPluginService.ApiHttpClient.PatchAsync($"{AppState.ApiUrl}/api/Session/{_sessioninfo.SessionId}", JsonContent.Create(content));
                }
                catch { }

                await Task.Delay(10000, _heartBeatCancel.Token);
            }
        }
        /// <summary>
        /// Dispatches a text message on its leading tag; for the node tags, the text from index 5
        /// onward is deserialized. Any exception is written to the console, so a bad message never
        /// reaches the caller.
        /// </summary>
        private void ReceiveMessage(ref string json)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(json))
                    return;

                if (json.StartsWith("NSH$")) // Node of SHEET
                {
                    var ch = JsonSerializer.Deserialize<ReportNode>(json.Substring(5));

                    var parent = FindNode(menus, ch!.ParentId);


                    if (parent != null)
                    {
                        // A sheet node first replaces a same-named child under one of the parent's
                        // placeholder children and is reparented to that placeholder. Otherwise it
                        // is appended to the parent only if no child there has the same name;
                        // duplicates are dropped.
                        var madeChildren = parent.Children.Where(n => n.IsPlaceholder).ToList();
                        bool replaced = false;

                        if (madeChildren.Any())
                        {
                            foreach (var placeholder in madeChildren)
                            {
                                var matchingChild = placeholder.Children.FirstOrDefault(n => n.Name == ch.Name);
                                if (matchingChild != null)
                                {
                                    var index = placeholder.Children.IndexOf(matchingChild);
                                    placeholder.Children[index] = ch;
                                    ch.ParentId = placeholder.NodeId;
                                    replaced = true;
                                    SortNode(placeholder);
                                    break;
                                }
                            }
                        }

                        if (!replaced&&  !parent.Children.Any(n => n.Name == ch.Name))
                        {
                            parent.Children.Add(ch);
                            SortNode(parent);
                        }

                        InvokeAsync(() => StateHasChanged());
                    }
                }
                else if (json.StartsWith("NGR$")) // Node of Row
                {
                    var newChild = JsonSerializer.Deserialize<ReportGroup>(json.Substring(5));

                    if (!string.IsNullOrEmpty(newChild!.ParentId))
                    {
                        // The group's ParentId has "9_8$" removed before lookup. The new node
                        // starts unloaded with no children, and it is appended without a duplicate
                        // check.
                        var parent = FindNode(menus, newChild.ParentId.Replace("9_8$",""));
                        if (parent != null)
                        {
                            ReportNode ch = new ReportNode { NodeId = newChild.NodeId, Id = newChild.Id, Name = newChild.Name, Children = [], ChildrenLoaded = false };
                            parent.Children.Add(ch);

                            InvokeAsync(() => StateHasChanged());
                        }
                    }
                }
                else if (json.StartsWith("RLT$")) // Label title
                {
                    statusText = getTextTranslate("ai.report.txt.title");
                }
                else if (json.StartsWith("RLF$")) // Label Filter
                {
                    statusText = getTextTranslate("ai.report.txt.lib_filter");
                    _ = InvokeAsync(() => StateHasChanged());
                }
                else if (json.StartsWith("RND$")) // REAPEAT Node
                {

                    statusText = getTextTranslate("ai.report.txt.rapeaceted");
                    _ = InvokeAsync(() => StateHasChanged());
                }
                else if (json.StartsWith("RCL$"))
                {
                    statusText = getTextTranslate("ai.report.txt.repeaceted_ln");
                    _ = InvokeAsync(() => StateHasChanged());
                }
                else if (json.StartsWith("IND$"))
                {
                    // The index is the deserialized cell, prefixed for "WB" ids by the two
                    // characters after the tag and for "MN" ids by three. For Id "WB07X" and cell
                    // "C" this gives "07C". It then becomes the translation of
                    // "ai.report.txt.index_col07C", or that key itself when no translation exists.
                    var cell = JsonSerializer.Deserialize<string>(json.Substring(5));
                    _reportModel.Index = cell;
                    if (_reportModel.Id.StartsWith("WB"))
                    {
                        _reportModel.Index = _reportModel.Id.Substring(2, 2) + cell;
                    }
                    if (_reportModel.Id.StartsWith("MN"))
                    {
                        _reportModel.Index = _reportModel.Id.Substring(2, 3) + cell;
                    }
                    _reportModel.Index = getTextTranslate("ai.report.txt.index_col" + _reportModel.Index);
                    ReportJson = getTextTranslate("ai.report.txt.index_zone") + " - " + _reportModel.Index;

                    _ = InvokeAsync(() => StateHasChanged());
                }
                else if (json.Equals("UPLOAD_START"))
                {
                    IsGlobalUploading = true;
                    _ = InvokeAsync(() => StateHasChanged());
                }
                else if (json.Equals("UPLOAD_RESUME"))
                {
                    IsGlobalUploading = true;
                    _ = InvokeAsync(() => StateHasChanged());
                }
                else
                {
                    // Any untagged text becomes the status label as it is.
                    if (statusText != json)
                        statusText = json;

                    _ = InvokeAsync(() => StateHasChanged());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erreur API : " + ex.Message);
            }
        }
        /// <summary>
        /// Each pass refreshes _lastSaveDb and translates three upload messages into the session's
        /// target language. It then hands them to titleService and waits for StartTask with 1000
        /// before re-rendering. The loop exits after the pass during which the flag turned false.
        /// </summary>
        private async Task Start()
        {
            while (_isGlobalUploading == true)
            {
                _lastSaveDb = currentSettings.Config.LastModification ?? AppHelper.DEFAULT_DATE;
                var output = await LocalLanguageService.TranslateAsync(new List<string>
                    {
                        getTextTranslate("ai.report.txt.uploading_file1"),
                        getTextTranslate("ai.report.txt.uploading_file2"),
                        getTextTranslate("ai.report.txt.uploading_file3")
                    }, _sessioninfo.TargetLanguage);



                titleService.Start(output.ToList());
                await titleService.StartTask(1000, null);
                await InvokeAsync(StateHasChanged);
            }
        }

        private Task End()
        {
            titleService.Stop();
            return Task.CompletedTask;
        }
        private async Task _UploadCSV()
        {
            // Runs the page's JavaScript loadFileContent through eval; the file content itself
            // comes back by another path.
            await JSRuntime.InvokeVoidAsync("eval", $"loadFileContent()");
            await Task.Yield();
        }
        /// <summary>
        /// Replaces the child list with a sorted copy. Order is by Order, then non-placeholders
        /// before placeholders, then NodeId, then unloaded before loaded, then Level. Null or
        /// childless nodes are left as they are.
        /// </summary>
        private void SortNode(ReportNode? node)
        {
            if (node?.Children == null || !node.Children.Any())
                return;

            node.Children = node.Children
                .OrderBy(n => n.Order)
                .ThenBy(n => n.IsPlaceholder)
                .ThenBy(n => n.NodeId)
                .ThenBy(n => n.ChildrenLoaded)
                .ThenBy(n => n.Level)
                .ToList();
        }

        /// <summary>
        /// Holds the rows of a mapping import split into valid, duplicate and empty rows.
        /// </summary>
        public class MappingImportResult
        {
            public List<MappingRow>? ValidRows { get; set; }
            public List<MappingRow>? DuplicateRows { get; set; }
            public List<MappingRow>? EmptyRows { get; set; }

            /// <summary>
            /// Sums the three lists, counting a null list as zero.
            /// </summary>
            public int TotalProcessed => (ValidRows?.Count ?? 0) + (DuplicateRows?.Count ?? 0) + (EmptyRows?.Count ?? 0);
        }

        MappingImportResult? ResultValidation;

        /// <summary>
        /// Does nothing without a report model; otherwise template generation is delegated to
        /// PackageEngine with the API base URL.
        /// </summary>
        private async Task ExportExcel()
        {
            if (_reportModel == null) return;
            await PackageEngine.GenerationExcelTemplate(AppState.ApiUrl);
            await Task.Yield();
        }
    }
}
