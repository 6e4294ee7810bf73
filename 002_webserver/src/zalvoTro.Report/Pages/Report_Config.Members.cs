/*
 * Declares the state that Report_Config's methods share, plus thin members that route to them. The
 * fields hold drawer and dialog flags, the busy flag and status text, values from the settings,
 * the selected cell and report titles, question sets for locking, sample-run rows, Excel-import
 * progress and localisation keys. Most one-line methods are extra names that forward to a single
 * implementing method, some with reordered or dropped arguments, so changing that method changes
 * every alias. Only a few methods carry their own logic: clearing the mapping, choosing how to
 * save it and confirming that a mapped cell should be replaced.
 */
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// Members the page's methods share: one declaration each, and the other names they are called by, each pointing at it.
public partial class Report_Config
{
    // ---- open drawers and dialog; one busy flag, one status text
    private bool cellsDrawerOpen;
    private bool helpDrawerOpen;
    private bool dialogEditorOpen;
    private bool loading;
    private string statusText = string.Empty;
    /// <summary>
    /// Turning loading off also empties statusText; turning it on leaves the text as it is.
    /// ZobrazitProgres is the same call under another name.
    /// </summary>
    private void SetLoading(bool value) { loading = value; if (!value) statusText = string.Empty; }
    private void ZobrazitProgres(bool value) => SetLoading(value);
    private string NoStatusText() => string.Empty;
    // the report's dialog: loaded, its answers locked, being created (the dialog-answer editor and ResetDialogState)
    private bool dialogLoaded;
    internal bool AnswersLocked;
    internal bool CreatingDialog;

    // ---- Magic values and buffer size from the settings (written by OnInitializedAsync)
    private int MyBreakAfterPage;
    private int MyCandidateStartPart;
    private int MyCandidateEndPart;
    private int MyDistinctCount;
    private double MyHoldFactor;
    private int MyBufferRecordSize = -1;
    private string ColumnNames = string.Empty;
    private List<FormatOption> FormatOptions = new();

    // ---- the selected cell, the definition search text, titles
    private string? selectedCell;
    private string definitionFilter = string.Empty;
    /// <summary>
    /// Computed on each read: a report with ReportId R12 and Name Sales gives R12 - Sales. With no
    /// selection it is empty.
    /// </summary>
    private string selectedReportTitle => selectedReport == null ? string.Empty : selectedReport.ReportId + " - " + selectedReport.Name;
    internal string ReportJson = string.Empty;
    private string nodeText = string.Empty;
    private string nodeTitle = string.Empty;
    private string stationLabel = string.Empty;
    private string reportTitle = string.Empty;
    private string editorTitle = string.Empty;
    private string? editedName => stationLabel;   // the save names the mapping by the name the selection set (ReportSelectedHandler)
    private string _selectedName = string.Empty;
    private bool isNewReport;
    private bool isMappingMissing;
    private bool hasChanges;
    private bool isEditable;
    private bool showAddNode;
    private bool openUploadDialog;
    private DateTime? actionDate;
    private List<string> parameterNameList = new();
    private HashSet<string> hasLockedSheetName = new();
    private HashSet<string> hasLockedExterneQuelle = new();
    private HashSet<string> hasLockedDelimiter = new();
    private HashSet<string> selectedKeys = new();
    private HashSet<string> hiddenKeys = new();
    private Dictionary<string, string> reportDialog = new();
    /// <summary>
    /// Rebuilt from _reportModel.Dialog on every read, and empty when Dialog is null. ToDictionary
    /// throws ArgumentException when two dialog entries share a question, and ArgumentNullException
    /// when a question is null.
    /// </summary>
    private Dictionary<string, string> _defaultAnswers => _reportModel.Dialog?.ToDictionary(d => d.Question, d => d.Answer) ?? new();
    private ReportNode currentReportHeader = new();

    // ---- questions the user unlocks (dialogUnLock) and forces open (dialogLockForce)
    private HashSet<string> dialogUnLock = new();
    private HashSet<string> dialogLockForce = new();
    private bool IsAnswerLocked(string question) => IsQuestionLocked(question);

