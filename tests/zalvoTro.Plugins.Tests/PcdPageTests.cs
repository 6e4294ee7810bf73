using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.DrararoPCD;
using Plugin.Shared;
using Xunit;
using zalvoTro.PCD.Pages;
using zalvoTro.PCD.Resources.Helper;

namespace zalvoTro.Plugins.Tests;

/// <summary>The PCD page as a user runs it: opened with the plug-in's own services, against the in-memory host.</summary>
[Collection(nameof(HostCollection))]
public class PcdPageTests(HostFixture fixture) : IAsyncLifetime
{
    // MudBlazor's services are only disposed asynchronously, which xunit 2 does through IAsyncLifetime.
    private readonly BunitContext context = new();

    private BunitServiceProvider Services => context.Services;

    private BunitJSInterop JSInterop => context.JSInterop;

    private IRenderedComponent<T> Render<T>() where T : IComponent => context.Render<T>();

    public Task InitializeAsync() => Task.CompletedTask;

    public Task DisposeAsync() => context.DisposeAsync().AsTask();

    [Fact]
    public async Task OpensFromTheMenuEntryAndStartsWithSessionLanguageSettingsAndDefaultYear()
    {
        var entry = Assert.Single(new Registration().NavMenuItems);
        Assert.Equal(entry.Page, typeof(PcdPage).GetCustomAttribute<RouteAttribute>()!.Template);

        var api = fixture.Plugin();
        var sessionsBefore = (await api.ApiHttpClient.GetFromJsonAsync<List<SessionDto>>("/api/Session"))!.Count;
        var language = await WriteStoreFileAsync("i18n/en-lang.json", """{ "LiquidFounds": "Liquid funds", "Profit": "Profit for the year" }""");

        var page = Open(api);

        await WaitForStartUp(page);
        File.Delete(language);
        Assert.Contains("Liquid funds", page.Markup);
        Assert.Contains("Profit for the year", page.Markup);
        var sessionsAfter = (await api.ApiHttpClient.GetFromJsonAsync<List<SessionDto>>("/api/Session"))!.Count;
        Assert.True(sessionsAfter > sessionsBefore);
        // Default year: this year, by its one-digit code; period: all.
        Assert.Equal((DateTime.Now.Year % 10).ToString(), page.FindComponents<MudSelect<string>>()[0].Instance.Value);
        Assert.Equal("0", page.FindComponents<MudSelect<string>>()[1].Instance.Value);
        // Amounts mode: a blank form, the load button, the administrator's setup button.
        Assert.Equal("", Value(page, "Revenue") ?? "");
        Assert.NotNull(LoadButton(page));
        Assert.Single(page.FindAll(".mud-card-header-actions button"));
    }

    [Fact]
    public async Task PicksTheBalanceTypeAndFillsTheFormWithItsAmounts()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        await page.FindAll("input[type=radio]")[2].ClickAsync(new()); // budget

