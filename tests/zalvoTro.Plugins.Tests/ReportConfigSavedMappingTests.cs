/*
 * Follows one mapping across three pages. The configuration page generates the mapping from a
 * sample run, locks the TYPE answer to F and saves it. A fresh context renders the favourites page
 * and opens the saved entry, which stores its settings through JS interop. A third context replays
 * those stored settings and the favourites page's URI into the report page, which must show TYPE
 * as read-only and run the report. Each page has its own PluginPageContext, so state passes
 * between them only through the host's file store, the recorded JS calls and the URI.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using zalvoTro.Report.Pages;
using static AlriTec.ReportGenerator;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>A mapping saved on the configuration page is listed on the favourites page and opened on the report page.</summary>
public partial class ReportConfigTests
{
    [Fact]
    public async Task ASavedMappingIsListedOpenedAndRunWithItsLockedAnswer()
    {
        var config = await OpenAsync();
        await SelectReportAsync(config, "01-TRA");
        await config.FindAll("button").First(b => b.TextContent.Trim() == "Generate from a sample run").ClickAsync(new());
        // The sample run is asynchronous, so the test waits until it has produced mapping rows
        // before it edits the dialog.
        await config.WaitForAssertionAsync(() => Assert.NotEmpty(Rows(config)), TimeSpan.FromSeconds(10));
        var type = Get<ReportModel>(config, "_reportModel").Dialog.Single(d => d.Question.Trim() == "TYPE");
        type.Answer = "F";
        // The answer is set before the question is locked and the locks are applied, so F is the
        // value saved with the mapping.
        await Call(config, "setIsLocked", type.Question);
        await Call(config, "handleLockAnswers");
        await config.FindAll("button").First(b => b.TextContent.Trim() == "Save").ClickAsync(new());
        // The saved mapping file is added to written so DisposeAsync removes it after the test.
        written.Add(await StorePathAsync("Configuration/" + Get<ReportNode>(config, "selectedReport").FileName));

        await using var favourites = new PluginPageContext(fixture, "ADM");
        var list = favourites.RenderWithProviders<Report_Favorite>();
        // The favourites page loads its list asynchronously, so the test waits up to ten seconds
        // for the Postings entry.
        await list.WaitForAssertionAsync(() => Assert.Contains("Postings", list.Markup), TimeSpan.FromSeconds(10));
        await list.FindAll("tbody tr").Single(r => r.TextContent.Contains("Postings")).QuerySelector("button.mud-button-filled")!.ClickAsync(new());
        // Each recorded storeReportSettings call gives a key as its first argument and a value as
        // its second; these are what the favourites page hands on to the report page.
        var stored = favourites.JSInterop.Invocations["storeReportSettings"].ToDictionary(i => (string)i.Arguments[0]!, i => (string?)i.Arguments[1]);

        await using var report = new PluginPageContext(fixture, "ADM");
        // The report page reads its settings back through getStoredSetting; the token and every
        // captured key are answered from the values recorded above.
        report.JSInterop.Setup<string?>("getStoredSetting", "token").SetResult("host-token");
        foreach (var (key, value) in stored)
            report.JSInterop.Setup<string?>("getStoredSetting", key).SetResult(value);
        // The report page starts at the URI that the favourites page navigated to.
        report.Services.GetRequiredService<NavigationManager>().NavigateTo(favourites.Services.GetRequiredService<NavigationManager>().Uri);
        var shell = report.RenderWithProviders<ReportPage>();
        var page = shell.FindComponent<ReportPage>();
        await page.WaitForAssertionAsync(() => Assert.Contains(page.FindAll("label"), l => l.TextContent.Trim() == "TYPE"), TimeSpan.FromSeconds(10));
        var typeField = page.FindAll(".mud-input-control").First(f => f.QuerySelector("label")?.TextContent.Trim() == "TYPE").QuerySelector("input")!;
        // A locked answer is rendered as a read-only input that still shows the saved value.
        Assert.True(typeField.HasAttribute("readonly"));
        Assert.Equal("F", typeField.GetAttribute("value"));

        await page.FindAll("button").First(b => b.TextContent.Trim() == "Run report").ClickAsync(new());
        // The run must produce four table rows, and each of them must contain Previous year.
        await page.WaitForAssertionAsync(() => Assert.Equal(4, page.FindAll("tbody tr.mud-table-row").Count), TimeSpan.FromSeconds(10));
        Assert.All(page.FindAll("tbody tr.mud-table-row"), r => Assert.Contains("Previous year", r.TextContent));
    }
}
