using System.Text;
using System.Text.Json;
using AlriTec;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// Handlers the render methods call; each leads to the method that does the work.
public partial class Report_Config
{
    private readonly TitleService titleService = new();

    // ---- start-up (OnInitializedAsync): the names of its JavaScript check and tree roots
    private static readonly Dictionary<string, string> JsNames = new()
    {
        ["a"] = "reportConfig", ["b"] = ".", ["c"] = "library", ["d"] = "Path", ["j"] = "zalvoTro.Plugins",
    };
    private static readonly Dictionary<string, string> Names = new()
    {
        ["h"] = "UserDialogAnswers: ", ["k"] = "RG", ["l"] = ",", ["m"] = "ReportConfig.Tree.DataSets", ["n"] = "RA", ["o"] = "01", ["p"] = "02",
        ["q"] = "03", ["r"] = "*", ["s"] = "ReportConfig.Tree.All", ["t"] = "ReportConfig.Report.Selected", ["u"] = "ReportConfig.Report.Group",
        ["v"] = " - ", ["w"] = "ReportConfig.Report.DataSet", ["x"] = "", ["y"] = ": ", ["z"] = " .. ", ["aa"] = "", ["ab"] = "01", ["ac"] = "02",
        ["cs_serviceUI_"] = "ReportConfig.Tree.",
    };
    /// <summary>
    /// Concatenates the value of each key, and a key missing from JsNames passes through as
    /// written: JsName("a", "b", "c") gives "reportConfig.library", and JsName("a", "x") gives
    /// "reportConfigx".
    /// </summary>
    private static string JsName(params string[] keys) => string.Concat(keys.Select(key => JsNames.GetValueOrDefault(key, key)));
    /// <summary>
    /// A key missing from Names comes back as the key itself, so this never returns null.
    /// </summary>
    private static string PageText(string key) => Names.GetValueOrDefault(key, key);

    // the plug-in's path in the file store and the user's language, before the page asks for its script
    private async Task ConfigurePluginJsPathResolverAsync()
    {
        await AppHelper.InitializeAndSetPath();
        await LocalLanguageService.InitializeAndLoad(AppPluginService, AppHelper);
    }

    // the Excel storage: there is none here; the roots' children come from the ERP when a folder is opened (OnNodeSelected)
    private Task LadeExcelAblageAsync() => Task.CompletedTask;

    // ---- tree (RenderGeneratorTree): a report opens its layout, a folder loads its children (OnNodeSelected)
    private async Task OnSelectGeneratorAsync(ReportNode node)
    {
        // A null node leaves the selection and the folder as they were.
        if (node == null)
            return;
        selectedTreeNode = node;
        if (node.IsLeaf)
        {
            // A report's folder is its parent in menus. When the parent is not found there, the
            // previously selected folder stays.
            selectedFolder = FindNode(menus, node.ParentId) ?? selectedFolder;
            await ReportSelectedHandler(node);
            return;
        }
        selectedFolder = node;
        // The folder's children are loaded before it is marked expanded, so it opens on what was
        // just loaded.
        await OnNodeSelected(node);
        node.IsExpanded = true;
    }

    private async Task OnEditItemAsync(MappingFileEntry? entry)
    {
        // Matches the entry by file name among the selected node's children. A null entry or no
        // selected node finds nothing, and then nothing happens.
        var node = selectedTreeNode?.Children.FirstOrDefault(child => child.FileName == entry?.FileName && entry != null);
        if (node != null)
            await OnSelectGeneratorAsync(node);
    }

    private bool IsGeneratorMenuDisabled() => selectedReport == null;

    // ---- export and import (OnApply, ExportAllMappingsAsync, the file picker, OnMappingFileSelected)
    private Task OnMappingDownloadAsync() => OnApply();
    private Task OnDownloadCustomizedMappingAsync() => ExportAllMappingsAsync();
    /// <summary>
    /// InvokeVoidAsync returns a ValueTask, and AsTask gives the Task this handler's signature
    /// needs.
    /// </summary>
    private Task OnUploadMappingAsync() => JSRuntime.InvokeVoidAsync("reportConfig.openFile", "report-config-import").AsTask();

    private async Task OnExcelDefinitionsSelected(InputFileChangeEventArgs e)
    {
        // GetMultipleFiles allows ten files by default and throws InvalidOperationException when
        // more were picked.
        _files = e.GetMultipleFiles().ToList();
        // The new list replaces any earlier one, so the index has to restart at 0 before
        // HandleSubmitAsync runs.
        _currentFileIndex = 0;
        await HandleSubmitAsync();
    }

    // ---- the dialog-answer editor (ReportDialogAnswers)
    private Task OnEditClick() => EditNodeAsync(selectedReport);

    private async Task EditNodeAsync(ReportNode? node)
    {
        if (node == null)
            return;
        await OpenReportEditor(node);
    }

