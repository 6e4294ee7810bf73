/*
 * Renders the Report_Favorite page with bUnit in a PluginPageContext tied to the shared host;
 * Context puts a report registry and one mapping file into the user's store and stubs the
 * JavaScript calls the page makes while it starts. Page waits until the table has rows before
 * returning, so every assertion sees a finished start-up, and RowTexts, Listed and Row read the
 * rendered table back as text. Each test uses its own user id, so the per-user files
 * favorites_{userId}.json never collide. The tests cover start-up loading, grouping, search and
 * filter, favourites and their export, opening a report, help, update and version checks,
 * navigation and licences.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.Shared;
using Xunit;
using zalvoTro.Report;
using zalvoTro.Report.Models;
using zalvoTro.Report.Pages;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Services;

namespace zalvoTro.Plugins.Tests;

/// <summary>The favourites page (/report.favorite) through bUnit against the host's file store.</summary>
[Collection(nameof(HostCollection))]
public class FavoritePageTests(HostFixture host)
{
    /// <summary>
    /// Two registry keys with generator numbers 1 and 2; the number shows in group headers such as
    /// "1 - RPTGENRG01" and as an id prefix such as "1.KTL". Only 01-KTL.json gets a mapping file
    /// below.
    /// </summary>
    private const string Registry = """
        { "Reports": {
            "RG01": { "Generator": "1", "Files": [
                { "Id": "TRA", "FileName": "01-TRA.json", "Title": "Postings" },
                { "Id": "KTL", "FileName": "01-KTL.json", "Title": "Account list" } ] },
            "RG02": { "Generator": "2", "Files": [
                { "Id": "BAL", "FileName": "02-BAL.json", "Title": "Balance sheet", "Note": [ "Year end only" ] } ] } } }
        """;

    private PluginPageContext Context(string userId, bool storedTheme = true)
    {
        var ctx = new PluginPageContext(host, userId);
        ctx.Put("Configuration/report.xml", Registry);
        ctx.Put("Configuration/01-KTL.json", """
            { "Mapping": [ { "Cell": "1", "Row": 2, "Column": 3, "Text": "Account", "Format": "T", "Sum": true } ],
              "LockedDialogAnswers": { "ACCOUNT_FROM": { "Question": "ACCOUNT_FROM", "Answer": "3000" } },
              "DateFormatQuestions": [ "YEAR" ] }
            """);
        // checkStringPattern answers false for any arguments; getStoredSetting returns null when
        // storedTheme is false, so the page also starts with no stored theme.
        ctx.JSInterop.Setup<bool>("isCookieEnabled").SetResult(true);
        ctx.JSInterop.Setup<bool>("checkStringPattern", _ => true).SetResult(false);
        ctx.JSInterop.Setup<string>("getStoredSetting", "themeSettings").SetResult(storedTheme ? "{}" : null!);
        return ctx;
    }

    private static IRenderedComponent<Report_Favorite> Page(PluginPageContext ctx)
    {
        // RenderWithProviders wraps the page in provider components, so the page itself has to be
        // found with FindComponent.
        var cut = ctx.RenderWithProviders<Report_Favorite>();
        // started: the list is rendered once the start-up has run to its end
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindComponent<Report_Favorite>().FindAll("tbody tr")), TimeSpan.FromSeconds(10));
        return cut.FindComponent<Report_Favorite>();
    }

    private static List<string> RowTexts(IRenderedComponent<Report_Favorite> page) =>
        page.FindAll("tbody tr").Select(r => string.Join("|", r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()))).ToList();

    // the rows as "id|title" and "number - name" for the generator rows
    private static List<string> Listed(IRenderedComponent<Report_Favorite> page) => RowTexts(page).Select(r => r.Split("|Open")[0].TrimEnd('|')).ToList();

    /// <summary>
    /// Single throws unless exactly one row contains the title, which holds for each title in the
    /// registry.
    /// </summary>
    private static AngleSharp.Dom.IElement Row(IRenderedComponent<Report_Favorite> page, string title) =>
        page.FindAll("tbody tr").Single(r => r.TextContent.Contains(title));

    [Fact]
    public async Task StartEndsItsSessionAndLoadsCompanyInfoSettingsLanguageAndTheme()
    {
        await using var ctx = Context("FAVSTART");
        ctx.Put("Configuration/users/FAVSTART.json", """{ "Favorite": { "ShowGroupingReport": false, "GridStriped": false } }""");
        // The session count before start-up; the page must end the session it opens, so the count
        // is the same afterwards.
        var sessionsBefore = (await ctx.Plugin.ApiHttpClient.GetFromJsonAsync<List<SessionDto>>("api/Session"))!.Count;

        var page = Page(ctx);

        Assert.Equal("4711", ctx.Services.GetRequiredService<AppStateService>().Info!.License.Number);
        Assert.Equal(sessionsBefore, (await ctx.Plugin.ApiHttpClient.GetFromJsonAsync<List<SessionDto>>("api/Session"))!.Count);
        // the user's settings: no grouping rows, the generator number before each id
        Assert.Contains(RowTexts(page), r => r.StartsWith("1.KTL|Account list"));
        // GridStriped false in the user's file leaves no striped table.
        Assert.Empty(page.FindAll("table.mud-table-striped, .mud-table-striped"));
        Assert.Equal("Favourites", page.Find("h5").TextContent.Trim());
        // The first argument of each SetGeneratorVariable call is text containing the setting's
        // name; both the scheme and the override must be set, and the app scheme exactly once.
        var themes = ctx.JSInterop.Invocations["SetGeneratorVariable"].Select(i => (string)i.Arguments[0]!).ToList();
        Assert.Contains(themes, t => t.Contains("GeneratorColorScheme"));
        Assert.Contains(themes, t => t.Contains("GeneratorColorOverride"));
        Assert.Single(ctx.JSInterop.Invocations["setAppColorScheme"]);
    }

    [Fact]
    public async Task ListIsGroupedByGeneratorSearchableAndFilteredByGenerator()
    {
        await using var ctx = Context("FAVLIST");
        var page = Page(ctx);

        // KTL is listed before TRA, not in the registry's order TRA, KTL; each group starts with
        // its "number - name" row.
        Assert.Equal(["1 - RPTGENRG01", "KTL|Account list", "TRA|Postings", "2 - RPTGENRG02", "BAL|Balance sheet"], Listed(page));

        // "post" matches "Postings" regardless of case, and the group header stays above the
        // match.
        await page.Find("input.mud-input-root").InputAsync(new() { Value = "post" });
        page.WaitForAssertion(() => Assert.Equal(["1 - RPTGENRG01", "TRA|Postings"], Listed(page)));

        await page.Find("input.mud-input-root").InputAsync(new() { Value = "" });
        page.WaitForAssertion(() => Assert.Equal(5, Listed(page).Count));
        var select = page.FindComponent<MudSelect<string>>();
        // ValueChanged runs through InvokeAsync so the page handles it on the renderer's
        // dispatcher.
        await page.InvokeAsync(() => select.Instance.ValueChanged.InvokeAsync("2"));
        page.WaitForAssertion(() => Assert.Equal(["2 - RPTGENRG02", "BAL|Balance sheet"], Listed(page)));
    }

    [Fact]
    public async Task FavouritesAreAddedAndRemovedAndKeptPerUser()
    {
        await using (var ctx = Context("FAVADD"))
        {
            // The file is deleted so the user starts with no favourites.
            File.Delete(ctx.StoreFile("favorites_FAVADD.json"));
            var page = Page(ctx);
            await Row(page, "Postings").QuerySelector("button[title='Add to favourites']")!.ClickAsync(new());
            var saved = JsonSerializer.Deserialize<UserFavorites>(File.ReadAllText(ctx.StoreFile("favorites_FAVADD.json")))!;
            // The saved entry holds the registry key RG01, not the generator number "1".
            Assert.Equal(("RG01", "TRA", "01-TRA.json"), (saved.Reports[0].Generator, saved.Reports[0].Id, saved.Reports[0].FileName));
        }
        await using (var ctx = Context("FAVADD"))
        {
            // the user's favourites come back, and the list opens on them
            var page = Page(ctx);
            // With stored favourites, the list opens on those alone.
            Assert.Equal(["1 - RPTGENRG01", "TRA|Postings"], Listed(page));
            await Row(page, "Postings").QuerySelector("button[title='Remove from favourites']")!.ClickAsync(new());
            // Removing the last favourite leaves the file with an empty Reports list.
            Assert.Empty(JsonSerializer.Deserialize<UserFavorites>(File.ReadAllText(ctx.StoreFile("favorites_FAVADD.json")))!.Reports);
        }
        await using (var other = Context("FAVOTHER"))
        {
            File.Delete(other.StoreFile("favorites_FAVOTHER.json"));
            var page = Page(other);
            // Another user sees no favourites of FAVADD.
            Assert.Empty(page.FindAll("button[title='Remove from favourites']"));
        }
    }

    [Fact]
    public async Task FavouritesThatCannotBeReadAreReportedAndNotSavedOver()
    {
        await using var ctx = Context("FAVBAD");
        // cut off while it was written
        const string stored = """{ "UserId": "FAVBAD", "Reports": [ { "Generator": "RG01", "Id": "KTL", "FileName": "01-KTL.json" } """;
        ctx.Put("favorites_FAVBAD.json", stored);
        var page = Page(ctx);
        // The unreadable file is reported with an error snackbar.
        page.WaitForAssertion(() => Assert.Contains(ctx.Services.GetRequiredService<ISnackbar>().ShownSnackbars, s => s.Severity == Severity.Error));

        await Row(page, "Postings").QuerySelector("button[title='Add to favourites']")!.ClickAsync(new());

        // After a failed read, adding a favourite must leave the stored text unchanged byte for
        // byte.
        Assert.Equal(stored, File.ReadAllText(ctx.StoreFile("favorites_FAVBAD.json")));
    }

    [Fact]
    public async Task ExportDownloadsTheUsersFavourites()
    {
        await using var ctx = Context("FAVEXP");
        ctx.Put("favorites_FAVEXP.json", """{ "UserId": "FAVEXP", "Reports": [ { "Generator": "RG02", "Id": "BAL", "FileName": "02-BAL.json" } ] }""");
        var page = Page(ctx);

        await page.Find("button[title='Help']").ClickAsync(new());
        await page.FindAll("button").Single(b => b.TextContent.Contains("Export favourites")).ClickAsync(new());

        var download = Assert.Single(ctx.JSInterop.Invocations["dlFile"]);
        // dlFile receives the file's text as Base64; decoded as UTF-8 it must equal the stored
        // favourites file.
        Assert.Equal(File.ReadAllText(ctx.StoreFile("favorites_FAVEXP.json")), Encoding.UTF8.GetString(Convert.FromBase64String((string)download.Arguments[0]!)));
    }

    [Fact]
    public async Task OpenHandsTheMappedReportToTheReportPage()
    {
        await using var ctx = Context("FAVOPEN");
        var page = Page(ctx);

        await Row(page, "Account list").QuerySelector("button.mud-button-filled")!.ClickAsync(new());

        // Each storeReportSettings call passes a key and a value; ToDictionary throws if a key is
        // stored twice.
        var stored = ctx.JSInterop.Invocations["storeReportSettings"].ToDictionary(i => (string)i.Arguments[0]!, i => (string)i.Arguments[1]!);
        var report = JsonDocument.Parse(stored["reportCache"]).RootElement;
        // The id joins registry key and file id (RG01 + KTL), and the locked answer "3000", the
        // date questions and the mapping file name come from 01-KTL.json.
        Assert.Equal("RG01KTL", report.GetProperty("Id").GetString());
        Assert.Equal("01.KTL.RPTGENRG01", report.GetProperty("Name").GetString());
        Assert.Contains("\"3000\"", stored["lockedDialogAnswersCache"]);
        Assert.Equal("[\"YEAR\"]", stored["DateFormatQuestionsCache"]);
        Assert.Equal("01-KTL.json", stored["GarpDescCache"]);
        Assert.EndsWith("/report.main", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task HelpDrawerOpensAndCloses()
    {
        await using var ctx = Context("FAVHELP");
        var page = Page(ctx);
        Assert.Empty(page.FindAll(".mud-drawer--open"));

        await page.Find("button[title='Help']").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("How do favourites work?", page.Find(".mud-drawer--open").TextContent));

        await page.FindAll(".mud-drawer button").Single(b => b.TextContent.Trim() == "Close").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-drawer--open")));
    }

    [Fact]
    public async Task UpdateCheckShowsANewerVersion()
    {
        await using var ctx = Context("FAVUPD");
        // The stub answers any arguments. The test renders directly rather than through Page
        // because the snackbar lives in the providers, outside the page component.
        ctx.JSInterop.Setup<UpdateInfo>("checkForUpdates", _ => true)
            .SetResult(new UpdateInfo { version = "v99.1.0", downloadUrl = "http://127.0.0.1/update.zip", notes = "Faster lists" });
        var cut = ctx.RenderWithProviders<Report_Favorite>();

        cut.WaitForAssertion(() => Assert.Contains("99.1.0", cut.Find(".mud-snackbar").TextContent), TimeSpan.FromSeconds(10));
        Assert.Contains("Faster lists", cut.Find(".mud-snackbar").TextContent);
    }

    [Theory]
    [InlineData("1.0.0", false, null)]
    [InlineData("0.9", false, null)]
    [InlineData("1.0.1", true, null)]
    [InlineData("x", false, "x")]
    public async Task VersionCheckComparesTheManifestWithThePluginVersion(string latest, bool available, string? error)
    {
        await using var ctx = Context("FAVVER");
        // The plugin is at version 1.0.0, so "1.0.0" and "0.9" are not newer, "1.0.1" is, and "x"
        // cannot be parsed, which makes the check fail.
        ctx.JSInterop.Setup<UpdateInfo>("checkForUpdates", _ => true).SetResult(new UpdateInfo { version = latest });
        var page = Page(ctx);

        var result = await page.InvokeAsync(() => page.Instance.VersionCheck());

        Assert.Equal(available, result.IsUpdateAvailable);
        Assert.Equal(error is null, result.Success);
        if (error is null)
            Assert.Equal(new Version(1, 0, 0), result.CurrentVersion);
    }

    [Fact]
    public async Task BackAndLanguageRepickGoToRoutesThatExist()
    {
        await using var ctx = Context("FAVNAV");
        var page = Page(ctx);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        await page.FindAll("button").Single(b => b.TextContent.Contains("Back to the report")).ClickAsync(new());
        Assert.EndsWith("/report.main", navigation.Uri);
        await page.FindAll("button").Single(b => b.TextContent.Contains("Pick the language again")).ClickAsync(new());
        Assert.EndsWith("/report.repick", navigation.Uri);

        // Every route template declared in the page's assembly, so the repick button cannot lead
        // to a route that does not exist.
        var routes = typeof(Report_Favorite).Assembly.GetTypes()
            .SelectMany(t => t.GetCustomAttributes(typeof(RouteAttribute), false).Cast<RouteAttribute>()).Select(r => r.Template).ToList();
        Assert.Contains("/report.repick", routes);
    }

    [Fact]
    public async Task ALicenceKeyThatIsNotTheCompanysDisablesOpening()
    {
        await using var ctx = Context("FAVLIC");
        // A licence in the user's settings that is not the company's shows an error alert and
        // disables every open button.
        ctx.Put("Configuration/users/FAVLIC.json", """{ "License": "4A-7B-11-02-99" }""");
        var page = Page(ctx);

        Assert.NotEmpty(page.FindAll(".mud-alert-outlined-error"));
        Assert.All(page.FindAll("tbody button.mud-button-filled"), b => Assert.True(b.HasAttribute("disabled")));
    }

    [Theory]
    [InlineData("4711-5-2099-12-31-OtherPlugin")]
    [InlineData("4711-5-2000-01-01-zalvoTro.Plugins")]
    [InlineData("0815-5-2099-12-31-zalvoTro.Plugins")]
    [InlineData("4711-2099-12-31-zalvoTro.Plugins")]
    [InlineData("")]
    public async Task LicenceStringsFailOnProgramDateNumberOrForm(string licence)
    {
        await using var ctx = Context("FAVLICRULES", storedTheme: false);
        var page = Page(ctx);

        // Each case breaks one part against program "zalvoTro.Plugins" and number "4711": wrong
        // program, past date, other number, a missing segment, or empty.
        Assert.False(page.Instance.ValidateLicenseString(licence, "zalvoTro.Plugins", "4711"));
    }
}
