/*
 * Drives the picking export page with bUnit, either against the shared in-memory host's picking
 * API or against QueryApi, a handler that answers every request with a fixed summary and records
 * the paths asked. Each context registers the plug-in service, the toast and API clients and an
 * in-memory configuration, and marks the renderer as interactive. The tests wait for the summary
 * rows, then sort, filter, hide columns or reload, and check the rows, job numbers, written files
 * and sent requests. The second class renders the test-report generator on a temp copy of the
 * sample project, with the desktop bridge's JS call stubbed per API name.
 */
using System.Text.Json;
using Bunit;
using DrararoSASI.Shared.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Xunit;
using zalvoTro.Report;
using zalvoTro.Report.Pages;

namespace zalvoTro.Plugins.Tests;

/// <summary>The picking export (issue 9) against the host stand-in's picking API and the ERP stand-in's orders.</summary>
[Collection(nameof(HostCollection))]
public class OtherReportComponentsTests2(HostFixture host)
{
    /// <summary>
    /// When api is given it replaces the host's plug-in service, which is how the QueryApi tests
    /// point the page at their fixed response.
    /// </summary>
    private BunitContext NewContext(Plugin.Shared.IAppPluginService? api = null)
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        ctx.Services.AddSingleton(api ?? host.Plugin());
        ctx.Services.AddScoped<ToastService>();
        ctx.Services.AddScoped<ApiClient>();
        // The tests expect rows to appear without any click, so AutoLoadApiOnLoad is true;
        // StockSummaryColumns is a JSON array holding the soldto column id.
        ctx.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PluginSettings:Report:AutoLoadApiOnLoad"] = "true",
            ["PluginSettings:Report:ApiBaseUrl"] = "",
            ["PluginSettings:Report:StockSummaryColumns"] = "[\"soldto\"]",
        }).Build());
        // Declares interactive server rendering, so components that read RendererInfo behave as in
        // a live circuit.
        ctx.Renderer.SetRendererInfo(new RendererInfo("Server", isInteractive: true));
        return ctx;
    }

    /// <summary>
    /// Waits up to ten seconds for exactly this many body rows in the tab panel, so the same helper
    /// serves the first load and a reload after filtering; it returns the page for chaining.
    /// </summary>
    private static IRenderedComponent<PickingExport> WaitForRows(IRenderedComponent<PickingExport> page, int rows)
    {
        page.WaitForAssertion(() => Assert.Equal(rows, page.FindAll(".mud-tabs tbody tr").Count), TimeSpan.FromSeconds(10));
        return page;
    }

    [Fact]
    public async Task PickingExportTurnsTheSortedSummaryIntoOneJobPerCustomerAndSendsAJobToThePickingApi()
    {
        await using var ctx = NewContext();
        ctx.Render<MudPopoverProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 4);
        // Before any sort no cell starts with JOB, so job numbers only appear once the summary is
        // sorted.
        Assert.DoesNotContain(page.FindAll("td"), td => td.TextContent.StartsWith("JOB"));

        // Sorting by sold-to groups the four rows into three customers, 1001 twice, so three jobs
        // follow, numbered from JOB00001.
        await page.InvokeAsync(() => page.FindAll("th").First(th => th.TextContent.Contains("Sold to")).QuerySelector("button[title=Sort]")!.Click());
        page.WaitForAssertion(() => Assert.Equal(["JOB00001", "JOB00002", "JOB00003"],
            page.FindAll("td").Select(td => td.TextContent).Where(t => t.StartsWith("JOB"))));
        await page.InvokeAsync(() => page.FindAll("tr").First(tr => tr.TextContent.Contains("JOB00001")).QuerySelector("button")!.Click());

        var file = Path.Combine(host.FileStore, "picking", "JOB00001.json");
        page.WaitForAssertion(() => Assert.True(File.Exists(file)), TimeSpan.FromSeconds(5));
        using var job = JsonDocument.Parse(await File.ReadAllTextAsync(file));
        Assert.Equal(1001, job.RootElement.GetProperty("soldToAddress").GetInt32());
        // Customer 1001's two orders: 4 chairs and a table, then 2 lamps.
        Assert.Equal("""{"CHAIR-01":4,"LAMP-02":2,"TABLE-01":1}""", job.RootElement.GetProperty("quantityList").GetRawText());
    }

    [Fact]
    public async Task PickingExportSortIconReSortsTheShownRowsAscendingThenDescending()
    {
        await using var ctx = NewContext();
        ctx.Render<MudPopoverProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 4);
        // Looks up the sold-to column index on every call, so the helper still reads the right
        // cell if the header order changes after a re-render.
        int[] SoldTo()
        {
            var column = page.FindAll(".mud-tabs th").ToList().FindIndex(th => th.TextContent.Contains("Sold to"));
            return [.. page.FindAll(".mud-tabs tbody tr").Select(tr => int.Parse(tr.Children[column].TextContent))];
        }
        // The sort icon is the header's button titled Sort; the first click sorts ascending and
        // the second descending.
        Task ClickSortIcon() => page.InvokeAsync(() => page.FindAll("th").First(th => th.TextContent.Contains("Sold to")).QuerySelector("button[title=Sort]")!.Click());
        Assert.Equal([1001, 1002, 1001, 1003], SoldTo());   // the API's order

        await ClickSortIcon();
        // Ascending puts both 1001 rows ahead of 1002 and 1003.
        page.WaitForAssertion(() => Assert.Equal([1001, 1001, 1002, 1003], SoldTo()));
        await ClickSortIcon();
        page.WaitForAssertion(() => Assert.Equal([1003, 1002, 1001, 1001], SoldTo()));
    }

    [Fact]
    public async Task PickingExportAsksTheApiForTheDueRangeOfTheFilterDialogAndHidesColumnsOfTheColumnDialog()
    {
        await using var ctx = NewContext();
        ctx.Render<MudPopoverProvider>();
        var dialogs = ctx.Render<MudDialogProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 4);

        // The Filter dialog has two inputs, taken as the start and end of the due range.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Filter")).Click());
        dialogs.WaitForAssertion(() => Assert.Equal(2, dialogs.FindAll(".mud-dialog input").Count));
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog input")[0].Change("2026-01-13"));
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog input")[1].Change("2026-01-31"));
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog button").First(b => b.TextContent.Contains("OK")).Click());
        // After OK the page queries again with that range; two of the four rows remain, and the
        // page shows the range it used.
        WaitForRows(page, 2);
        Assert.Contains("Due 2026-01-13 to 2026-01-31", page.Markup);

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Columns")).Click());
        // The Columns dialog has one row per column with a checkbox; unchecking the LAMP-02 row
        // and confirming drops that header while CHAIR-01 stays.
        dialogs.WaitForAssertion(() => Assert.Contains(dialogs.FindAll(".mud-dialog tr"), tr => tr.TextContent.Contains("LAMP-02")));
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog tr").First(tr => tr.TextContent.Contains("LAMP-02")).QuerySelector("input")!.Change(false));
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog button").First(b => b.TextContent.Contains("OK")).Click());
        page.WaitForAssertion(() => Assert.DoesNotContain(page.FindAll(".mud-tabs th"), th => th.TextContent.Contains("LAMP-02")));
        Assert.Contains(page.FindAll(".mud-tabs th"), th => th.TextContent.Contains("CHAIR-01"));
    }

    [Fact]
    public async Task PickingJobsFollowTheSortColumnsInTheirPriorityOrder()
    {
        await using var ctx = NewContext();
        ctx.Render<MudPopoverProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 4);
        // Columns are sorted in the order their icons were first clicked, so sold-to stays the
        // primary key and the two chair clicks only set its secondary direction.
        Task ClickSortIcon(string column) => page.InvokeAsync(() => page.FindAll(".mud-tabs th").First(th => th.TextContent.Contains(column)).QuerySelector("button[title=Sort]")!.Click());

        // sold-to ascending first, then the chairs descending
        await ClickSortIcon("Sold to");
        await ClickSortIcon("CHAIR-01");
        await ClickSortIcon("CHAIR-01");

        // The third cell of each job row is taken as sold-to; with sold-to primary, the jobs stay
        // in customer order whatever the chair sort does.
        page.WaitForAssertion(() => Assert.Equal(["1001", "1002", "1003"],
            page.FindAll("tr").Where(tr => tr.TextContent.Contains("JOB0")).Select(tr => tr.Children[2].TextContent)));
    }

    // A query API of three orders, the second without a ship-via, and a quantity column of the stage "picked"; it keeps
    // the addresses it was asked.
    private sealed class QueryApi : HttpMessageHandler, Plugin.Shared.IAppPluginService
    {
        /// <summary>
        /// The path and query of each request, unescaped, in the order sent; the reload test reads
        /// the last one.
        /// </summary>
        public List<string> Asked { get; } = [];
        /// <summary>
        /// Builds a new client on every read, all sharing this handler; disposeHandler is false, so
        /// disposing a client leaves the handler usable.
        /// </summary>
        public HttpClient ApiHttpClient => new(this, false) { BaseAddress = new Uri("http://localhost/") };
        public string CompanyId => "001";
        public string UserId => "ADM";

        /// <summary>
        /// Records the request before answering, so tests can check the query even though the
        /// response body never depends on it.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Asked.Add(Uri.UnescapeDataString(request.RequestUri!.PathAndQuery));
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent("""
                { "columns": [
                    { "id": "soldto", "name": "Sold to", "format": "sold", "group": "Order", "sortable": true },
                    { "id": "shipdate", "name": "Ship date", "format": "date", "group": "Order" },
                    { "id": "shipvia", "name": "Ship via", "format": "text", "group": "Order" },
                    { "id": "CHAIR-01", "name": "CHAIR-01", "format": "qty", "group": "WorkFlow", "sortable": true, "defaultValue": "picked" } ],
                  "rows": [
                    { "soldto": 1001, "shipdate": "2026-01-12", "shipvia": "Post", "CHAIR-01": 4 },
                    { "soldto": 1002, "shipdate": "2026-01-14", "shipvia": null, "CHAIR-01": 2 },
                    { "soldto": 1003, "shipdate": "2026-01-20", "shipvia": "Post", "CHAIR-01": 1 } ] }
                """) });
        }
    }

    [Fact]
    public async Task PickingExportColumnFilterAndItsSuggestionsPassOverARowWithoutAValue()
    {
        await using var ctx = NewContext(new QueryApi());
        var popovers = ctx.Render<MudPopoverProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 3);

        // Calls the page's suggestion method directly: for the prefix Po it yields only Post,
        // passing over the row whose ship-via is null.
        Assert.Equal(["Post"], await page.InvokeAsync(() => page.Instance.NetSuiteEDI("shipvia", "Po").AsTask()));
        // The filter autocomplete renders in the popover provider, so it is looked up there by its
        // column label rather than on the page.
        await page.InvokeAsync(() => page.FindAll(".mud-tabs th").First(th => th.TextContent.Contains("Ship via")).QuerySelector("button[title=Filter]")!.Click());
        var shipVia = popovers.FindComponents<MudAutocomplete<string>>().Single(a => a.Instance.Label == "Ship via");
        // Sets the value as a pick would; the filter keeps the two Post rows and drops the null
        // one.
        await page.InvokeAsync(() => shipVia.Instance.ValueChanged.InvokeAsync("Post"));
        WaitForRows(page, 2);
    }

    [Fact]
    public async Task PickingExportReloadAsksTheApiForTheStagesTheUserAllows()
    {
        // Kept in a variable so its recorded requests can be read after the reload.
        var api = new QueryApi();
        await using var ctx = NewContext(api);
        ctx.Render<MudPopoverProvider>();
        var page = WaitForRows(ctx.Render<PickingExport>(), 3);

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("Reload")).Click());
        // The reload's last request goes to the picking-summary path, and its q parameter names
        // CHAIR-01, the column whose default value is the picked stage.
        page.WaitForAssertion(() => Assert.Matches(@"^/api/v1/query/picking-summary\?.*q=.*'CHAIR-01'", api.Asked.Last()));
    }
}