    private async Task OpenLockDialogAsync(ReportNode? node)
    {
        if (node == null)
            return;
        // The editor opens first only when the model has no questions yet; either way the dialog
        // editor is marked open afterwards.
        if (_reportModel.Dialog == null || !_reportModel.Dialog.Any())
            await OpenReportEditor(node);
        dialogEditorOpen = true;
    }

    // ---- mapping: sample run and generation (RunReportParallel, GenerovatMapovani), re-sync (AktualizovatMapovaniZeSablony),
    // validation (ValidateMappingData, ShowMappingValidationDialog)
    private async Task RunMappingAsync()
    {
        // A model that belongs to another report is replaced by a fresh one with an empty question
        // list, and LoadReportDialogs fills that list.
        if (selectedReport != null && _reportModel.Id != selectedReport.NodeId)
        {
            // The date uses local time and a 24-hour clock, in a form that sorts correctly as
            // text.
            _reportModel = new ReportModel { Id = selectedReport.NodeId, Name = selectedReport.Name, Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Dialog = new List<ReportDialog>() };
            await LoadReportDialogs();
        }
        // the sample run returns the cells the model names: all cells of the report's layout
        _reportModel.Data ??= _reportDefinitions.reportDefinition.Select(d => d.CELL).Distinct().Select(cell => new ReportColumn { KEY = cell }).ToList();
        // Each step is awaited in turn, so validation runs only after both the run and the
        // generation have finished.
        await RunReportParallel();
        await GenerovatMapovani();
        mappingValidation = ValidateMappingData();
        // InvokeAsync puts the re-render on the component's dispatcher, because the awaits above
        // may resume elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    private void RefreshMappingRows() => _ = AktualizovatMapovaniZeSablony();

    private async Task RevalidateMappingAsync()
    {
        // A valid result only shows a snackbar; an invalid one keeps the result and opens the
        // dialog.
        mappingValidation = ValidateMappingData();
        if (mappingValidation.IsValid)
        {
            SnackbarRef.Add(Translate("ReportConfig.Validation.Ok"), Severity.Success);
            return;
        }
        await ShowMappingValidationDialog();
    }

    private Task DismissValidationAsync()
    {
        // The stored result stays cleared until the next validation.
        mappingValidation = null;
        return Task.CompletedTask;
    }

    // the report's questions from the ERP for the page's dialog model (OnNext), in a session of the page
    private async Task LoadReportDialogs()
    {
        await EnsureSessionAsync();
        await AppState.GetInfoAsync();
        await OnNext();
        // CreatingDialog is cleared only after OnNext has completed.
        CreatingDialog = false;
    }

    // a new mapping file of the selected report in the registry (report.xml), under its generator (the report's folder, its
    // number the folder id's digits) with the report's id in it: generator + id is the report the ERP runs (favourites page)
    private async Task SerializeNode(ReportNode node, string fileName)
    {
        var wrapper = await LoadReportWrapperAsync();
        // A folder with no entry yet gets one whose Generator is its id without the first two
        // characters, so "AB17" gives "17". An id shorter than two characters throws
        // ArgumentOutOfRangeException.
        if (!wrapper.Reports.TryGetValue(node.ParentId, out var report))
            wrapper.Reports[node.ParentId] = report = new ReportInfo { Generator = node.ParentId[2..] };
        // Note is stored as null, not as an empty list, when there are no notes.
        report.Files.Add(new MappingFileEntry { Id = node.Id, FileName = fileName, Title = node.Name, CreatedBy = AppPluginService.UserId, Note = notes.Any() ? notes : null });
        await SaveReportData(wrapper);
        // The page's list is rebuilt from the saved wrapper and ordered by name.
        _reports = wrapper.Reports.Values.OrderBy(r => r.Name).ToList();
        // The node takes the file name only after the save has completed.
        node.FileName = fileName;
        selectedReport = node;
    }

    // DialogAccessValue: the first field of the data set the dialog asks for
    private ReportSettingsModalReader ReportSettingsModal { get; } = new();

    private sealed class ReportSettingsModalReader
    {
        public async Task<string> DialogAccessValue(Report_Config page, GarpDataSet data)
        {
            // Moves to the first record. An empty data set yields an empty string instead of a
            // field read.
            await data.First();
            return data.Eof ? string.Empty : data.GetFieldByName(a.ho.쟄잴()).Value();
        }
    }

    private static class Classes
    {
        public static class Background
        {
            public const string SurfaceVariant = "mud-background-gray", Surface = "mud-background";
        }
    }
}

// The resource names the tree and layout render methods pass to Lang (nameof).
public static class ReportGeneratorText
{
    public const string ReportGenerator_Action_Manual = "", ReportGenerator_Action_Search = "", ReportGenerator_Report_Actions = "",
        ReportGenerator_Report_Description = "", ReportGenerator_Report_Download_Custom = "", ReportGenerator_Report_Download_Map = "",
        ReportGenerator_Report_Edit = "", ReportGenerator_Report_File_Generated = "", ReportGenerator_Report_Mapping = "",
        ReportGenerator_Report_NoData = "", ReportGenerator_Report_ServiceConstant = "", ReportGenerator_Report_ServiceConstantGenerated = "",
        ReportGenerator_Report_Tab_Definition = "", ReportGenerator_Report_Tab_Layout = "", ReportGenerator_Report_Template = "";
}

// String keys of the tree's node handler (OnNodeSelected, Report_Config.TreeNodes.cs).
public static class ReportConfigStrings
{
    public static class TreeStrings
    {
        public const string NodeSelected = "Node selected: ", Space = " ", ParentStart = " (parent ", ParentEnd = ")", DataSetsRootId = ",", AllReportsRootId = "*", HashPrefix = "#", TildePrefix = "~",
            LoadingKey = "ReportConfig.Tree.Loading";
    }
}

// The dialog-answer editor's names (ReportDialogAnswers.razor) for the handlers of Report_Config.RowsAndQuestions.cs.
public partial class Report_Config
{
    internal string UpdateFrom = string.Empty;
    internal bool DialogHelpOpen;