        await page.WaitForAssertionAsync(() => Assert.Equal("0", Value(page, "Revenue")));
        Assert.True(page.FindAll("input[type=radio]")[2].HasAttribute("checked"));
    }

    /// <summary>The totals' rules: what each computed line adds up, as the setup-mode formula captions list them.</summary>
    [Fact]
    public async Task ComputedTotalsFollowTheEditedAmounts()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        var amounts = new Dictionary<string, int>
        {
            ["LiquidFounds"] = 100, ["Receivables"] = 200, ["Stocks"] = 300, ["OngoingWork"] = 400, ["FixedAssets"] = 500,
            ["Revenue"] = 10000, ["CostsOfGoods"] = 4000, ["PersonnelCosts"] = 3000, ["OtherExpenses"] = 1000, ["Depreciation"] = 500,
            ["NetFinancial"] = -200, ["Other"] = -300,
            ["CurrentLiabilities"] = 50, ["LongtermLiabilities"] = 60, ["UntaxedReserves"] = 70, ["Equity"] = 80,
        };
        foreach (var (line, amount) in amounts)
            await Type(page, line, amount.ToString());

        await page.WaitForAssertionAsync(() => Assert.Equal(Number(1500), Value(page, "TotalAssets")));
        Assert.Equal(Number(1500), Value(page, "ResultsBeforeNetFinancial"));   // revenue less the four cost lines
        Assert.Equal(Number(1300), Value(page, "ResultsAfterNetFinancial"));    // plus net financial items
        Assert.Equal(Number(1000), Value(page, "Results"));                     // plus other items
        Assert.Equal(Number(1000), Value(page, "ResultsForYear"));
        Assert.Equal(Number(1260), Value(page, "LiabilitesAndEquity"));         // four lines plus the result for the year
        Assert.Equal(Number(1000), Value(page, "Profit"));
    }

    [Fact]
    public async Task SetupModeSavesAccountRangesAndCaptionsThatLoadAgainNextTime()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("1900-1999", Value(page, "LiquidFounds")));
        Assert.Equal("LiquidFounds, Receivables, Stocks, OngoingWork, FixedAssets", Value(page, "TotalAssets"));
        await Type(page, "LiquidFounds", "1910-1919|1930-1939");
        await Type(page, "TotalAssets", "Sum of the five asset lines");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("", Value(page, "LiquidFounds") ?? ""));

        var again = Open(fixture.Plugin());
        await WaitForStartUp(again);
        await again.Find(".mud-card-header-actions button").ClickAsync(new());
        await again.WaitForAssertionAsync(() => Assert.Equal("1910-1919|1930-1939", Value(again, "LiquidFounds")));
        Assert.Equal("Sum of the five asset lines", Value(again, "TotalAssets"));
    }

    [Fact]
    public async Task TheHostsLicenceNumberWithoutAKeyLeavesTheLoadButtonLocked()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        Assert.Contains("_validationFail", page.Markup);
        Assert.True(LoadButton(page)!.HasAttribute("disabled"));

        // A key that is no key (not hex, not a licence) changes nothing.
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Contains("Plugin PCD Management", page.Markup));
        await page.FindAll("input").Last().ChangeAsync("not-a-key");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.True(LoadButton(page)!.HasAttribute("disabled")));
        Assert.Contains("_validationFail", page.Markup);
    }

    // The page with the plug-in's registered services and MudBlazor, as the host sets it up.
    private IRenderedComponent<PcdPage> Open(IAppPluginService api)
    {
        if (!Services.Any(d => d.ServiceType == typeof(IAppPluginService)))
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddMudServices();
            Services.AddSingleton(api);
            new Registration().RegisterServices(Services);
            Render<MudPopoverProvider>();
        }
        return Render<PcdPage>();
    }

    // The start-up's last step shows the administrator's setup button.
    private static Task WaitForStartUp(IRenderedComponent<PcdPage> page) =>
        page.WaitForAssertionAsync(() => Assert.Single(page.FindAll(".mud-card-header-actions button")), TimeSpan.FromSeconds(10));

    private async Task<string> WriteStoreFileAsync(string name, string text)
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        var file = Path.Combine(fixture.FileStore, helper.PluginPath, name);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        await File.WriteAllTextAsync(file, text);
        return file;
    }

    private static string Number(int value) => value.ToString("N0");

    // The input on the row whose label is this line's key (the innermost grid that holds the label).
    private static IElement Input(IRenderedComponent<PcdPage> page, string line) =>
        page.FindAll(".mud-grid").Last(g => g.QuerySelectorAll("p, h6").Any(p => p.TextContent.Trim() == line)).QuerySelector("input")!;

    private static string? Value(IRenderedComponent<PcdPage> page, string line) => Input(page, line).GetAttribute("value");

    private static async Task Type(IRenderedComponent<PcdPage> page, string line, string value)
    {
        await Input(page, line).InputAsync(value);
        await Input(page, line).ChangeAsync(value);
    }

    private static IElement? LoadButton(IRenderedComponent<PcdPage> page) =>
        page.FindAll("button").FirstOrDefault(b => b.TextContent.Contains("PCD Client License"));
}