    // ---- sample run of the report: rows (RunReportAsync) and cells (RawReportAsync)
    private List<List<KeyValuePair<int, string>>> rawResults = new();
    private List<ReportRawFormat> rawFormats = new();

    // ---- mapping generation (GenerovatMapovani) and re-sync (AktualizovatMapovaniZeSablony)
    private static readonly string HlaseniZahajeniGenerovani = "ReportConfig.Generate.Start", HlaseniGeneruji = "ReportConfig.Generate.Block",
        HlaseniSeskupeniReport = "ReportConfig.Generate.Group", HlaseniVzdalenost = "ReportConfig.Generate.Distance",
        HlaseniVzdalenostSplneno = "...", HlaseniVyberKandidatu = "ReportConfig.Generate.Candidates",
        HlaseniNejlepsiSloupec = "ReportConfig.Generate.BestColumn", HlaseniVytvareniRadku = "ReportConfig.Generate.Rows",
        HlaseniUkonceniGenerovani = "ReportConfig.Generate.Done",
        StringPouzeHlaska = "{0}", StringPouzeBloky = "{1}", StringPouzeVzdalenost = "{0}",
        StringVarSablonaZmeny = "{CHANGED}", StringVarSablonaNeni = "{MISSING}", StringVarSablonaSmazano = "{DELETED}", StringVarSablonaNalezeno = "{FOUND}",
        InterniFormatPrefix = "#", PrefixReport = string.Empty;
    // KD1 kinds that are fixed texts, not values of a report line; report parts (KD3) and kinds (KD1) that take part
    private static readonly HashSet<int> RequiredKd1Common = new() { 0 };
    /// <summary>
    /// Builds a new array of the nine strings 1 through 9 on every read.
    /// </summary>
    private IEnumerable<string> _vybraneTypyReportu => new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" };
    /// <summary>
    /// Recomputed on each read as the distinct non-empty KD3 values in first-seen order. For
    /// example, KD3 values A, empty, B, A give A and B.
    /// </summary>
    private IEnumerable<string> _vybraneCastiReportu => _reportDefinitions.reportDefinition.Select(d => d.KD3).Where(p => !string.IsNullOrEmpty(p)).Distinct();
    private int _reportConfigValues;
    /// <summary>
    /// Both getters count the current mapping rows on each call, giving 0 for an empty mapping.
    /// </summary>
    private int GetReportConfigValues() => Rows.Count;
    private int mappingState;
    private int GetMappingState() => Rows.Count;

    // ---- Excel definitions (HandleSubmitAsync)
    private List<IBrowserFile> _files = new();
    private int _currentFileIndex;
    /// <summary>
    /// Never below 1, so a progress ratio divided by it cannot divide by zero: no files gives 1,
    /// and three files give 3.
    /// </summary>
    private int _totalFiles => Math.Max(1, _files.Count);
    private double _progress;
    private List<string> _infos = new();
    private Dictionary<string, string> _fileDisplayNames = new();
    private string? _path;
    private string? _host;
    private string _lastSaveDb = string.Empty;
    private object? _excel;
    private int _action_number;

