/*
 * Tests the report page's start-up and the grid it builds. It is a part of ReportPageTests and
 * shares Open, Run, Act, Popover and the popovers provider with the other part. Mapped is passed
 * in as the report's handed-over cells, so the page treats cell 3 as a date and cell 5 as a summed
 * number. The tests cover saved grid settings, the redirect when there is no token, the message
 * when no report is handed over, the date filter and sorting by each format.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using zalvoTro.Report.Resources.Helper;
using static AlriTec.ReportGenerator;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report page's start-up (InitializeAsync) and the grid it sets up, on a report mapped as the
/// configuration page saves it (date column D with yyMMdd values, amount N).</summary>
public partial class ReportPageTests
{
    /// <summary>
    /// There are six cells keyed 1 to 6, and the grid shows them in this order. That is why the
    /// tests use index 2 for Date and index 4 for Amount in a row's cells.
    /// </summary>
    private static readonly ReportColumn[] Mapped =
    [
        new() { KEY = 1, TXT = "Account", Format = "G" }, new() { KEY = 2, TXT = "Period", Format = "G" },
        new() { KEY = 3, TXT = "Date", Format = "D" }, new() { KEY = 4, TXT = "Text", Format = "G" },
        new() { KEY = 5, TXT = "Amount", Format = "N", Summarize = true }, new() { KEY = 6, TXT = "Cost centre", Format = "G" },
    ];

    [Fact]
    public async Task TheSavedSettingsReachTheGrid()
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        var settings = new PluginSettings.Settings();
        (settings.Report.RowsPerPage, settings.Report.GridDense, settings.Report.GridStriped, settings.Report.GridBordered) = (20, false, false, true);
        settings.Report.SummaryBackgroundColor = "#123456";
        // The user's settings file is written before Open, so the page already finds these grid
        // settings when it starts.
        await helper.SaveConfig(host.Plugin(user), settings, user);

        var page = Open("RA01TRA", null, Mapped);
        await Run(page, 20);

        var grid = page.FindComponent<MudDataGrid<ReportPage.DynamicRow>>().Instance;
        Assert.Equal((20, false, false, true), (grid.RowsPerPage, grid.Dense, grid.Striped, grid.Bordered));
        // At 20 rows per page, the 21st row (the summary row that carries the background colour)
        // lands on the second page. So the last pagination button is pressed before the style is
        // checked.
        await Act(e => e.ClickAsync(new()), () => page.FindAll(".mud-table-pagination-actions button").Last());
        page.WaitForAssertion(() => Assert.Contains("background-color: #123456", page.Find("tbody tr.mud-table-row td span").GetAttribute("style")), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void WithoutTheHostsTokenThePageGoesToTheLogin()
    {
        // An empty token means no login, so the page navigates to the login with Report as its
        // redirect target.
        JSInterop.Setup<string>("getStoredSetting", "token").SetResult("");
        Render<MudPopoverProvider>();
        var page = Render<ReportPage>();

        var navigation = Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.EndsWith("/login?redirectTo=Report", navigation.Uri), TimeSpan.FromSeconds(5));
    }

    [Theory]
    [InlineData(null)]   // nothing handed over yet
    [InlineData("{}")]   // the settings page's "clear" of the report cache
    public void WithNoReportHandedOverThePageSaysSo(string? reportCache)
    {
        // Both a missing cache and an empty JSON object have to end in the same "no report"
        // message.
        JSInterop.Setup<string?>("getStoredSetting", "reportCache").SetResult(reportCache);
        Render<MudPopoverProvider>();
        var page = Render<ReportPage>();

        page.WaitForAssertion(() => Assert.Contains("No report chosen", page.Markup), TimeSpan.FromSeconds(5));
        // the start-up runs to its end (the date questions handed over are its last read)
        page.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations["getStoredSetting"], i => (string?)i.Arguments[0] == "DateFormatQuestionsCache"), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task TheFilterOfADateColumnPicksADate()
    {
        var page = Open("RA01TRA", null, Mapped);
        await Run(page, 10);

        await Act(e => e.ClickAsync(new()), () => page.FindAll("th")[2].QuerySelector("button")!);
        MudDatePicker? picker = null;
        popovers.WaitForAssertion(() => picker = popovers.FindComponent<MudDatePicker>().Instance, TimeSpan.FromSeconds(5));
        // The day is set through the picker's DateChanged callback rather than by typing, and is
        // then applied with the popover's Apply filter button.
        await popovers.InvokeAsync(() => picker!.DateChanged.InvokeAsync(new DateTime(2026, 1, 15)));
        await Act(e => e.ClickAsync(new()), () => Popover("button", b => b.TextContent.Trim() == "Apply filter"));

        // Six rows of that day are expected in the yyMMdd text the mapping uses, followed by the
        // summary row whose date cell is empty.
        page.WaitForAssertion(() => Assert.Equal([.. Enumerable.Repeat("260115", 6), ""], Rows(page).Select(r => r[2])), TimeSpan.FromSeconds(5));
    }

    [Theory]
    [InlineData("Date", 2, "260101", "260315")]
    [InlineData("Amount", 4, "-62000.00", "120000.00")]
    public async Task AMappedReportSortsByItsColumnsFormatBothWays(string column, int index, string first, string firstDescending)
    {
        var page = Open("RA01TRA", null, Mapped);
        await Run(page, 10);

        // The first click on the caption sorts ascending and the second sorts descending. The span
        // is looked up again each time because the grid re-renders. With -62000.00 first and
        // 120000.00 first, Amount sorts by number rather than by text.
        await Act(e => e.ClickAsync(new()), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith(column)));
        page.WaitForAssertion(() => Assert.Equal(first, Rows(page)[0][index]), TimeSpan.FromSeconds(5));
        await Act(e => e.ClickAsync(new()), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith(column)));
        page.WaitForAssertion(() => Assert.Equal(firstDescending, Rows(page)[0][index]), TimeSpan.FromSeconds(5));
    }
}
