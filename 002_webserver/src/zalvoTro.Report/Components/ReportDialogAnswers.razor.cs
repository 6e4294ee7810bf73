using Microsoft.AspNetCore.Components;
using zalvoTro.Report.Models;
using zalvoTro.Report.Pages;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Components;

// The dialog-answer editor of the report configuration page: the page's dialog (jx), its locked and date
// questions and their handlers (internal/_/___/Report_Config.razor.cs) under the names this markup uses.
public partial class ReportDialogAnswers : IDisposable
{
    [Parameter] public Report_Config Page { get; set; } = default!;

    private Report_Config _backendClient => Page;
    private ReportModel jx => Page.jx;
    private string ko { get => Page.ko; set => Page.ko = value; }
    private string updateFrom { get => Page.UpdateFrom; set => Page.UpdateFrom = value; }
    private bool js => Page.js;
    private bool jt => Page.jt;
    private List<ReportInfo> kb => Page.kb;
    private bool kw { get => Page.DialogHelpOpen; set => Page.DialogHelpOpen = value; }

    private bool IsSimpleText(string question) => Page.IsSimpleText(question);
    private bool IsDateQuestion(string question) => Page.IsDateQuestion(question);
    private void setIsSimpleText(string question) => Page.setIsSimpleText(question);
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

    public void Dispose()
    {
    }
}
