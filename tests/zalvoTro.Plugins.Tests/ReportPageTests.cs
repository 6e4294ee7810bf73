/*
 * Drives the report page through bUnit against the shared host fixture, answering the browser's
 * stored settings through JS interop setups. Open seeds the report cache and any locked answers,
 * renders the popover and dialog providers and the page, and waits until the headers and the
 * report name show. Run clicks Run report and waits for a row count. Act, Popover, Field and
 * CloseDialog reach elements that MudBlazor renders late or inside popovers and dialogs.
 * StoredFile reads back what the page wrote to the plugin's file store. Each test instance uses
 * its own user, so saved answers, views and settings never clash between tests.
 */
using System.Text;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Xunit;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report page (/Report) through bUnit against the in-memory host and its ERP stand-in.</summary>
[Collection(nameof(HostCollection))]
public partial class ReportPageTests : BunitContext, IAsyncLifetime
{
    private readonly HostFixture host;
    /// <summary>
    /// Set by Open. Popover and the date-filter test search this provider, because MudBlazor
    /// renders menus and filter popups inside it rather than in the page.
    /// </summary>
    private IRenderedComponent<MudPopoverProvider> popovers = null!;
    /// <summary>
    /// Set by Open and searched by CloseDialog. A test that renders the page without Open has no
    /// dialog provider.
    /// </summary>
    private IRenderedComponent<MudDialogProvider> dialogs = null!;
    /// <summary>
    /// The user name is "R" followed by the first 8 hex digits of a new GUID, so each test instance
    /// writes its own user files.
    /// </summary>
    private readonly string user = "R" + Guid.NewGuid().ToString("N")[..8];

    public ReportPageTests(HostFixture host)
    {
        this.host = host;
        // In loose mode, interop calls without a setup get a default result. Only the
        // stored-setting keys a test cares about need a setup.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        // The page works against the host's plugin for this test's user, so every file it saves is
        // this user's.
        Services.AddSingleton(host.Plugin(user));
        Services.AddSingleton<AppHelper>();
        Services.AddSingleton<LocalLanguageService>();
        Services.AddScoped<AppStateService>();
        // Every test starts logged in. A test that needs the login redirect sets this key again
        // with an empty token.
        JSInterop.Setup<string>("getStoredSetting", "token").SetResult("host-token");
    }

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// Implemented explicitly so that xUnit's async disposal runs the bUnit context's own async
    /// dispose.
    /// </summary>
    Task IAsyncLifetime.DisposeAsync() => base.DisposeAsync().AsTask();

    // the report as the favourites page leaves it in the browser's storage (with its mapped cells, else the definition's)
    private IRenderedComponent<ReportPage> Open(string reportId, string? locked = null, params AlriTec.ReportGenerator.ReportColumn[] cells)
    {
        // The page reads the cache as a JSON string. Data holds the passed cells and is empty when
        // none are given. The locked answers are a JSON dictionary keyed by question, or null for
        // none.
        JSInterop.Setup<string?>("getStoredSetting", "reportCache").SetResult(JsonSerializer.Serialize(new AlriTec.ReportGenerator.ReportModel { Id = reportId, Name = reportId, Data = [.. cells] }));
        JSInterop.Setup<string?>("getStoredSetting", "lockedDialogAnswersCache").SetResult(locked);
        // The providers are rendered before the page so that its popovers and dialogs have
        // somewhere to appear, and the fields keep them for later searches.
        popovers = Render<MudPopoverProvider>();
        dialogs = Render<MudDialogProvider>();
        var page = Render<ReportPage>();
        // The test waits for both the headers and the report id in the panel title. Only then has
        // the start-up loaded the report, and the calling test can go on.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("th")), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => Assert.Contains(reportId, page.Find(".mud-expand-panel-text").TextContent), TimeSpan.FromSeconds(10));
        return page;
    }

    private static IElement Button(IRenderedComponent<ReportPage> page, string text)
        => page.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// Returns the trimmed cell texts of each body row on the current page. Summary and subtotal
    /// rows are included, which is why the expected lists often end with "" or Total.
    /// </summary>
    private static List<string[]> Rows(IRenderedComponent<ReportPage> page)
        => page.FindAll("tbody tr.mud-table-row").Select(r => r.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray()).ToList();