/// <summary>The test-report generator (issue 9) on a copy of the host's sample project; the desktop LocalBridge answers
/// that it is not available, as the plug-in's components.js does.</summary>
public class TestReportGeneratorTests
{
    /// <summary>
    /// The bridge's answer for any API name a test gives no answer for: an empty body with an error
    /// text.
    /// </summary>
    private const string NotAvailable = """{"Body":{},"error":"not available on this machine"}""";

    /// <summary>
    /// Copies every file of SampleProject, beside the test binaries, into a new temp folder with
    /// the same relative paths, so a test can rename and rewrite files without touching the sample
    /// or other tests.
    /// </summary>
    private static string CopyOfTheSampleProject()
    {
        var project = Directory.CreateTempSubdirectory("test-report").FullName;
        var sample = Path.Combine(AppContext.BaseDirectory, "SampleProject");
        foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(project, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        return project;
    }

    // The generator on the project, the bridge answering each of its API names with the answer given, else as not available.
    private static BunitContext NewContext(string project, Dictionary<string, string>? answers = null)
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // This catch-all matches any call whose third argument, the API name, has no entry in
        // answers; when answers is null, every call matches, since null != true.
        ctx.JSInterop.Setup<string>("LocalBridge.call", i => answers?.ContainsKey((string)i.Arguments[2]!) != true).SetResult(NotAvailable);
        // Adds one exact match per given API name; because the catch-all excludes these names,
        // each call meets exactly one setup.
        foreach (var (apiName, answer) in answers ?? [])
            ctx.JSInterop.Setup<string>("LocalBridge.call", i => (string)i.Arguments[2]! == apiName).SetResult(answer);
        ctx.Services.AddMudServices();
        // Registers the plug-in's own services, and ProjectPath tells the generator which folder
        // to read.
        new Plugin.DrararoReport.Registration().RegisterServices(ctx.Services);
        ctx.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["ProjectPath"] = project }).Build());
        ctx.Render<MudPopoverProvider>();
        return ctx;
    }

    /// <summary>
    /// Re-reads the design file from disk on each call, so assertions see what the generator last
    /// saved.
    /// </summary>
    private static JsonElement Design(string project) => JsonDocument.Parse(File.ReadAllText(Path.Combine(project, "T_보고서_Reports.json"))).RootElement;

    /// <summary>
    /// The files array of one design row, as the stored relative paths.
    /// </summary>
    private static string[] Files(string project, string nodeTag) =>
        [.. Design(project).GetProperty(nodeTag).GetProperty("files").EnumerateArray().Select(f => f.GetString()!)];

    [Fact]
    public async Task GeneratorListsTheProjectTemplatesAndItsFileEditorRenamesAGroupOnDisk()
    {
        var project = CopyOfTheSampleProject();
        await using var ctx = NewContext(project);
        var dialogs = ctx.Render<MudDialogProvider>();
        var page = ctx.Render<TestReportGenerator>();

        // with_fill_body.txt and scenario_a.md come from the sample project, so their presence
        // shows the template list has loaded.
        page.WaitForAssertion(() => Assert.Contains("with_fill_body.txt", page.Markup));
        Assert.Contains("scenario_a.md", page.Markup);
        Assert.Contains("No reports", page.Markup);

        // The button labelled AppStrings.InitFilesLabel opens the file editor dialog, with one row
        // per file.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains(AppStrings.InitFilesLabel)).Click());
        dialogs.WaitForAssertion(() => Assert.Contains(dialogs.FindAll(".mud-dialog tr"), tr => tr.TextContent.Contains("summary.md")));
        // The row's first input is the nickname; changing it renames the file on disk and writes
        // the new nickname into the design file.
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog tr").First(tr => tr.TextContent.Contains("summary.md")).QuerySelector("input")!.Change("overview"));

        dialogs.WaitForAssertion(() => Assert.True(File.Exists(Path.Combine(project, "T_보고서_1", "overview.md"))));
        Assert.False(File.Exists(Path.Combine(project, "T_보고서_1", "summary.md")));
        Assert.Contains("\"nickname\": \"overview\"", await File.ReadAllTextAsync(Path.Combine(project, "T_보고서_Reports.json")));
        // the renamed file stays the row's file in the design file
        Assert.Equal(["T_보고서_1/overview.md"], Files(project, "T_보고서_1"));
    }

    [Fact]
    public async Task FileEditorSaveKeepsEachRowsFilesAndDropsOnlyATypeScriptFileThatIsGone()
    {
        var project = CopyOfTheSampleProject();
        // a third row: the cover and a TypeScript file that is no longer there
        File.WriteAllText(Path.Combine(project, "T_보고서_Reports.json"), """
            {
              "T_보고서_1": { "nickname": "summary", "jsonKey": "template", "template": "summary.md", "files": [ "T_보고서_1/summary.md" ] },
              "T_보고서_2": { "nickname": "main", "jsonKey": "template", "template": "main.py", "files": [ "main.py" ] },
              "T_보고서_3": { "nickname": "cover", "jsonKey": "template", "template": "cover.md", "files": [ "T_보고서_대문/cover.md", "T_보고서_대문/chart.ts" ] }
            }
            """);
        await using var ctx = NewContext(project);
        var dialogs = ctx.Render<MudDialogProvider>();
        var page = ctx.Render<TestReportGenerator>();
        page.WaitForAssertion(() => Assert.Contains("with_fill_body.txt", page.Markup));

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains(AppStrings.InitFilesLabel)).Click());
        dialogs.WaitForAssertion(() => Assert.Contains(dialogs.FindAll(".mud-dialog tr"), tr => tr.TextContent.Contains("summary.md")));
        // the file's own name field: rename the one file, then the editor saves the design file and packages.json
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-dialog tr").First(tr => tr.TextContent.Contains("summary.md")).QuerySelectorAll("input")[1].Change("notes.md"));

        // Renaming saves the whole design: the first row takes notes.md, and the third keeps
        // cover.md while chart.ts, which is missing from disk, is dropped.
        dialogs.WaitForAssertion(() => Assert.True(File.Exists(Path.Combine(project, "T_보고서_1", "notes.md"))));
        Assert.Equal(["T_보고서_1/notes.md"], Files(project, "T_보고서_1"));
        Assert.Equal(["T_보고서_대문/cover.md"], Files(project, "T_보고서_3"));
        // packages.json's autostart list must carry the renamed path as well.
        var autostart = JsonDocument.Parse(File.ReadAllText(Path.Combine(project, "packages.json"))).RootElement.GetProperty("autostart");
        Assert.Contains("T_보고서_1/notes.md", autostart.EnumerateArray().Select(f => f.GetString()));
    }

    [Fact]
    public async Task InitAndCreateShowTheBridgesFailureAndOnlyAnAnswerWithoutErrorAsStarted()
    {
        // The init answer has an error text and the report answer has a body with no error; every
        // other API name stays not available.
        await using var ctx = NewContext(CopyOfTheSampleProject(), new()
        {
            ["init"] = """{"Body":{},"error":"InfluxDB is not running"}""",
            ["report"] = """{"Body":{"report":"done"}}""",
        });
        var page = ctx.Render<TestReportGenerator>();
        page.WaitForAssertion(() => Assert.Contains("with_fill_body.txt", page.Markup));
        var shown = ctx.Services.GetRequiredService<ISnackbar>();

        // The snackbar shows AppStrings.ReportInitFailMsg followed by the bridge's error text.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("cut_by_commandblocks")).Click());
        Assert.Equal($"{AppStrings.ReportInitFailMsg}: InfluxDB is not running", Assert.Single(shown.ShownSnackbars).Message);

        // the failed call is over: the next one is not refused as a duplicate
        shown.Clear();
        // The report answer carries no error, so the single snackbar ends with the start message.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains("보고서 생성")).Click());
        Assert.EndsWith(AppStrings.ReportCreateStartMsg, Assert.Single(shown.ShownSnackbars).Message);
    }
}