    // ---- localisation keys and texts of the import (OnMappingFileSelected) and the other handlers
    private const string mappingKey = "ReportConfigMapping", metaKey = "SelectedFile", fileKey = "File", fileNameKey = "FileName",
        fileNamePlaceholder = "{FILE}", errorCountPlaceholder = "{N}";
    /// <summary>
    /// These are expression-bodied, so Translate runs on every read and each text follows the
    /// language in effect at that moment.
    /// </summary>
    private string translatedReportNotLocatedError => Translate("ReportConfig.Import.NoReport");
    private string translatedMappingFileEmpty => Translate("ReportConfig.Import.Empty");
    private string translatedMappingFileCouldNotRead => Translate("ReportConfig.Import.Unreadable");
    private string translatedMappingFileDataMissing => Translate("ReportConfig.Import.NoMapping");
    private string translatedMappingFileAlreadyInUseTitle => Translate("ReportConfig.Import.Title");
    private string translatedMappingFileAlreadyInUseMessage => Translate("ReportConfig.Import.Question");
    private string translatedMappingConfirmYes => Translate("ReportConfig.Yes");
    private string translatedMappingCancelNo => Translate("ReportConfig.No");
    private string translatedMappingFileSuccessfullyLoaded => Translate("ReportConfig.Import.Done");
    private string translatedMappingCancelMessage => Translate("ReportConfig.Import.Cancelled");
    private string translatedMappedReportUsedForDifferentReportType => Translate("ReportConfig.Import.Known");
    private string translatedMapNotValidFormatError => Translate("ReportConfig.Validation.Errors");
    private string translatedMappingFileLoadError => Translate("ReportConfig.Import.Error");
    /// <summary>
    /// EnsureSessionAsync posts an empty body with this content type to sessionEndpoint, the same
    /// route as Defaults.sessionRoutes.create.
    /// </summary>
    private const string sessionEndpoint = "api/session/create", sessionContentType = "application/json", sessionErrorPrefix = "Session: ";
    private const string Blank = "";
    /// <summary>
    /// RegistryFile and RegistryDownloadName are both report.xml. The two function names are
    /// JavaScript identifiers that the JS runtime resolves from the browser's global scope.
    /// </summary>
    private const string RegistryFile = "report.xml", DownloadBase64Function = "reportConfig.downloadBase64", RegistryDownloadName = "report.xml", OpenFileFunction = "reportConfig.openFile";
    private static class TextKeys
    {
        /// <summary>
        /// Keys of the reset-answers confirmation and its result message.
        /// </summary>
        public const string NoFile = "ReportConfig.NoFile", ResetAnswersTitle = "ReportConfig.ResetAnswers.Title", ResetAnswersQuestion = "ReportConfig.ResetAnswers.Question",
            Yes = "ReportConfig.Yes", No = "ReportConfig.No", ResetAnswersDone = "ReportConfig.ResetAnswers.Done";
    }