    private static async Task Run(IRenderedComponent<ReportPage> page, int rows)
    {
        await Button(page, "Run report").ClickAsync(new());
        // rows is the count on the first grid page, not the report's size. For example, RA01TRA
        // shows 10 rows although it has 21 in all.
        page.WaitForAssertion(() => Assert.Equal(rows, Rows(page).Count), TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Matches the label text exactly, which is the question name, and returns the input inside
    /// that control. First throws when no field carries that label.
    /// </summary>
    private IElement Field(IRenderedComponent<ReportPage> page, string label)
        => page.FindAll(".mud-input-control").First(f => f.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input")!;

    // the grid re-renders after each reload (and the search box after its debounce): let it settle, then find the element
    private static async Task Act(Func<IElement, Task> act, Func<IElement> find)
    {
        // A fixed 300 ms pause rather than a wait for a condition. find runs only after the pause,
        // so the element comes from the latest render.
        await Task.Delay(300);
        await act(find());
    }

    private IElement Popover(string selector, Func<IElement, bool> match)
    {
        IElement? found = null;
        // Only open popovers are searched, and the last match is taken, so a popover opened later
        // wins over older markup. The assignment inside the assertion keeps the element that was
        // found.
        popovers.WaitForAssertion(() => Assert.NotNull(found = popovers.FindAll(".mud-popover-open " + selector).LastOrDefault(match)), TimeSpan.FromSeconds(5));
        return found!;
    }

    [Fact]
    public async Task OpeningTheReportStartsASessionAndShowsItsQuestionsAndColumns()
    {
        var page = Open("RA01KTL");

        // With no cells in the cache, the question fields and columns come from the report's
        // definition: RA01KTL has Account and Name.
        Assert.Contains("RA01KTL", page.Find("h6").TextContent);
        Assert.NotNull(Field(page, "ACCOUNT_FROM"));
        Assert.NotNull(Field(page, "ACCOUNT_TO"));
        Assert.Equal(["Account", "Name"], page.FindAll("th").Select(h => h.QuerySelector("span")!.TextContent.Trim()));
    }

    [Fact]
    public async Task AnswersAreSentWithTheRunAndALockedAnswerIsReadOnlyWithWhoLockedIt()
    {
        // ACCOUNT_TO is locked. The page has to show it read-only with its answer, and its tooltip
        // names who locked it and the day in yyyy-MM-dd form.
        var locked = JsonSerializer.Serialize(new Dictionary<string, LockedDialogAnswer>
        {
            ["ACCOUNT_TO"] = new() { Question = "ACCOUNT_TO", Answer = "4999", LockedBy = "Controller", LockedDate = new DateTime(2026, 1, 2) },
        });
        var page = Open("RA01KTL", locked);

        var to = Field(page, "ACCOUNT_TO");
        Assert.True(to.HasAttribute("readonly"));
        Assert.Equal("4999", to.GetAttribute("value"));
        Assert.Contains("Locked answer", page.Markup);
        Assert.Contains(page.FindComponents<MudTooltip>(), t => t.Instance.Text.Contains("Controller") && t.Instance.Text.Contains("2026-01-02"));
        // Only ACCOUNT_FROM is typed. The two expected accounts show that the run used both the
        // typed answer and the locked one.
        Field(page, "ACCOUNT_FROM").Change("3000");

        await Run(page, 2);
        Assert.Equal(["3010", "4010"], Rows(page).Select(r => r[0]));
    }

    [Fact]
    public async Task TheRunFillsTheGridPageByPage()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);
        // The grid has 21 rows, one more than the 20 objects of the JSON export, because the
        // summary row is counted too. They are shown 10 per page.
        Assert.Contains("1-10 of 21", page.FindAll(".mud-table-pagination-caption").Last().TextContent);
    }

    [Fact]
    public async Task SearchAndAColumnFilterNarrowTheRowsAndTheFilterShowsAsAChip()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);

        // The search narrows the rows to the three Sales rows. The empty last entry is the summary
        // row, which stays after filtering.
        page.Find("input[placeholder='Search']").Input("Sales");
        page.WaitForAssertion(() => Assert.Equal(["Sales January", "Sales February", "Sales March", ""], Rows(page).Select(r => r[3])), TimeSpan.FromSeconds(5));

