using System.Text;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Xunit;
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
    private IRenderedComponent<MudPopoverProvider> popovers = null!;
    private IRenderedComponent<MudDialogProvider> dialogs = null!;
    private readonly string user = "R" + Guid.NewGuid().ToString("N")[..8];

    public ReportPageTests(HostFixture host)
    {
        this.host = host;
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddSingleton(host.Plugin(user));
        Services.AddSingleton<AppHelper>();
        Services.AddSingleton<LocalLanguageService>();
        Services.AddScoped<AppStateService>();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    Task IAsyncLifetime.DisposeAsync() => base.DisposeAsync().AsTask();

    private IRenderedComponent<ReportPage> Open(string reportId, string? locked = null)
    {
        JSInterop.Setup<string?>("getStoredSetting", "lockedDialogAnswersCache").SetResult(locked);
        popovers = Render<MudPopoverProvider>();
        dialogs = Render<MudDialogProvider>();
        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/Report?report=" + reportId);
        var page = Render<ReportPage>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("th")), TimeSpan.FromSeconds(10));
        return page;
    }

    private static IElement Button(IRenderedComponent<ReportPage> page, string text)
        => page.FindAll("button").First(b => b.TextContent.Trim() == text);

    private static List<string[]> Rows(IRenderedComponent<ReportPage> page)
        => page.FindAll("tbody tr.mud-table-row").Select(r => r.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray()).ToList();

    private static void Run(IRenderedComponent<ReportPage> page, int rows)
    {
        Button(page, "SUI_Report_Run").Click();
        page.WaitForAssertion(() => Assert.Equal(rows, Rows(page).Count), TimeSpan.FromSeconds(10));
    }

    private IElement Field(IRenderedComponent<ReportPage> page, string label)
        => page.FindAll(".mud-input-control").First(f => f.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input")!;

    // the grid re-renders after each reload (and the search box after its debounce): let it settle, then find the element
    private static void Act(Action<IElement> act, Func<IElement> find)
    {
        Thread.Sleep(400);
        act(find());
    }

    private IElement Popover(string selector, Func<IElement, bool> match)
    {
        IElement? found = null;
        popovers.WaitForAssertion(() => Assert.NotNull(found = popovers.FindAll(".mud-popover-open " + selector).LastOrDefault(match)), TimeSpan.FromSeconds(5));
        return found!;
    }

    [Fact]
    public void OpeningTheReportStartsASessionAndShowsItsQuestionsAndColumns()
    {
        var page = Open("01-KTL");

        Assert.Contains("01-KTL", page.Find("h6").TextContent);
        Assert.NotNull(Field(page, "ACCOUNT_FROM"));
        Assert.NotNull(Field(page, "ACCOUNT_TO"));
        Assert.Equal(["Account", "Name"], page.FindAll("th").Select(h => h.QuerySelector("span")!.TextContent.Trim()));
    }

    [Fact]
    public void AnswersAreSentWithTheRunAndALockedAnswerIsReadOnlyWithWhoLockedIt()
    {
        var locked = JsonSerializer.Serialize(new Dictionary<string, LockedDialogAnswer>
        {
            ["ACCOUNT_TO"] = new() { Question = "ACCOUNT_TO", Answer = "4999", LockedBy = "Controller", LockedDate = new DateTime(2026, 1, 2) },
        });
        var page = Open("01-KTL", locked);

        var to = Field(page, "ACCOUNT_TO");
        Assert.True(to.HasAttribute("readonly"));
        Assert.Equal("4999", to.GetAttribute("value"));
        Assert.Contains("SUI_Report_Locked", page.Markup);
        Assert.Contains(page.FindComponents<MudTooltip>(), t => t.Instance.Text.Contains("Controller") && t.Instance.Text.Contains("2026-01-02"));
        Field(page, "ACCOUNT_FROM").Change("3000");

        Run(page, 2);
        Assert.Equal(["3010", "4010"], Rows(page).Select(r => r[0]));
    }

    [Fact]
    public void TheRunFillsTheGridPageByPageAndSortsAmountsAsNumbers()
    {
        var page = Open("01-TRA");
        Run(page, 10);
        Assert.Contains("1-10 of 21", page.FindAll(".mud-table-pagination-caption").Last().TextContent);

        Act(e => e.Click(), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith("Amount")));
        page.WaitForAssertion(() => Assert.Equal("-62000.00", Rows(page)[0][4]));
        Act(e => e.Click(), () => page.FindAll("th span[style]").First(s => s.TextContent.StartsWith("Amount")));
        page.WaitForAssertion(() => Assert.Equal("120000.00", Rows(page)[0][4]));
    }

    [Fact]
    public void SearchAndAColumnFilterNarrowTheRowsAndTheFilterShowsAsAChip()
    {
        var page = Open("01-TRA");
        Run(page, 10);

        page.Find("input[placeholder='SUI_Report_Search']").Input("Sales");
        page.WaitForAssertion(() => Assert.Equal(["Sales January", "Sales February", "Sales March", ""], Rows(page).Select(r => r[3])), TimeSpan.FromSeconds(5));

        page.Find("input[placeholder='SUI_Report_Search']").Input("");
        page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count), TimeSpan.FromSeconds(5));
        Act(e => e.Click(), () => page.FindAll("th")[0].QuerySelector("button")!);
        Act(e => e.Change("3010"), () => Popover("input", i => i.GetAttribute("type") == "text"));
        Act(e => e.Click(), () => Popover("button", b => b.TextContent.Trim() == "SUI_Report_ApplyFilters"));

        page.WaitForAssertion(() => Assert.Equal(["3010", "3010", "3010", "SUI_Report_Total"], Rows(page).Select(r => r[0])));
        Assert.Contains(page.FindAll(".mud-chip"), c => c.TextContent.Contains("Account") && c.TextContent.Contains("3010"));
    }

    [Fact]
    public void GroupingAddsASubtotalPerGroupAndAGrandTotalOverAllRows()
    {
        var page = Open("01-TRA");
        Run(page, 10);
        Act(e => e.Click(), () => Button(page, "SUI_Report_Columns"));
        Act(e => e.Change(false), () => Popover("label", l => l.TextContent.Contains("Cost centre")).QuerySelector("input")!);
        Act(e => e.Click(), () => Button(page, "SUI_Report_Group"));
        Act(e => e.Change(true), () => Popover("label", l => l.TextContent.Contains("Account") && l.QuerySelector("input")?.IsChecked() == false).QuerySelector("input")!);

        page.WaitForAssertion(() => Assert.Contains("1-10 of 30", page.FindAll(".mud-table-pagination-caption").Last().TextContent));
        var rows = Rows(page);
        Assert.Equal(5, rows[0].Length);
        Assert.Equal(["1510", "1510", "1510 SUI_Report_Total"], rows.Take(3).Select(r => r[0]));
        Assert.Equal("57000.00", rows[2][4]);
        Act(e => e.Click(), () => page.FindAll(".mud-table-pagination-actions button").Last());
        page.WaitForAssertion(() => Assert.Equal(["8410 SUI_Report_Total", "SUI_Report_Total"], Rows(page).TakeLast(2).Select(r => r[0])));
        Assert.Equal("162930.00", Rows(page).Last()[4]);
    }
}
