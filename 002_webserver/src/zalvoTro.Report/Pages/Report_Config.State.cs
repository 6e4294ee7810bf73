using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Models;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// The report configuration page's shared state: one declaration of each piece, and the other names it is used
// under (each points at the one).
public partial class Report_Config
{
    // ---- localisation: every helper goes through LocalLanguageService (getTextTranslate)
    internal string Translate(string key) => getTextTranslate(key);
    /// <summary>
    /// Aliases of Translate: each returns exactly getTextTranslate(key), so a key resolves the same
    /// whichever name is used.
    /// </summary>
    private string Localize(string key) => getTextTranslate(key);
    private string Lang(string key) => getTextTranslate(key);
    private string Lng(string key) => getTextTranslate(key);
    private string GetText(string key) => getTextTranslate(key);
    private string LangResource(string key) => getTextTranslate(key);
    private string GetCsString(string key) => getTextTranslate(key);

    // ---- tree, selection
    // a root whose children are the folders of both tree roots (the folders hold the mapped reports)
    private ReportNode reportTree => new() { Children = menus.SelectMany(root => root.Children).ToList() };
    // the node selected in the tree, the generator (folder) of the selected report, the selected report
    private ReportNode? selectedTreeNode;
    private ReportNode? selectedFolder;
    /// <summary>
    /// Null until a report is chosen; while it is null the actions menu keeps the customized
    /// download disabled.
    /// </summary>
    private ReportNode? selectedReport;

    // ---- validation
    private MappingValidationResult? mappingValidation;

    // ---- dialog answers: the report's dialog (DialogReport), locked answers, question sets
    internal ReportModel DialogReport { get => _reportModel; set => _reportModel = value; }
    // locked questions, date questions, the mapping's date-format questions, the mapping's note
    private HashSet<string> lockedQuestions = new();
    /// <summary>
    /// Sets, so adding a question id twice keeps one entry, and membership is by exact,
    /// case-sensitive string match.
    /// </summary>
    private HashSet<string> dateQuestions = new();
    private HashSet<string> mappingDateQuestions = new();
    /// <summary>
    /// A list, unlike the sets above: insertion order is kept and duplicates are not removed.
    /// </summary>
    private List<string> notes = new();

    // ---- registry of mapped reports
    internal List<ReportInfo> MappedReports { get => _reports; set => _reports = value; }
}