        // Clearing the search brings back the full first page before the column filter is tried on
        // its own.
        page.Find("input[placeholder='Search']").Input("");
        page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count), TimeSpan.FromSeconds(5));
        // th[0] is the Account column. Its button opens the filter popover, whose text input takes
        // the value.
        await Act(e => e.ClickAsync(new()), () => page.FindAll("th")[0].QuerySelector("button")!);
        await Act(e => e.ChangeAsync(new() { Value = "3010" }), () => Popover("input", i => i.GetAttribute("type") == "text"));
        await Act(e => e.ClickAsync(new()), () => Popover("button", b => b.TextContent.Trim() == "Apply filter"));

        // Three rows for account 3010, then the summary row, whose first cell reads Total.
        page.WaitForAssertion(() => Assert.Equal(["3010", "3010", "3010", "Total"], Rows(page).Select(r => r[0])), TimeSpan.FromSeconds(5));
        Assert.Contains(page.FindAll(".mud-chip"), c => c.TextContent.Contains("Account") && c.TextContent.Contains("3010"));
    }

    [Fact]
    public async Task GroupingAddsASubtotalPerGroupAndAGrandTotalOverAllRows()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);
        // Cost centre is hidden first, so grouped rows have the 5 cells checked by rows[0].Length.
        await Act(e => e.ClickAsync(new()), () => Button(page, "Columns"));
        await Act(e => e.ChangeAsync(new() { Value = false }), () => Popover("label", l => l.TextContent.Contains("Cost centre")).QuerySelector("input")!);
        await Act(e => e.ClickAsync(new()), () => Button(page, "Group"));
        // Picks an unchecked Account box in the Group popover. The IsChecked test skips an Account
        // box that is already checked, such as the one in the Columns list.
        await Act(e => e.ChangeAsync(new() { Value = true }), () => Popover("label", l => l.TextContent.Contains("Account") && l.QuerySelector("input")?.IsChecked() == false).QuerySelector("input")!);

        // 30 rows means the earlier 21 rows plus 9 subtotal rows, one for each account group.
        page.WaitForAssertion(() => Assert.Contains("1-10 of 30", page.FindAll(".mud-table-pagination-caption").Last().TextContent), TimeSpan.FromSeconds(5));
        var rows = Rows(page);
        Assert.Equal(5, rows[0].Length);
        // Account 1510 has two rows, followed by its subtotal row labelled with the group value
        // and Total. 57000.00 is the sum of their Amount in cell 4.
        Assert.Equal(["1510", "1510", "1510 Total"], rows.Take(3).Select(r => r[0]));
        Assert.Equal("57000.00", rows[2][4]);
        await Act(e => e.ClickAsync(new()), () => page.FindAll(".mud-table-pagination-actions button").Last());
        // The last page ends with the last group's subtotal and then the grand total row. Its
        // 162930.00 covers all rows.
        page.WaitForAssertion(() => Assert.Equal(["8410 Total", "Total"], Rows(page).TakeLast(2).Select(r => r[0])), TimeSpan.FromSeconds(5));
        Assert.Equal("162930.00", Rows(page).Last()[4]);
    }

    [Fact]
    public async Task ResetColumnsEndsTheGrouping()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);
        await Act(e => e.ClickAsync(new()), () => Button(page, "Group"));
        await Act(e => e.ChangeAsync(new() { Value = true }), () => Popover("label", l => l.TextContent.Contains("Account") && l.QuerySelector("input")?.IsChecked() == false).QuerySelector("input")!);
        page.WaitForAssertion(() => Assert.Contains("1-10 of 30", page.FindAll(".mud-table-pagination-caption").Last().TextContent), TimeSpan.FromSeconds(5));

        // Reset columns lives in the settings menu. Afterwards the count is back to 21.
        await Act(e => e.ClickAsync(new()), () => page.Find(".mud-menu button"));
        await Act(e => e.ClickAsync(new()), () => Popover(".mud-menu-item", i => i.TextContent.Contains("Reset columns")));

        page.WaitForAssertion(() => Assert.Contains("1-10 of 21", page.FindAll(".mud-table-pagination-caption").Last().TextContent), TimeSpan.FromSeconds(5));
        // At 21 rows and 10 per page, the first page holds only report rows. So once grouping is
        // gone, no first cell there may end with Total.
        Assert.DoesNotContain(Rows(page), r => r[0].EndsWith("Total"));
    }

    // the dialog's own buttons close it with this result (issue 8 cascades the instance); here the test closes it the same way
    private T CloseDialog<T>(object result) where T : Microsoft.AspNetCore.Components.IComponent
    {
        // Waits until a dialog of type T is shown and closes it through its container's
        // IMudDialogInstance with an OK result. It returns the dialog so tests can read the
        // parameters it was given.
        T? shown = default;
        dialogs.WaitForAssertion(() => shown = dialogs.FindComponent<T>().Instance, TimeSpan.FromSeconds(5));
        var instance = (IMudDialogInstance)dialogs.FindComponent<MudDialogContainer>().Instance;
        dialogs.InvokeAsync(() => instance.Close(DialogResult.Ok(result)));
        return shown!;
    }

    private async Task<string> StoredFile(string prefix)
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        // Whitespace is removed so that assertions can look for compact JSON fragments, whatever
        // the indentation of the file.
        return System.Text.RegularExpressions.Regex.Replace(await helper.GetFile(host.Plugin(user), prefix + user + ".json"), @"\s", "");
    }

    [Fact]
    public async Task TheReportHandedOverByTheFavouritesPageOpensWithItsColumns()
    {
        var report = new AlriTec.ReportGenerator.ReportModel
        {
            Id = "RA01KTL", Name = "KTL.01.Accounts",
            Data = [new AlriTec.ReportGenerator.ReportColumn { KEY = 2, TXT = "Account name" }],
        };
        JSInterop.Setup<string?>("getStoredSetting", "reportCache").SetResult(JsonSerializer.Serialize(report));
        JSInterop.Setup<string?>("getStoredSetting", "lockedDialogAnswersCache").SetResult(null);
        // Because ACCOUNT_TO is listed in the date-question cache, the page renders it as a date
        // picker instead of a text field.
        JSInterop.Setup<string?>("getStoredSetting", "DateFormatQuestionsCache").SetResult("[\"ACCOUNT_TO\"]");
        popovers = Render<MudPopoverProvider>();
        var page = Render<ReportPage>();
        // Only the single handed-over cell becomes a column, and it shows its own caption rather
        // than the definition's.
        page.WaitForAssertion(() => Assert.Equal(["Account name"], page.FindAll("th span[style]").Select(h => h.TextContent.Trim())), TimeSpan.FromSeconds(10));

        Assert.Contains("KTL.01.Accounts", page.Find("h6").TextContent);
        Assert.Single(page.FindComponents<MudDatePicker>(), d => d.Instance.Label == "ACCOUNT_TO");
        await Run(page, 9);
        // Nine rows on the first page. The first cell holds the column with KEY 2 because it is
        // the only column.
        Assert.Equal("Accounts receivable", Rows(page)[0][0]);
    }

    [Fact]
    public async Task ViewsAreSavedLoadedMadeDefaultAndDeletedThroughTheViewDialogs()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);
        // Sorting by Amount ascending fixes what the view stores. SortColumn becomes "5", the
        // cell's KEY, not its position 4.
        await Act(e => e.ClickAsync(new()), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith("Amount")));
        page.WaitForAssertion(() => Assert.Equal("-62000.00", Rows(page)[0][4]), TimeSpan.FromSeconds(5));

        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Save view"));
        // The tuple is the SaveViewDialog result: the view name and a bool. ExistingViews is empty
        // because this user has no views yet.
        var save = CloseDialog<SaveViewDialog>(("Amounts", false));
        Assert.Empty(save.ExistingViews);
        await page.WaitForAssertionAsync(async () => Assert.Contains("\"SortColumn\":\"5\"", await StoredFile("Configuration/reportviews_")), TimeSpan.FromSeconds(5));

        // A second click sorts descending, so loading the saved view has to bring the ascending
        // order back.
        await Act(e => e.ClickAsync(new()), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith("Amount")));
        page.WaitForAssertion(() => Assert.Equal("120000.00", Rows(page)[0][4]), TimeSpan.FromSeconds(5));
        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Views"));
        Assert.Equal(["Amounts"], CloseDialog<ManageViewsDialog>(("load", "Amounts")).Views!.Keys);
        page.WaitForAssertion(() => Assert.Equal("-62000.00", Rows(page)[0][4]), TimeSpan.FromSeconds(5));

        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Views"));
        // setdefault records the view under the report id. A newly rendered page then opens with
        // it, as the ▲ on the Amount caption shows.
        CloseDialog<ManageViewsDialog>(("setdefault", "Amounts"));
        await page.WaitForAssertionAsync(async () => Assert.Contains("\"DefaultViews\":{\"RA01TRA\":\"Amounts\"}", await StoredFile("Configuration/reportviews_")), TimeSpan.FromSeconds(5));
        var reopened = Render<ReportPage>();
        reopened.WaitForAssertion(() => Assert.Contains(reopened.FindAll("th span[style]"), s => s.TextContent.Contains("Amount ▲")), TimeSpan.FromSeconds(10));

        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Views"));
        CloseDialog<ManageViewsDialog>(("delete", "Amounts"));
        await page.WaitForAssertionAsync(async () => Assert.DoesNotContain("Amounts", await StoredFile("Configuration/reportviews_")), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task AnswersAndAViewThatTheFileStoreCannotWriteAreNotReportedAsSaved()
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        foreach (var prefix in new[] { "dialoganswers_", "reportviews_" }) // a folder where the store would write the file
            Directory.CreateDirectory(Path.Combine(host.FileStore, helper.PluginPath, "Configuration", prefix + user + ".json"));
        // With a folder in the file's place, every save must end in exactly one error snackbar,
        // not a success message.
        var snackbars = Services.GetRequiredService<ISnackbar>();
        var page = Open("RA01TRA");

        await Act(e => e.ClickAsync(new()), () => Button(page, "Save answers"));
        page.WaitForAssertion(() => Assert.Equal(Severity.Error, Assert.Single(snackbars.ShownSnackbars).Severity), TimeSpan.FromSeconds(5));
        // The list is cleared so that the view save is checked on its own.
        snackbars.Clear();
        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Save view"));
        CloseDialog<SaveViewDialog>(("Amounts", false));
        page.WaitForAssertion(() => Assert.Equal(Severity.Error, Assert.Single(snackbars.ShownSnackbars).Severity), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task DialogAnswersAreSavedAndRestored()
    {
        var page = Open("RA01TRA");
        // TYPE is saved as F and then changed to D, so the restore has something to undo.
        Field(page, "TYPE").Change("F");
        await Act(e => e.ClickAsync(new()), () => Button(page, "Save answers"));
        await page.WaitForAssertionAsync(async () => Assert.Contains("\"Answer\":\"F\"", await StoredFile("Configuration/dialoganswers_")), TimeSpan.FromSeconds(5));
        Field(page, "TYPE").Change("D");
        Assert.Contains("Answers saved", page.Markup);

        await Act(e => { e.Click(); return Task.CompletedTask; }, () => Button(page, "Restore answers"));
        dialogs.WaitForAssertion(() => Assert.Contains("Put your saved answers back", dialogs.Markup), TimeSpan.FromSeconds(5));
        // Restore first asks for confirmation, and only OK puts the saved F back into the field.
        await Act(e => e.ClickAsync(new()), () => dialogs.FindAll("button").First(b => b.TextContent.Trim() == "OK"));
        page.WaitForAssertion(() => Assert.Equal("F", Field(page, "TYPE").GetAttribute("value")), TimeSpan.FromSeconds(5));
        await Run(page, 5);
        // With TYPE F, every report row's text reads Previous year. The last row, the summary row,
        // is skipped.
        Assert.All(Rows(page).SkipLast(1), r => Assert.Contains("Previous year", r[3]));

        // A fresh render takes the saved answers at start-up without any restore.
        var reopened = Render<ReportPage>();
        reopened.WaitForAssertion(() => Assert.Equal("F", Field(reopened, "TYPE").GetAttribute("value")), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task TheGridIsExportedToExcelJsonAndPdf()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);

        await Act(e => e.ClickAsync(new()), () => Button(page, "Excel"));
        // Excel receives an HTML table as a string, JSON goes to downloadBase64File as base64 with
        // a file name, and PDF goes to printReport with a title and HTML.
        var excel = JSInterop.VerifyInvoke("downloadExcel").Arguments[0] as string;
        Assert.Contains("<th>Amount</th>", excel);
        Assert.Contains("<td>Payments to suppliers</td><td>-8000.00</td>", excel);

        await Act(e => e.ClickAsync(new()), () => Button(page, "JSON"));
        var json = JSInterop.VerifyInvoke("downloadBase64File");
        var rows = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(Convert.FromBase64String((string)json.Arguments[0]!))!;
        // 20 objects keyed by column caption, one fewer than the grid's 21 rows.
        Assert.Equal(20, rows.Count);
        Assert.Equal("Opening balance", rows[0]["Text"]);
        Assert.Equal("RA01TRA.json", json.Arguments[1]);

        await Act(e => e.ClickAsync(new()), () => Button(page, "PDF"));
        Assert.Contains("<td>Depreciation Q1</td>", JSInterop.VerifyInvoke("printReport").Arguments[1] as string);
    }

    [Fact]
    public async Task AReportNameAndACaptionWithMarkupCharactersAreEncodedInTheExcelAndPdfExports()
    {
        // The name and the caption contain & and angle brackets. The page shows them as they are,
        // but both exports have to HTML-encode them.
        JSInterop.Setup<string?>("getStoredSetting", "reportCache").SetResult(JsonSerializer.Serialize(new AlriTec.ReportGenerator.ReportModel { Id = "RA01TRA", Name = "P&L <Q1>", Data = [new() { KEY = 1, TXT = "Account <no>" }] }));
        JSInterop.Setup<string?>("getStoredSetting", "lockedDialogAnswersCache").SetResult(null);
        popovers = Render<MudPopoverProvider>();
        var page = Render<ReportPage>();
        page.WaitForAssertion(() => Assert.Contains("P&L <Q1>", page.Find(".mud-expand-panel-text").TextContent), TimeSpan.FromSeconds(10));
        await Run(page, 10);

        await Act(e => e.ClickAsync(new()), () => Button(page, "Excel"));
        var excel = JSInterop.VerifyInvoke("downloadExcel").Arguments[0] as string;
        Assert.Contains("P&amp;L &lt;Q1&gt;", excel);
        Assert.Contains("Account &lt;no&gt;", excel);
        await Act(e => e.ClickAsync(new()), () => Button(page, "PDF"));
        var pdf = JSInterop.VerifyInvoke("printReport");
        Assert.Equal("P&amp;L &lt;Q1&gt;", pdf.Arguments[0]);
        Assert.Contains("<h3>P&amp;L &lt;Q1&gt;</h3>", pdf.Arguments[1] as string);
    }

    [Fact]
    public async Task TwoColumnsWithOneCaptionAreBothInTheJsonExport()
    {
        // Cells 4 and 6 share the caption Text. The JSON keys add the KEY in brackets so that
        // neither column overwrites the other.
        var page = Open("RA01TRA", null, new() { KEY = 1, TXT = "Account" }, new() { KEY = 4, TXT = "Text" }, new() { KEY = 6, TXT = "Text" });
        await Run(page, 10);

        await Act(e => e.ClickAsync(new()), () => Button(page, "JSON"));
        var json = JSInterop.VerifyInvoke("downloadBase64File");
        var rows = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(Convert.FromBase64String((string)json.Arguments[0]!))!;
        Assert.Equal(["Account", "Text (4)", "Text (6)"], rows[0].Keys);
        Assert.Equal("Opening balance", rows[0]["Text (4)"]);
    }

    [Fact]
    public async Task PdfAndJsonButtonsFollowTheSettings()
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        var settings = new PluginSettings.Settings();
        // Only PDF and JSON are switched off. Excel keeps its default and must still appear.
        settings.Export.ButtonPDF = false;
        settings.Export.ButtonJSON = false;
        await helper.SaveConfig(host.Plugin(user), settings, user);

        var page = Open("RA01TRA");

        Assert.Contains(page.FindAll("button"), b => b.TextContent.Trim() == "Excel");
        Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Trim() is "PDF" or "JSON");
    }

    [Fact]
    public async Task TheHelpDrawerOpensAndCloses()
    {
        var page = Open("RA01TRA");
        Assert.Empty(page.FindAll(".mud-drawer--open"));

        await Act(e => e.ClickAsync(new()), () => Button(page, "Help"));
        // The drawer shows the help text while open, and its open class is gone once Close is
        // clicked.
        page.WaitForAssertion(() => Assert.Contains("Project Plan and Status", page.Find(".mud-drawer--open").TextContent), TimeSpan.FromSeconds(5));
        await Act(e => e.ClickAsync(new()), () => Button(page, "Close"));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-drawer--open")), TimeSpan.FromSeconds(5));
    }
}
