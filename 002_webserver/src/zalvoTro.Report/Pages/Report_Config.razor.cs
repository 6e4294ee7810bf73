/*
 * Configuration page for reports. It checks each mapping row in Rows against the loaded report
 * definitions, and it applies corrections returned by the validation dialog. It also builds the
 * selected-report header directly with RenderTreeBuilder. Validation reads Rows and
 * _reportDefinitions and produces a result that is stored in mappingValidation. After corrections
 * are applied, validation runs again so the stored result matches the edited rows. The header
 * builder nests its fragments: the header builds the title and the action buttons, and the action
 * buttons build the button text.
 */
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using PluginSettings;
using System.Net.Http.Json;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json;
using ho = a.ho;

namespace zalvoTro.Report.Pages
{
    // <=====SECTION_START:[1FCFFA88]===============================>{ Section class }
    [Authorize]
    [Route("/report.config")]
    public partial class Report_Config : ComponentBase, IDisposable
    {
        #region "PROPERTIES"
        [Inject] private LocalLanguageService LPack { get; set; } = default!;
        [Inject] private NavigationManager _navigation { get; set; } = default!;
        /// <summary>
        /// Read from the plugin service on every access, so a client replaced by that service is
        /// picked up without any copy held here.
        /// </summary>
        private HttpClient _httpClient => _pluginService.ApiHttpClient;
        [Inject] private IAppPluginService _pluginService { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        #endregion

        #region "VARIABLES"
        private SessionDto _sessioninfo = new SessionDto();
        private SessionDto _backupsessioninfo = new SessionDto();
        private SessionDto _defaultsessioninfo = new SessionDto();
        private SessionDto _credentialsessioninfo = new SessionDto();
        private string _message = string.Empty;
        private string _token = string.Empty;

        // AlriTec.ReportGenerator types
        private ReportModel _reportModel = new ReportModel { Dialog = new List<ReportDialog>() };
        private List<ReportNode> menus = new List<ReportNode>();
        private ReportDefinitions _reportDefinitions = new ReportDefinitions();
        private DateTime? _reportDate = DateTime.Today;
        private List<ReportInfo> _reports = new List<ReportInfo>();

        private List<MappingRow> Rows = new List<MappingRow>();
        private string _newRowCell = string.Empty;
        private string _newRowPart = string.Empty;
        private List<List<System.Collections.Generic.KeyValuePair<int, string>>> _names = new List<List<System.Collections.Generic.KeyValuePair<int, string>>>();
        private List<FormatOption> rawFormatOptions = new List<FormatOption>();

        private ReportModel _previewModel = new ReportModel { Dialog = new List<ReportDialog>() };

        private Dictionary<string, string> rawMapping = new Dictionary<string, string>();
        private string newDialogName = ho.쟴자();
        private PluginSettings.Settings currentSettings = new PluginSettings.Settings();
        private int _startRow = 4;
        private int _startColumn = 1;
        private int _endRow = 8;
        private int _endColumn = 2;
        private double _rowHeight = 3;
        private int _relativeStartRow = -1;
        private UserDialogAnswers _selectedUserAnswers = new UserDialogAnswers();
        private Dictionary<string, string> _formatTitles = new Dictionary<string, string>();
        private Dictionary<string, LockedDialogAnswer> _lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
        private HashSet<string> _dirtyFormatTitles = new HashSet<string>();
        private HashSet<string> _dirtyReportIds = new HashSet<string>();
        private HashSet<string> _dirtyGlobalConfig = new HashSet<string>();
        private List<string> _deletedReportIds = new List<string>();
        private List<AlriTec.ReportGenerator.ReportRawFormat> _rectangleElements = new();
        #endregion

        #region "FUNCTIONS"
        /// <summary>
        /// Builds a result that starts as valid and is marked invalid by the first row that fails a
        /// check. Each failing row adds one error. When no definitions are loaded, or when Rows is
        /// empty, the result comes back valid with no errors.
        /// </summary>
        private MappingValidationResult ValidateMappingData()
        {
            var result = new MappingValidationResult { IsValid = true };
            if (_reportDefinitions?.reportDefinition == null || !_reportDefinitions.reportDefinition.Any())
            {
                Console.WriteLine(ho.잊());
                return result;
            }

            if (!Rows.Any()) { return result; }

            foreach (var mapping in Rows)
            {
                // Rows whose Cell is blank or not an integer are skipped without an error, so they
                // never make the result invalid.
                if (string.IsNullOrEmpty(mapping.Cell) || !int.TryParse(mapping.Cell, out var mappingCell))
                    continue;

                // Looks up the definition by cell number and also by exact title, ignoring case.
                // When the cell has no definition, the title lookup supplies a suggested cell.
                var definitionByCell = _reportDefinitions.reportDefinition
                    .FirstOrDefault(d => d.CELL == mappingCell);
                var definitionByName = _reportDefinitions.reportDefinition
                    .FirstOrDefault(d => string.Equals(d.TXT, mapping.Title, StringComparison.OrdinalIgnoreCase));

                // No definition exists at this cell. If the row's title matches a definition
                // stored at another cell, the error offers that cell and definition as the fix.
                // Otherwise the error carries no suggestion.
                if (definitionByCell == null)
                {
                    result.IsValid = false;
                    if (definitionByName != null && definitionByName.CELL != mappingCell)
                    {
                        result.Errors.Add(new MappingValidationError
                        {
                            MappingRow = mapping,
                            ErrorType = ho.잟(),
                            Message = Translate(ho.잽()).Replace(ho.잶(), mappingCell.ToString()) + ho.잳() + Translate(ho.잻()) + ho.잇() + definitionByName.CELL,
                            SuggestedNewCell = definitionByName.CELL,
                            SuggestedDefinition = definitionByName
                        });
                    }
                    else
                    {
                        result.Errors.Add(new MappingValidationError
                        {
                            MappingRow = mapping,
                            ErrorType = ho.쟟(),
                            Message = Translate(ho.잽()).Replace(ho.잶(), mappingCell.ToString()),
                            SuggestedNewCell = null,
                            SuggestedDefinition = null
                        });
                    }
                }
                else
                {
                    // Both titles are padded to 30 characters, cut to 30 and trimmed, so only the
                    // first 30 characters are compared. The padding stops Substring from throwing
                    // on shorter strings. For example, two 35-character titles that differ only in
                    // their last 5 characters count as a match. A null title is replaced by a
                    // fallback before this step.
                    var mappingTitle = (mapping.Title ?? ho.잿()).PadRight(30).Substring(0, 30).Trim();
                    var definitionTitle = (definitionByCell.TXT ?? ho.잿()).PadRight(30).Substring(0, 30).Trim();
                    bool titleMismatch = !string.Equals(mappingTitle, definitionTitle, StringComparison.OrdinalIgnoreCase);
                    // The row's Part must equal the definition's KD3, and its Source must equal
                    // the definition's Source. Any one mismatch, in title, part or source, is
                    // enough to flag the row.
                    bool sectionMismatch = mapping.Part != definitionByCell.KD3;
                    bool sourceMismatch = mapping.Source != definitionByCell.Source;

                    if (titleMismatch || sectionMismatch || sourceMismatch)
                    {
                        result.IsValid = false;
                        var details = new List<string>();
                        if (titleMismatch) details.Add(Translate(ho.쟢()) + ho.읽() + mappingTitle + ho.쟵() + definitionTitle + ho.잀());
                        if (sectionMismatch) details.Add(Translate(ho.잓()) + ho.재() + mapping.Part + ho.잳() + definitionByCell.KD3);
                        if (sourceMismatch) details.Add(Translate(ho.작()) + ho.재() + mapping.Source + ho.잳() + definitionByCell.Source);

                        // Searches again using the truncated row title, to see whether that title
                        // belongs to a different cell. A definition whose text is longer than 30
                        // characters cannot match this cut-down title.
                        var definitionByTitle = _reportDefinitions.reportDefinition
                            .FirstOrDefault(d => string.Equals(d.TXT, mappingTitle, StringComparison.OrdinalIgnoreCase));

                        // One error per row lists every mismatch found. The error type, the
                        // appended suggestion text and SuggestedNewCell all depend on the same
                        // test: a definition with this title exists at a different cell.
                        result.Errors.Add(new MappingValidationError
                        {
                            MappingRow = mapping,
                            ErrorType = definitionByTitle != null && definitionByTitle.CELL != mappingCell ? ho.잟() : ho.잭(),
                            Message = Translate(ho.쟴잿()) + ho.잇() + mappingCell + ho.재() + string.Join(ho.쟴쟴(), details) + (definitionByTitle != null && definitionByTitle.CELL != mappingCell ? ho.잳() + Translate(ho.잻()) + ho.잇() + definitionByTitle.CELL : ho.잿()),
                            SuggestedNewCell = definitionByTitle != null && definitionByTitle.CELL != mappingCell ? definitionByTitle?.CELL : null,
                            SuggestedDefinition = definitionByTitle
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies cell, row, column, part, source and title from each correction onto the row that
        /// equals its original. Corrections whose original row no longer equals any row are
        /// skipped. Validation then runs again so the stored result reflects the edits. The
        /// snackbar count is the number of corrections passed in, including any that were skipped.
        /// </summary>
        private void OnMappingValidationCorrectionsApplied(List<zalvoTro.Report.Components.MappingValidationDialog.Correction> corrections)
        {
            foreach (var correction in corrections)
            {
                var targetRow = Rows.FirstOrDefault(row => Equals(row, correction.OriginalRow));
                if (targetRow == null)
                {
                    continue;
                }

                targetRow.Cell = correction.NewCell;
                targetRow.Row = correction.NewRow;
                targetRow.Column = correction.NewColumn;
                targetRow.Part = correction.NewPart;
                targetRow.Source = correction.NewSource;
                targetRow.Title = correction.NewTitle;
            }

            mappingValidation = ValidateMappingData();
            StateHasChanged();
            SnackbarRef.Add(Translate(ho.쟴잕()).Replace(ho.쟴쟊(), corrections.Count.ToString()), Severity.Success);
        }

        /// <summary>
        /// Sequence numbers in these builders are fixed literals, and each must stay unique and
        /// unchanged across renders so Blazor's diff can match frames.
        /// </summary>
        private void RenderPageTitle(RenderTreeBuilder builder)
        {
            builder.AddContent(3, Translate(ho.쟴쟫()));
        }

        /// <summary>
        /// Renders an h5 MudText whose child content is the report title, then markup, then a
        /// MudStack whose child content is the action buttons. Both child contents are supplied as
        /// RenderFragment delegates.
        /// </summary>
        private void RenderSelectedReportHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(8);
            builder.AddComponentParameter(9, ho.쟴쟄(), Typo.h5);
            builder.AddAttribute(10, ho.쟄(), new RenderFragment(RenderSelectedReportTitle));
            builder.CloseComponent();
            builder.AddMarkupContent(14, ho.쟴쟓());
            builder.OpenComponent<MudStack>(15);
            builder.AddComponentParameter(16, ho.쟴쟔(), true);
            builder.AddComponentParameter(17, ho.쟴쟙(), 1);
            builder.AddAttribute(18, ho.쟄(), new RenderFragment(RenderHeaderActions));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads selectedReport directly, so a selected report must be set whenever this fragment
        /// renders. The output is the report id, a separator and the report name.
        /// </summary>
        private void RenderSelectedReportTitle(RenderTreeBuilder builder)
        {
            builder.AddContent(11, selectedReport.ReportId);
            builder.AddContent(12, ho.쟴쟍());
            builder.AddContent(13, selectedReport.Name);
        }

        /// <summary>
        /// Adds a filled button wired to OnHeaderButtonClick with translated text as its child
        /// content, then markup, then an outlined icon button. The icon button toggles the help
        /// drawer and carries a translated string parameter.
        /// </summary>
        private void RenderHeaderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(19);
            builder.AddComponentParameter(20, ho.쟴잴(), ho.쟴쟏());
            builder.AddComponentParameter(21, ho.읺(), Variant.Filled);
            builder.AddComponentParameter(22, ho.쟫(), Color.Surface);
            // Creating the callback with this as the receiver makes Blazor re-render this
            // component after the handler runs.
            builder.AddComponentParameter(23, ho.쟱(), EventCallback.Factory.Create<MouseEventArgs>(this, OnHeaderButtonClick));
            builder.AddAttribute(24, ho.쟄(), new RenderFragment(RenderHeaderButtonText));
            builder.CloseComponent();
            builder.AddMarkupContent(26, ho.쟴쟉());
            builder.OpenComponent<MudIconButton>(27);
            builder.AddComponentParameter(28, ho.쟑(), ho.쟴임());
            builder.AddComponentParameter(29, ho.읺(), Variant.Outlined);
            builder.AddComponentParameter(30, ho.쟫(), Color.Info);
            builder.AddComponentParameter(31, ho.쟱(), EventCallback.Factory.Create<MouseEventArgs>(this, ToggleHelpDrawer));
            builder.AddComponentParameter(32, ho.쟴쟎(), Translate(ho.쟴쟤()));
            builder.CloseComponent();
        }

        private void RenderHeaderButtonText(RenderTreeBuilder builder)
        {
            builder.AddContent(25, Translate(ho.쟴쟯()));
        }

        /// <summary>
        /// Only flips the flag. The re-render comes from the event callback that invokes this
        /// method.
        /// </summary>
        private void ToggleHelpDrawer()
        {
            helpDrawerOpen = !helpDrawerOpen;
        }
        #endregion

        // <=====SECTION_END:[1FCFFA88]===============================>{}
    }
    // <=====SECTION_END:[F5F21E1E]===============================>{}
}
