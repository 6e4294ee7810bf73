/*
 * Runs the PCD page end to end against the in-memory host. Each test opens the page with the
 * plug-in's registered services and waits for start-up. It then types amounts, picks balance types
 * and lookups, saves setup ranges or loads balances, reading values from the input beside each
 * label. Labels are matched by their shipped English texts from en-lang.json, so the helpers
 * follow the grid rows of the markup. Tests that need the load button use DemoPlugin, a copy of
 * the host whose LicenseNumber setting is DEMO. DisposeAsync disposes the context and any demo
 * host and deletes the saved setup file, so the next test starts without saved ranges.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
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

    /// <summary>
    /// Renders into the one shared context, so a second page opened in a test shares the first
    /// one's services.
    /// </summary>
    private IRenderedComponent<T> Render<T>() where T : IComponent => context.Render<T>();

    // A host whose ERP licence number is the code's demo number, so that the load button is open.
    private WebApplicationFactory<Program>? demoHost;

    /// <summary>
    /// Nothing to set up, since the context is created with the instance.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        // The context is disposed first, then the demo host if DemoPlugin made one, and the setup
        // file last.
        await context.DisposeAsync();
        if (demoHost is not null)
            await demoHost.DisposeAsync();
        File.Delete(await StorePathAsync(MemoFile));
    }

    [Fact]
    public async Task OpensFromTheMenuEntryAndStartsWithSessionLanguageSettingsAndDefaultYear()
    {
        // The registration has exactly one menu entry, and it points at the page's route template.
        var entry = Assert.Single(new Registration().NavMenuItems);
        Assert.Equal(entry.Page, typeof(PcdPage).GetCustomAttribute<RouteAttribute>()!.Template);

        var api = fixture.Plugin();
        // Counts host sessions beforehand, so the later count shows that start-up opened at least
        // one.
        var sessionsBefore = (await api.ApiHttpClient.GetFromJsonAsync<List<SessionDto>>("/api/Session"))!.Count;

        var page = Open(api);

        await WaitForStartUp(page);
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
        // Exactly one header action button shows: the setup button that WaitForStartUp waits for.
        Assert.Single(page.FindAll(".mud-card-header-actions button"));
    }

    [Fact]
    public async Task PicksTheBalanceTypeAndFillsTheFormWithItsAmounts()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        await page.FindAll("input[type=radio]")[2].ClickAsync(new()); // budget

        // Picking a type refills the form (budget revenue is 0 here), and the radio then stays
        // checked.
        await page.WaitForAssertionAsync(() => Assert.Equal("0", Value(page, "Revenue")));
        Assert.True(page.FindAll("input[type=radio]")[2].HasAttribute("checked"));
    }

    /// <summary>The totals' rules: what each computed line adds up, as the setup-mode formula captions list them.</summary>
    [Fact]
    public async Task ComputedTotalsFollowTheEditedAmounts()
    {
        var page = Open(fixture.Plugin());
        await WaitForStartUp(page);

        // Worked totals: assets 100+200+300+400+500 = 1500. Revenue 10000 less 4000, 3000, 1000
        // and 500 leaves 1500, net financial -200 gives 1300, and other -300 gives 1000.
        // Liabilities 50+60+70+80 = 260, plus the 1000 result, gives 1260.
        var amounts = new Dictionary<string, int>
        {
            ["LiquidFounds"] = 100, ["Receivables"] = 200, ["Stocks"] = 300, ["OngoingWork"] = 400, ["FixedAssets"] = 500,
            ["Revenue"] = 10000, ["CostsOfGoods"] = 4000, ["PersonnelCosts"] = 3000, ["OtherExpenses"] = 1000, ["Depreciation"] = 500,
            ["NetFinancial"] = -200, ["Other"] = -300,
            ["CurrentLiabilities"] = 50, ["LongtermLiabilities"] = 60, ["UntaxedReserves"] = 70, ["Equity"] = 80,
        };
        foreach (var (line, amount) in amounts)
            await Type(page, line, amount.ToString());

        // Computed totals are compared in Number's grouped form, while typed inputs are compared
        // raw.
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

        // The header button switches to setup mode, where each line's input holds its account
        // range instead of an amount.
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("1900-1999", Value(page, "LiquidFounds")));
        // A computed line shows its formula caption: the texts of its five asset lines joined by
        // commas.
        Assert.Equal(string.Join(", ", new[] { "LiquidFounds", "Receivables", "Stocks", "OngoingWork", "FixedAssets" }.Select(k => Texts[k])), Value(page, "TotalAssets"));
        // Ranges are separated by a vertical bar, and a computed line's caption can be free text.
        await Type(page, "LiquidFounds", "1910-1919|1930-1939");
        await Type(page, "TotalAssets", "Sum of the five asset lines");
        // Update saves the setup and returns to amounts mode, where LiquidFounds is blank again.
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("", Value(page, "LiquidFounds") ?? ""));

        // A second page reads the saved setup, which shows the save reached the host's store.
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

        // On the fixture's own host the licence check fails: the validation text shows and the
        // load button is disabled.
        Assert.Contains(Texts["_validationFail"], page.Markup);
        Assert.True(LoadButton(page)!.HasAttribute("disabled"));

        // A key that is no key (not hex, not a licence) changes nothing.
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Contains(Texts["Plugin PCD Management"], page.Markup));
        // The management view's last input takes the key.
        await page.FindAll("input").Last().ChangeAsync("not-a-key");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.True(LoadButton(page)!.HasAttribute("disabled")));
        Assert.Contains(Texts["_validationFail"], page.Markup);
    }

    [Fact]
    public async Task LookupsListTheErpsDimensionsAndPutThePickedOneInTheSelector()
    {
        // The demo host's licence number opens the load button and the dimension lookups.
        var page = Open(DemoPlugin());
        await WaitForStartUp(page);

        // The pencil beside a line lists that dimension's values as buttons after an h6; picking
        // one puts its code, the text before the space, in the selector and closes the list.
        await PencilOf(page, "Costcenter").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal(["100 Sales", "200 Administration", "300 Warehouse"], Dimensions(page)));
        Assert.Contains(Texts["Costcenters"], page.Markup);
        await page.FindAll("button").Single(b => b.TextContent == "200 Administration").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("200", Value(page, "Costcenter")));
        Assert.Empty(Dimensions(page));

        await PencilOf(page, "Project").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal(["10 Web shop", "20 Store"], Dimensions(page)));
        await PencilOf(page, "Extra").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal(["EX1 Export", "EX2 Domestic"], Dimensions(page)));
        await page.FindAll("button").Single(b => b.TextContent == "EX2 Domestic").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("EX2", Value(page, "Extra")));
    }

    [Fact]
    public async Task LoadsTheErpsBalancesForTheChosenYearPeriodAndDimensionsAndEachBalanceType()
    {
        var page = Open(DemoPlugin());
        await WaitForStartUp(page);
        // Picks year code 6; the year select holds one-digit codes, as the default-year check
        // shows.
        await Select(page, 0, "6");

        await LoadButton(page)!.ClickAsync(new());
        // Loads take longer, so these waits allow ten seconds; plain amounts are compared without
        // separators and the computed Results with them.
        await page.WaitForAssertionAsync(() => Assert.Equal("170000", Value(page, "Revenue")), TimeSpan.FromSeconds(10));
        Assert.Equal("149500", Value(page, "LiquidFounds"));   // 1930: opening balance and three periods
        Assert.Equal("100000", Value(page, "CostsOfGoods"));
        Assert.Equal(Number(17570), Value(page, "Results"));

        // Up to period 2, cost centre 100 only.
        await Select(page, 1, "2");
        // The typed cost centre restricts the next load to centre 100, which has no cost of goods.
        await Type(page, "Costcenter", "100");
        await LoadButton(page)!.ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("112000", Value(page, "Revenue")), TimeSpan.FromSeconds(10));
        Assert.Equal("15000", Value(page, "PersonnelCosts"));
        Assert.Equal("0", Value(page, "CostsOfGoods"));

        // The other balance types from the same load: previous year, budget, forecast, accrual.
        var expected = new[] { ("97000", "0"), ("110000", "0"), ("112000", "0"), ("0", "0") };
        // Radio index type pairs with expected[type - 1]; commas are stripped from revenue before
        // comparing, so its formatting does not matter.
        for (var type = 1; type <= 4; type++)
        {
            await page.FindAll("input[type=radio]")[type].ClickAsync(new());
            var (revenue, costs) = expected[type - 1];
            await page.WaitForAssertionAsync(() => Assert.Equal(revenue, Value(page, "Revenue").Replace(",", "")));
            Assert.Equal(costs, Value(page, "CostsOfGoods"));
        }

        // Another fiscal year: last year's postings.
        await Type(page, "Costcenter", "");
        // The cost centre is cleared first, then year code 5 and period 0 are picked and the
        // this-year radio checked before loading again.
        await Select(page, 0, "5");
        await Select(page, 1, "0");
        await page.FindAll("input[type=radio]")[0].ClickAsync(new());
        await LoadButton(page)!.ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("97000", Value(page, "Revenue")), TimeSpan.FromSeconds(10));
        Assert.Equal("27000", Value(page, "CostsOfGoods"));
    }

    /// <summary>The sign of each line: every line reads the same account (1930, a debit balance of 149 500).</summary>
    [Fact]
    public async Task EachLineTakesTheErpBalanceWithItsSign()
    {
        // Every line's range is set to the single account 1930, so each line reads the same
        // balance: debit lines show it positive and credit lines negated.
        var debitLines = new[] { "LiquidFounds", "Receivables", "Stocks", "OngoingWork", "FixedAssets", "CostsOfGoods", "PersonnelCosts", "OtherExpenses", "Depreciation" };
        var creditLines = new[] { "Revenue", "NetFinancial", "Other", "CurrentLiabilities", "LongtermLiabilities", "UntaxedReserves", "Equity" };
        var page = Open(DemoPlugin());
        await WaitForStartUp(page);
        await Select(page, 0, "6");
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("1900-1999", Value(page, "LiquidFounds")));
        foreach (var line in debitLines.Concat(creditLines))
            await Type(page, line, "1930-1930");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());

        await LoadButton(page)!.ClickAsync(new());

        // Loads over every line take longer, so this wait allows fifteen seconds.
        await page.WaitForAssertionAsync(() => Assert.Equal("-149500", Value(page, "Equity")), TimeSpan.FromSeconds(15));
        Assert.All(debitLines, line => Assert.Equal("149500", Value(page, line)));
        Assert.All(creditLines, line => Assert.Equal("-149500", Value(page, line)));

        // A line whose range was cleared holds no accounts.
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("1930-1930", Value(page, "Stocks")));
        // Clearing Stocks' range makes it read 0 after the next load, while Equity still reads the
        // account.
        await Type(page, "Stocks", "");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());
        await LoadButton(page)!.ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Equal("-149500", Value(page, "Equity")), TimeSpan.FromSeconds(15));
        Assert.Equal("0", Value(page, "Stocks"));

        // A saved setup whose line has no range at all (null) loads nothing for that line, and the other lines all the same.
        await WriteStoreFileAsync(MemoFile, """{"Revenue": null, "Equity": "1930-1930"}""");
        // The new page reads the written file at start-up: Equity keeps its range, while Revenue,
        // being null, loads 0.
        var saved = Open(DemoPlugin());
        await WaitForStartUp(saved);
        await Select(saved, 0, "6");
        await LoadButton(saved)!.ClickAsync(new());
        await saved.WaitForAssertionAsync(() => Assert.Equal("-149500", Value(saved, "Equity")), TimeSpan.FromSeconds(15));
        Assert.Equal("0", Value(saved, "Revenue"));
    }

    [Fact]
    public async Task DrillDownListsThePostingsBehindALineWithPagingAndQuickFilter()
    {
        var page = Open(DemoPlugin());
        await WaitForStartUp(page);
        await Select(page, 0, "6");
        // Revenue over every account: the year's twenty postings of type "this year".
        await page.Find(".mud-card-header-actions button").ClickAsync(new());
        // Revenue's default range 3000-3999 is widened to every account before the drill-down
        // opens.
        await page.WaitForAssertionAsync(() => Assert.Equal("3000-3999", Value(page, "Revenue")));
        await Type(page, "Revenue", "1000-9999");
        await page.FindAll("button").Single(b => b.TextContent.Contains("Update")).ClickAsync(new());

        // The pencil beside Revenue opens the drill-down table of its postings, ten per page.
        await PencilOf(page, "Revenue").ClickAsync(new());

        // The pager reads first-last / total, so 1-10 / 20 is the first of two pages.
        await page.WaitForAssertionAsync(() => Assert.Contains("1-10 / 20", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Equal(10, page.FindAll(".mud-table-body tr").Count);
        Assert.Contains("Accounts, 1000-9999", page.Markup);
        await page.Find("button[aria-label='Next page']").ClickAsync(new());
        await page.WaitForAssertionAsync(() => Assert.Contains("11-20 / 20", page.Markup));

        // The toolbar's quick filter narrows the rows to the three postings on account 3010.
        await page.Find(".mud-table-toolbar input").InputAsync("Sales of goods");
        await page.WaitForAssertionAsync(() => Assert.Equal(3, page.FindAll(".mud-table-body tr").Count));
        var sales = page.FindAll(".mud-table-body tr").Select(r => r.QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray()).ToList();
        Assert.All(sales, cells => Assert.Equal("3010", cells[0]));
        Assert.Equal(["50 000", "62 000", "58 000"], sales.Select(cells => cells[4]));   // revenue: credits turned positive
    }

    // The page with the plug-in's registered services and MudBlazor, as the host sets it up.
    private IRenderedComponent<PcdPage> Open(IAppPluginService api)
    {
        // Services are registered only on the first Open; a later Open in the same test reuses
        // them, so the api passed then is not used.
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

    private IAppPluginService DemoPlugin()
    {
        // WithWebHostBuilder makes a new host from the fixture with LicenseNumber set to DEMO, and
        // it is kept in demoHost so DisposeAsync can dispose it.
        demoHost = fixture.WithWebHostBuilder(builder => builder.UseSetting("LicenseNumber", "DEMO"));
        return new DemoPluginService(demoHost.CreateClient(), "001", "ADM");
    }

    private sealed record DemoPluginService(HttpClient ApiHttpClient, string CompanyId, string UserId) : IAppPluginService;

    /// <summary>
    /// The setup file's path within the plug-in's folder of the store; tests write it directly and
    /// DisposeAsync deletes it.
    /// </summary>
    private const string MemoFile = "Configuration/pcd.json";

    // Year (0) or period (1), as the select hands a picked item to the page.
    private static Task Select(IRenderedComponent<PcdPage> page, int select, string value) =>
        page.InvokeAsync(() => page.FindComponents<MudSelect<string>>()[select].Instance.ValueChanged.InvokeAsync(value));

    /// <summary>
    /// Takes the last grid holding a p with the line's text (or the line name itself when Texts has
    /// no entry) and returns its first button.
    /// </summary>
    private static IElement PencilOf(IRenderedComponent<PcdPage> page, string line) =>
        page.FindAll(".mud-grid").Last(g => g.QuerySelectorAll("p").Any(p => p.TextContent.Trim() == Texts.GetValueOrDefault(line, line))).QuerySelector("button")!;

    /// <summary>
    /// Lookup values are buttons that follow an h6, so an empty array means the list is closed.
    /// </summary>
    private static string[] Dimensions(IRenderedComponent<PcdPage> page) =>
        page.FindAll("h6 ~ button").Select(b => b.TextContent.Trim()).ToArray();

    // The start-up's last step shows the administrator's setup button.
    private static Task WaitForStartUp(IRenderedComponent<PcdPage> page) =>
        page.WaitForAssertionAsync(() => Assert.Single(page.FindAll(".mud-card-header-actions button")), TimeSpan.FromSeconds(10));

    /// <summary>
    /// Asks AppHelper for PluginPath after InitializeAndSetPath, then joins the store, that path
    /// and the name.
    /// </summary>
    private async Task<string> StorePathAsync(string name)
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        return Path.Combine(fixture.FileStore, helper.PluginPath, name);
    }

    private async Task<string> WriteStoreFileAsync(string name, string text)
    {
        var file = await StorePathAsync(name);
        // Creates the folder first, since the store may not hold it yet.
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        await File.WriteAllTextAsync(file, text);
        return file;
    }

    /// <summary>
    /// N0 gives group separators and no decimals in the current culture, the form the computed
    /// totals are displayed in.
    /// </summary>
    private static string Number(int value) => value.ToString("N0");

    // The shipped English texts of the labels.
    private static readonly Dictionary<string, string> Texts = JsonSerializer.Deserialize<Dictionary<string, string>>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "package", "i18n", "en-lang.json")))!;

    // The input on the row whose label is this line's text (the innermost grid that holds the label).
    private static IElement Input(IRenderedComponent<PcdPage> page, string line) =>
        page.FindAll(".mud-grid").Last(g => g.QuerySelectorAll("p, h6").Any(p => p.TextContent.Trim() == Texts.GetValueOrDefault(line, line))).QuerySelector("input")!;

    /// <summary>
    /// Reads the value attribute the page last rendered, which is null when absent; hence the ?? ""
    /// in some checks.
    /// </summary>
    private static string? Value(IRenderedComponent<PcdPage> page, string line) => Input(page, line).GetAttribute("value");

    /// <summary>
    /// Sends input and then change with the same value, as typing and leaving the field would, so
    /// handlers bound to either event run.
    /// </summary>
    private static async Task Type(IRenderedComponent<PcdPage> page, string line, string value)
    {
        await Input(page, line).InputAsync(value);
        await Input(page, line).ChangeAsync(value);
    }

    /// <summary>
    /// The load button is found by its licence label text and is null when it is not rendered.
    /// </summary>
    private static IElement? LoadButton(IRenderedComponent<PcdPage> page) =>
        page.FindAll("button").FirstOrDefault(b => b.TextContent.Contains(Texts["PCD Client License"]));
}
