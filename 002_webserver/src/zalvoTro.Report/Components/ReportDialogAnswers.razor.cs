/*
 * Forwards every value and handler that the dialog-answer markup uses to the Report_Config page
 * passed in as Page, so the component keeps no state of its own. The read-only properties mirror
 * the page's dialog, lock and creation flags and its mapped reports. The JSON, update-source and
 * help-open properties also write back, so a binding in the markup changes the page's fields
 * directly. The question checks, the date parsing and the lock, create, delete and reset handlers
 * are one-line calls onto the page's methods.
 */
using Microsoft.AspNetCore.Components;
using zalvoTro.Report.Models;
using zalvoTro.Report.Pages;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Components;

// The dialog-answer editor of the report configuration page: the page's dialog (DialogReport), its locked and date
// questions and their handlers (Report_Config.RowsAndQuestions.cs) under the names this markup uses.
public partial class ReportDialogAnswers : IDisposable
{
    /// <summary>
    /// The parent must set this before the first render, because every member below dereferences it
    /// and the default is null.
    /// </summary>
    [Parameter] public Report_Config Page { get; set; } = default!;

    private ReportModel dialogReport => Page.DialogReport;
    /// <summary>
    /// This is a two-way property: assigning it from the markup overwrites Page.ReportJson itself,
    /// not a local copy.
    /// </summary>
    private string reportJson { get => Page.ReportJson; set => Page.ReportJson = value; }
    private string updateFrom { get => Page.UpdateFrom; set => Page.UpdateFrom = value; }
    private bool answersLocked => Page.AnswersLocked;
    private bool creatingDialog => Page.CreatingDialog;
    private List<ReportInfo> mappedReports => Page.MappedReports;
    private bool helpOpen { get => Page.DialogHelpOpen; set => Page.DialogHelpOpen = value; }

    private bool IsLockedQuestion(string question) => Page.IsLockedQuestion(question);
    private bool IsDateQuestion(string question) => Page.IsDateQuestion(question);
    private void setIsLocked(string question) => Page.setIsLocked(question);
    private void setIsDateQuestion(string question) => Page.setIsDateQuestion(question);
    private LockedDialogAnswer getLockedDialogAnswer(string question) => Page.getLockedDialogAnswer(question);
    private DateTime? parseDateItem(string value) => Page.parseDateItem(value);
    private void setDateItem(ReportDialog item, DateTime? date) => Page.setDateItem(item, date);
    private DateTime? parseDate() => Page.parseDate();
    private void setDate(DateTime? date) => Page.setDate(date);
    private Task handleLockAnswers() => Page.handleLockAnswers();
    private Task handleUnlockAnswers() => Page.handleUnlockAnswers();
    private Task handleCreateLockedDialogs() => Page.handleCreateLockedDialogs();
    private Task handleCreateDialog() => Page.handleCreateDialog();
    private Task deleteAllSettings() => Page.deleteAllSettings();
    private Task resetToSavedAsync() => Page.resetToSavedAsync();
    private bool isMenuDisabled() => Page.isMenuDisabled();

    /// <summary>
    /// There is nothing to release, because every value lives on Page.
    /// </summary>
    public void Dispose()
    {
    }
}