    internal bool IsLockedQuestion(string question) => IsQuestionLocked(question);
    internal bool IsDateQuestion(string question) => IsQuestionFixed(question);
    internal void setIsLocked(string question) => ToggleLock(question);
    internal void setIsDateQuestion(string question) => ToggleFixed(question);
    internal LockedDialogAnswer getLockedDialogAnswer(string question) => GetLockedAnswer(question);
    internal DateTime? parseDateItem(string value) => ParseDate(value);
    internal void setDateItem(ReportDialog item, DateTime? date) => SetDialogDate(item, date);
    internal DateTime? parseDate() => ActionDate;
    internal void setDate(DateTime? date) => ActionDate = date;
    internal bool isMenuDisabled() => selectedReport == null;

    // lock: the answers of the questions marked locked are stored with the mapping (PostReport)
    internal Task handleLockAnswers() => PostReport();

    internal Task handleUnlockAnswers()
    {
        // The questions are copied into dialogUnLock before the lists are cleared; clearing first
        // would leave nothing to copy.
        foreach (var question in lockedQuestions)
            dialogUnLock.Add(question);
        lockedQuestions.Clear();
        _lockedDialogAnswers.Clear();
        return InvokeAsync(StateHasChanged);
    }

    // the report's questions from the ERP (OnNext)
    internal async Task handleCreateLockedDialogs()
    {
        await EnsureSessionAsync();
        await OnNext();
        // AnswersLocked reflects the locked questions as they stand after OnNext.
        AnswersLocked = lockedQuestions.Count > 0;
    }

    // the user's answers of this report, kept for the next time (the file LoadUserDialogAnswersAsync reads)
    internal async Task handleCreateDialog()
    {
        // Nothing is saved without a selected report or a question list.
        if (selectedReport == null || _reportModel.Dialog == null)
            return;
        var answers = await LoadUserDialogAnswersAsync();
        // The whole answer file is loaded, this report's entry is replaced and the file is written
        // back. Other reports' answers stay, and this report's earlier answers are overwritten.
        answers.Reports[selectedReport.NodeId] = _reportModel.Dialog.Select(d => new DialogAnswer { Question = d.Question, Answer = d.Answer }).ToList();
        // The file name includes the user id, so each user has a file of their own.
        await AppHelper.SaveFile(AppPluginService, JsonSerializer.Serialize(answers), a.ho.쟓쟗() + AppPluginService.UserId + a.ho.읻());
        _selectedUserAnswers = answers;
        SnackbarRef.Add(Translate("ReportConfig.Dialog.Saved"), Severity.Success);
    }

    internal Task deleteAllSettings()
    {
        // Only in-memory state is cleared; this method writes no file.
        _lockedDialogAnswers.Clear();
        lockedQuestions.Clear();
        dateQuestions.Clear();
        mappingDateQuestions.Clear();
        return InvokeAsync(StateHasChanged);
    }

    internal async Task resetToSavedAsync()
    {
        if (selectedReport != null)
            await LoadMappingConfigAsync(selectedReport);
        // ApplyLockedAnswers runs even when no report is selected, against whatever was loaded
        // before.
        ApplyLockedAnswers();
        await InvokeAsync(StateHasChanged);
    }

    // a session for the packets that use the page's session (GarpService)
    private async Task EnsureSessionAsync()
    {
        // A session is requested only while SessionId is empty.
        if (!string.IsNullOrEmpty(_sessioninfo.SessionId))
            return;
        var response = await AppPluginService.ApiHttpClient.PostAsync(sessionEndpoint, new StringContent(string.Empty, Encoding.UTF8, sessionContentType));
        // A non-success status throws here and leaves _sessioninfo as it was.
        response.EnsureSuccessStatusCode();
        // A null body yields a new SessionDto, so _sessioninfo is never null after this line.
        _sessioninfo = await System.Net.Http.Json.HttpContentJsonExtensions.ReadFromJsonAsync<Plugin.Shared.SessionDto>(response.Content) ?? new();
    }
}