    // ---- handlers called under one name and written under another
    private Task<PluginSettings.Settings> GetSettingsAsync() => LoadSettingsAsync();
    private Task<ReportWrapper> GetReportConfigAsync() => LoadReportWrapperAsync();
    private Task<ReportWrapper> LoadReportsAsync() => LoadReportWrapperAsync();
    private Task<ReportWrapper> LoadReports() => LoadReportWrapperAsync();
    private Task<ReportWrapper> LoadMappingWrapperAsync() => LoadReportWrapperAsync();
    private Task<ReportWrapper> GetReportData() => LoadReportWrapperAsync();
    private Task<ReportWrapper> LoadEvoReport() => LoadReportWrapperAsync();
    private Task<UserDialogAnswers> GetUserDialogAsync() => LoadUserDialogAnswersAsync();
    private Task LoadReportDefinitionAsync(ReportNode node) => LoadMappingConfigAsync(node);
    private Task SaveReportsAsync(ReportWrapper wrapper) => SaveReportData(wrapper);
    private Task SaveReports(ReportWrapper wrapper) => SaveReportData(wrapper);
    private Task UploadFilesAsync(string fileName, bool addNode) => SaveOutputFile(fileName, addNode);
    private string GetColumnFormat(string kind, string type) => ResolveFormat(kind, type);
    private MappingValidationResult ValidateMapping() => ValidateMappingData();
    private MappingValidationResult ValidateReportDefinitionOnLoad() => ValidateMappingData();
    private void RefreshNode(ReportNode? node) => SortNode(node);
    private ReportNode GetNode(List<ReportNode> nodes, string nodeId) => FindNode(nodes, nodeId);
    private void OnCorrect(List<MappingValidationDialog.Correction> corrections) => OnMappingValidationCorrectionsApplied(corrections);
    private Task<List<ReportNode>> LoadChildrenAsync(string nodeId) => GetReportNodesAsync(nodeId);
    private void StateInit() => ApplyLockedAnswers();
    /// <summary>
    /// The bool argument is not passed on, so ResetDialogState runs whatever value is given.
    /// </summary>
    private void ResetState(bool value) => ResetDialogState();
    private Task RefreshAsync() => InvokeAsync(StateHasChanged);
    private Task RefreshUI() => InvokeAsync(StateHasChanged);
    /// <summary>
    /// The message travels by ref, so a value that ReceiveMessage assigns to it replaces the
    /// caller's string.
    /// </summary>
    private void Callback(ref string message) => ReceiveMessage(ref message);
    private void _CallbackHandler(ref string message) => ReceiveMessage(ref message);
    private void OnAlriTecProcessCallback(ref string message) => ReceiveMessage(ref message);
    /// <summary>
    /// Each read wraps ShouldDisplayRow in a new delegate.
    /// </summary>
    private Func<ReportDefinition, bool> MatchFilter => ShouldDisplayRow;
    private string MappingRowClass(MappingRow row, int index) => GetRowClass(row, index);
    private void RenderTablePager(RenderTreeBuilder b) => RenderDefinitionPager(b);
    private void RenderClearButtonContent(RenderTreeBuilder b) => FirstActionButtonText(b);
    /// <summary>
    /// An ordinal, case-insensitive file-name match, so Map.json matches map.JSON.
    /// </summary>
    private bool Matches(MappingFileEntry entry, string fileName) => string.Equals(entry.FileName, fileName, StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Matches on NodeId and on the selected report's FileName. With no report selected the
    /// comparison is against null, so only nodes whose FileName is null match.
    /// </summary>
    private bool Matches(ReportNode node, string nodeId) => node.NodeId == nodeId && node.FileName == selectedReport?.FileName;
    /// <summary>
    /// A null or empty rowFile never matches, even when definitionFile is empty too.
    /// </summary>
    private bool IsSameFile(string? rowFile, string? definitionFile) => !string.IsNullOrEmpty(rowFile) && string.Equals(rowFile, definitionFile, StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// The arguments are reordered: DeleteMapConfig takes the file name first.
    /// </summary>
    private Task RemoveRegistryEntry(ReportNode node, string fileName) => DeleteMapConfig(fileName, node);

    // the names of the page's markup (Report_Config.razor) for the mapping rows' handlers
    private Task OnCellChanged(MappingRow row, string cell) => SelectMappingCellAsync(cell, row);
    private void MoveUp(MappingRow row) => MoveRowUp(row);
    private void MoveDown(MappingRow row) => MoveRowDown(row);
    private void AddRowAbove(MappingRow row) => InsertRowBefore(row);
    private void AddRowBelow(MappingRow row) => InsertRowAfter(row);
    private void DeleteRow(MappingRow row) => RemoveRow(row);
    /// <summary>
    /// An empty kd5 returns source unchanged; otherwise both go through Combine.
    /// </summary>
    private string InfoText(string source, string kd5) => string.IsNullOrEmpty(kd5) ? source : Combine(source, kd5);
    private IEnumerable<string> GetUpdatedColumns() => Masked();
    private string GetTextColor() => SessionTextColor;
    /// <summary>
    /// The CSS value inherit keeps the parent element's font size.
    /// </summary>
    private string GetFontSize() => "inherit";

    // the red "clear" button of both drawers and the header
    private async Task ClearMappingAsync()
    {
        // A fresh list replaces Rows instead of clearing it, and the selected cell and validation
        // result are dropped with it. InvokeAsync runs the re-render on the renderer's context
        // whatever thread calls this.
        Rows = new List<MappingRow>();
        selectedCell = null;
        mappingValidation = null;
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Discards the task, so the click returns before the clear and re-render finish.
    /// </summary>
    private void OnHeaderButtonClick() => _ = ClearMappingAsync();
    private Task RunHelpActionAsync() => ClearMappingAsync();

    // save the mapping of the selected report: a new file and registry entry, or the report's file
    private Task SaveMapping() => selectedReport == null ? Task.CompletedTask : string.IsNullOrEmpty(selectedReport.FileName) ? AddNode() : SaveOutputFile(selectedReport.FileName, false);
    private Task SaveReport() => SaveMapping();

    // confirm replacing the mapping of a cell that is already mapped
    private async Task<bool> ConfirmReplaceCellAsync(string cell) => await DialogService.ShowMessageBox(Translate("ReportConfig.Cell.Replace.Title"),
        Translate("ReportConfig.Cell.Replace.Question").Replace("{CELL}", cell), Translate("ReportConfig.Yes"), Translate("ReportConfig.No")) == true;
}

// The options of the markup's generator toolbar.
public class ReportGeneratorOptions
{
    /// <summary>
    /// UseDefault is a text option and starts as First.
    /// </summary>
    public bool BoldHeaders { get; set; }
    public bool AliasColumns { get; set; }
    public string UseDefault { get; set; } = "First";
}

// String keys that the page names through a class.
public static class LanguageKeys
{
    /// <summary>
    /// Each key's value is its own identifier, so the resource entry names match the constant
    /// names.
    /// </summary>
    public const string Available_Cells = "Available_Cells", Colors_Code_KD3_Cells = "Colors_Code_KD3_Cells", Config_Instructions = "Config_Instructions",
        Download_Template_Files = "Download_Template_Files", No_Spreadsheets_Loaded = "No_Spreadsheets_Loaded", Select_a_File = "Select_a_File",
        cp_close = "cp_close", cp_help_1_text = "cp_help_1_text", cp_help_1_title = "cp_help_1_title", cp_help_2_text = "cp_help_2_text",
        cp_help_2_title = "cp_help_2_title", cp_help_3_text = "cp_help_3_text", cp_help_3_title = "cp_help_3_title", cp_help_4_text = "cp_help_4_text",
        cp_help_4_title = "cp_help_4_title", cp_help_alert = "cp_help_alert", cp_mapping_col_1 = "cp_mapping_col_1", cp_mapping_col_2 = "cp_mapping_col_2",
        cp_mapping_col_3 = "cp_mapping_col_3", cp_mapping_col_4 = "cp_mapping_col_4", cp_mapping_label = "cp_mapping_label",
        cp_mapping_placeholder = "cp_mapping_placeholder", cp_mapping_title = "cp_mapping_title", cp_table_col_extension = "cp_table_col_extension",
        cp_table_col_extra_1 = "cp_table_col_extra_1", cp_table_col_extra_2 = "cp_table_col_extra_2", cp_table_col_name = "cp_table_col_name",
        cp_table_col_order = "cp_table_col_order", cp_table_col_source_file = "cp_table_col_source_file",
        cp_templates_found_format = "cp_templates_found_format", cp_title = "cp_title";
}

public static class I18n
{
    /// <summary>
    /// BackupPath ends in a slash so a file name can follow directly. The Restore values are
    /// localisation keys for the restore steps, the result and errors.
    /// </summary>
    public const string BackupPath = "Configuration/", P04 = "P04", P04_01 = "0401", P04_22 = "0422", P04_28 = "0428", P04_29 = "0429",
        RestoreStep = "ReportConfig.Restore.Step", RestoreDone = "ReportConfig.Restore.Done", RestoreNoReports = "ReportConfig.Restore.NoReports", RestoreError = "ReportConfig.Restore.Error";
}

public static class Loc
{
    public static class CiselnikText
    {
        /// <summary>
        /// Keys of the re-sync prompt. News_Abort reuses ReportConfig.No, the same key as
        /// TextKeys.No.
        /// </summary>
        public const string Always_Reports_Common = "ReportConfig.Resync.Title", News_Abort = "ReportConfig.No",
            News_UpdateAll = "ReportConfig.Resync.UpdateAll", Ptani_Reports_Template = "ReportConfig.Resync.Question";
    }

    public static class MessageText
    {
        /// <summary>
        /// Keys of the re-sync result messages for deleted, changed, missing and no differences.
        /// </summary>
        public const string Ptani_Reports_Template_Ok = "ReportConfig.Resync.Deleted", Ptani_Reports_Template_Diff = "ReportConfig.Resync.Changed",
            Ptani_Reports_Template_Missing = "ReportConfig.Resync.Missing", Ptani_Reports_Template_None = "ReportConfig.Resync.None";
    }
}
