/*
 * Drives the report configuration page Report_Config in bUnit against the shared host fixture,
 * reaching its non-public fields, properties and handlers by reflection through Get, Invoke and
 * Call. Each test opens the page with OpenAsync, usually selects a report through the tree with
 * SelectReportAsync, and then works on the mapping rows, the dialog answers, the registry in
 * Configuration/report.xml or the mapping files in the host's store. The files a test may change
 * are snapshotted in InitializeAsync and restored in DisposeAsync, and every path passed to
 * WriteStoreFileAsync or ReadStoreFileAsync goes into written so that files created by the test
 * are removed. FailOnHost swaps the page's plug-in service for one whose HTTP handler answers
 * chosen requests with a server error.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.DrararoReport;
using Plugin.Shared;
using Xunit;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using zalvoTro.Report.Pages;
using zalvoTro.Report.Resources.Helper;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report configuration page (/report.config) as a user runs it, against the in-memory host and its ERP.</summary>
[Collection(nameof(HostCollection))]
public partial class ReportConfigTests(HostFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own context;
    /// a test that needs a second page opens another context itself.
    /// </summary>
    private readonly BunitContext context = new();
    /// <summary>
    /// Store paths the test wrote, read or created; DisposeAsync deletes those that were not
    /// snapshotted and still exist.
    /// </summary>
    private readonly List<string> written = new();

    // the files the page writes, as they were before the test (the host ships settings.json)
    private readonly Dictionary<string, string?> before = new();

    /// <summary>
    /// Snapshots the three files the page can rewrite before the test starts; a null value records
    /// that the file did not exist.
    /// </summary>
    public async Task InitializeAsync()
    {
        foreach (var name in new[] { "Configuration/report.xml", "Configuration/settings.json", "Configuration/dialoganswers_ADM.json" })
        {
            var file = await StorePathAsync(name);
            before[file] = File.Exists(file) ? await File.ReadAllTextAsync(file) : null;
        }
    }

    /// <summary>
    /// The context is disposed first, which ends the page and its heartbeat, before any file is
    /// removed or written back.
    /// </summary>
    public async Task DisposeAsync()
    {
        await context.DisposeAsync();
        // A path in written that was not snapshotted and still exists is a file created during the
        // test, so it is deleted; snapshotted paths are handled by the next loop.
        foreach (var file in written.Where(f => !before.ContainsKey(f) && File.Exists(f)))
            File.Delete(file);
        foreach (var (file, text) in before)
        {
            // A snapshot with text is written back; a null snapshot means the file did not exist
            // before, so any file created in its place is deleted.
            if (text != null)
                await File.WriteAllTextAsync(file, text);
            else if (File.Exists(file))
                File.Delete(file);
        }
    }

    [Fact]
    public async Task StartsWithSessionSettingsRegistryAnswersAndTheReportTree()
    {
        // Settings, registry and the ADM user's answers are written before the page opens, because
        // the page reads them during start-up.
        await WriteStoreFileAsync("Configuration/settings.json", """{ "Magic": { "BreakAfterPage": 7, "CandidateStartPart": 2, "CandidateEndPart": 6 }, "Config": { "UseBufferReading": true, "BufferRecordSize": 3 } }""");
        await WriteStoreFileAsync("Configuration/report.xml", """{ "Reports": { "RA01": { "Generator": "RA01", "Files": [ { "Id": "RA01KTL", "FileName": "ktl.json", "Title": "Accounts" } ] } } }""");
        await WriteStoreFileAsync("Configuration/dialoganswers_ADM.json", """{ "Reports": { "01-KTL": [ { "Question": "ACCOUNT_FROM", "Answer": "3000" } ] } }""");

        var page = await OpenAsync();

        // The page copies BreakAfterPage and BufferRecordSize from the settings just written into
        // its own fields.
        Assert.Equal(7, Get<int>(page, "MyBreakAfterPage"));
        Assert.Equal(3, Get<int>(page, "MyBufferRecordSize"));
        // A session id must be present, so start-up opened a session with the host.
        Assert.NotEmpty(Get<SessionDto>(page, "_sessioninfo").SessionId);
        Assert.Equal("RA01", Assert.Single(Get<List<ReportInfo>>(page, "_reports")).Generator);
        Assert.Equal("3000", Get<UserDialogAnswers>(page, "_selectedUserAnswers").Reports["01-KTL"][0].Answer);
        // The tree starts with two root nodes whose ids are , and *.
        Assert.Equal([",", "*"], Get<List<ReportNode>>(page, "menus").Select(n => n.NodeId));
    }

    [Fact]
    public async Task BrowsesTheTreeToAReportAndLoadsItsLayout()
    {
        var page = await OpenAsync();

        await SelectReportAsync(page, "01-KTL");

        // Selecting 01-KTL shows its title and loads its layout definitions, including cell 1 with
        // its description and source.
        Assert.Contains("01-KTL - Account list", page.Markup);
        var cells = Get<ReportDefinitions>(page, "_reportDefinitions").reportDefinition;
        Assert.Contains(cells, d => d.Description == "Account number" && d.Source == "KPL.NUM" && d.CELL == 1);
        Assert.Contains(cells, d => d.Description == "Account name" && d.CELL == 2);
        // The folder holding the report, node RA01, becomes the selected folder.
        Assert.Equal("RA01", Get<ReportNode>(page, "selectedFolder").NodeId);
    }

    [Fact]
    public async Task MapsCellsToOutputColumns()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");

        // AddMappingRow adds one empty row, which SelectMappingCellAsync then fills with the cell,
        // text and source of layout cell 2.
        await Call(page, "AddMappingRow");
        var row = Rows(page).Single();
        // The handler runs inside InvokeAsync so it executes on the renderer's dispatcher, as it
        // would from the UI.
        await page.InvokeAsync(() => Invoke<Task>(page, "SelectMappingCellAsync", "2", row));
        Assert.Equal(("2", "Account name", "KPL.TX1"), (row.Cell, row.Text, row.Source));
        // format, new line, hold and sum are the row's own
        row.Format = "N";
        // These flags are set straight on the row object; the render afterwards must show at least
        // one checked box bound to them.
        row.NewLine = row.Hold = row.Sum = true;
        page.Render();
        Assert.Contains(page.FindComponents<MudCheckBox<bool>>(), c => c.Instance.Value);
    }

    /// <summary>The mapping rules: toggling a cell, adding, inserting, moving and removing rows, and the format of a cell.</summary>
    [Fact]
    public async Task MappingRowRules()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");

        // ToggleCell adds a row for a cell that has none and removes that row when called again
        // for the same cell.
        await Call(page, "ToggleCell", "1");
        Assert.Equal("1", Rows(page).Single().Cell);
        await Call(page, "ToggleCell", "1");
        Assert.Empty(Rows(page));

        await Call(page, "ToggleCell", "1");
        await Call(page, "ToggleCell", "2");
        var (first, second) = (Rows(page)[0], Rows(page)[1]);
        // Rows are compared by reference, so moving the first row down and then up must restore
        // the original objects in their original order.
        await Call(page, "MoveRowDown", first);
        Assert.Equal([second, first], Rows(page));
        await Call(page, "MoveRowUp", first);
        Assert.Equal([first, second], Rows(page));
        // Inserted rows are empty: starting from 1, 2, inserting before and after 2 gives 1,
        // empty, 2, empty, and removing index 1 then gives 1, 2, empty.
        await Call(page, "InsertRowBefore", second);
        await Call(page, "InsertRowAfter", second);
        Assert.Equal(["1", "", "2", ""], Rows(page).Select(r => r.Cell));
        await Call(page, "RemoveRow", Rows(page)[1]);
        Assert.Equal(["1", "2", ""], Rows(page).Select(r => r.Cell));

        // A non-empty second format wins; with an empty second format, N is kept and X becomes G.
        Assert.Equal("D", Invoke<string>(page, "ResolveFormat", "N", "D"));
        Assert.Equal("N", Invoke<string>(page, "ResolveFormat", "N", ""));
        Assert.Equal("G", Invoke<string>(page, "ResolveFormat", "X", ""));
    }

    [Fact]
    public async Task GeneratesAMappingFromASampleRunOfTheReport()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-TRA");

        // RunMappingAsync runs 01-TRA once at the ERP and builds one row for each of its six
        // output cells.
        await Call(page, "RunMappingAsync");

        var rows = Rows(page);
        Assert.Equal(["1", "2", "3", "4", "5", "6"], rows.Select(r => r.Cell));
        var date = rows.Single(r => r.Cell == "3");
        // Cell 3 is a date field at row 1, column 11, in part 1, and exactly one of the six rows
        // starts a new line.
        Assert.Equal(("D", 1, 11, "1", "Date"), (date.Format, date.Row, date.Column, date.Part, date.Text));
        Assert.Single(rows, r => r.NewLine);
    }

    /// <summary>The validation errors (missing, moved, mismatch) and the corrections the dialog suggests and applies.</summary>
    [Fact]
    public async Task ValidationFindsMissingMovedAndMismatchedCellsAndAppliesCorrections()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        var rows = Rows(page);
        // Four rows are checked against the 01-KTL layout: cell 1 matches, the account-name title
        // sits at cell 9 although the layout has it at cell 2, cell 8 is not in the layout, and
        // cell 3 has the layout's title but another source.
        rows.Add(new MappingRow { Cell = "1", Title = "Account number                N1 KPL.NUM", Source = "KPL.NUM", Part = "1" });
        rows.Add(new MappingRow { Cell = "9", Title = "Account name                  T1 KPL.TX1", Source = "KPL.TX1", Part = "" });
        rows.Add(new MappingRow { Cell = "8", Title = "gone", Part = "" });
        rows.Add(new MappingRow { Cell = "3", Title = "Account list                  T0 TITLE", Source = "OTHER", Part = "" });

        // ValidateMappingData is called directly, without the dialog, and returns the errors in
        // row order.
        var result = Invoke<Report_Config.MappingValidationResult>(page, "ValidateMappingData");

        Assert.False(result.IsValid);
        Assert.Equal(["moved", "missing", "mismatch"], result.Errors.Select(e => e.ErrorType));
        // Only the moved error carries a suggested cell, the layout cell 2 where its title is
        // found; a missing cell has none.
        Assert.Equal(2, result.Errors[0].SuggestedNewCell);
        Assert.Null(result.Errors[1].SuggestedNewCell);

        // A correction moves row 1 to cell 2, and applying it must update that row and drop its
        // error from the page's stored validation result.
        var corrections = new List<MappingValidationDialog.Correction> { new() { OriginalRow = rows[1], NewCell = "2", NewRow = 0, NewColumn = 0, NewPart = "1", NewSource = "KPL.TX1", NewTitle = rows[1].Title } };
        await Call(page, "OnMappingValidationCorrectionsApplied", corrections);
        Assert.Equal("2", rows[1].Cell);
        Assert.DoesNotContain(Get<Report_Config.MappingValidationResult>(page, "mappingValidation").Errors, e => e.MappingRow == rows[1]);
    }

    [Fact]
    public async Task ValidationDialogOffersTheCorrections()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        Rows(page).Add(new MappingRow { Cell = "9", Title = "Account name                  T1 KPL.TX1", Source = "KPL.TX1", Part = "" });

        // The task is discarded rather than awaited because the test never closes the dialog it
        // opens; the test reads the dialog instead.
        _ = page.InvokeAsync(() => Invoke<Task>(page, "RevalidateMappingAsync"));

        await Dialogs(page).WaitForAssertionAsync(() => Assert.NotEmpty(Dialogs(page).FindComponents<MappingValidationDialog>()));
        var dialog = Dialogs(page).FindComponent<MappingValidationDialog>();
        // The dialog gets the same result as a direct validation: one error suggesting cell 2.
        Assert.Equal(2, dialog.Instance.Result.Errors.Single().SuggestedNewCell);
    }

    /// <summary>What the page joins to the mapping: a click on a layout cell maps and unmaps it, a question marked as a date
    /// in the dialog-answer editor is saved with the mapping, and the re-sync after the template changed moves the rows and
    /// reports how many it changed.</summary>
    [Fact]
    public async Task LayoutClicksDateQuestionsAndResyncReachTheMapping()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-TRA");
        // Clicks the first layout cell whose text begins with the given text.
        Task ClickCell(string text) => page.FindAll(".report-layout-cell").First(c => c.TextContent.StartsWith(text)).ClickAsync(new());

        // Clicking Date and then Text maps cells 3 and 4; a second click on Date unmaps 3, so only
        // the Text row remains, with its source and column.
        await ClickCell("Date");
        await ClickCell("Text");
        Assert.Equal(["3", "4"], Rows(page).Select(r => r.Cell));
        await ClickCell("Date");
        var row = Rows(page).Single();
        Assert.Equal(("4", "KTR.TX1", 18), (row.Cell, row.Source, row.Column));

        // YEAR is marked as a date question, and the save must write it into the mapping's
        // DateFormatQuestions.
        await Call(page, "setIsDateQuestion", "YEAR");
        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));
        // The registry is read first to find the file name of the saved mapping, which is then
        // read and parsed.
        var entry = JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports.Values.Single().Files.Single();
        var saved = JsonSerializer.Deserialize<MappingConfig>(await ReadStoreFileAsync("Configuration/" + entry.FileName))!;
        Assert.Equal(["YEAR"], saved.DateFormatQuestions);

        (row.Cell, row.Row, row.Title) = ("2", 9, "old");
        // The re-sync waits for a confirmation, so it runs beside the test while ConfirmAsync
        // clicks yes.
        var resync = page.InvokeAsync(() => Invoke<Task>(page, "AktualizovatMapovaniZeSablony"));
        await ConfirmAsync(page);
        await resync;
        // The row was given cell 2 with an old row and title; the re-sync takes the row and title
        // from the template's cell 2.
        Assert.Equal(("2", 1, "Period                        N1 KTR.PNC"), (row.Cell, row.Row, row.Title));
        var message = context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Last();
        // The message counts one updated row and none that were not found, and is shown as a
        // warning.
        Assert.Equal(("1 rows updated, 0 not found.", Severity.Warning), (message.Message, message.Severity));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task SavesAMappingAndItsRegistryEntryReloadsItAndDeletesIt(bool bufferedReading)
    {
        // The theory runs once with buffered reading off and once with it on; the $$ prefix makes
        // double braces the interpolation holes, so the JSON braces stay literal.
        await WriteStoreFileAsync("Configuration/settings.json", $$"""{ "Config": { "UseBufferReading": {{(bufferedReading ? "true" : "false")}} } }""");
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        await Call(page, "ToggleCell", "1");
        // A note added straight to the page's notes list must be saved with the mapping.
        Get<List<string>>(page, "notes").Add("a note");

        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));

        var registry = JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!;
        var entry = registry.Reports["RA01"].Files.Single();
        // The registry stores generator 01 and id KTL under the key RA01.
        Assert.Equal(("01", "KTL"), (registry.Reports["RA01"].Generator, entry.Id));
        var saved = JsonSerializer.Deserialize<MappingConfig>(await ReadStoreFileAsync("Configuration/" + entry.FileName))!;
        Assert.Equal("1", saved.Mapping.Single().Cell);
        Assert.Equal(["a note"], saved.Note);

        // next time: the tree shows the mapped report, selecting it loads its mapping
        await using var second = new BunitContext();
        // The second context stands for a later visit: it shares the host's store with the first
        // page but not the page's state.
        var again = await OpenAsync(second);
        // The report is selected by its file name, which the tree shows for a saved mapping.
        await SelectReportAsync(again, entry.FileName);
        Assert.Equal("1", Rows(again).Single().Cell);
        // saving it again updates its file
        await Call(again, "ToggleCell", "2");
        await again.InvokeAsync(() => Invoke<Task>(again, "SaveMapping"));
        var updated = JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports["RA01"].Files.Single();
        // Saving again keeps the registry entry's file name and title and rewrites the file, now
        // with two rows.
        Assert.Equal((entry.FileName, entry.Title), (updated.FileName, updated.Title));
        Assert.Equal(2, JsonSerializer.Deserialize<MappingConfig>(await ReadStoreFileAsync("Configuration/" + entry.FileName))!.Mapping.Count);

        // DeleteMappingFile waits for a confirmation, then removes the registry entry, the mapping
        // file and the tree item.
        var delete = again.InvokeAsync(() => Invoke<Task>(again, "DeleteMappingFile"));
        await ConfirmAsync(again);
        await delete;
        Assert.Empty(JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports);
        Assert.False(File.Exists(await StorePathAsync("Configuration/" + entry.FileName)));
        Assert.DoesNotContain(entry.FileName, again.Markup);
    }

    /// <summary>The dialog-answer editor: the report's questions from the ERP, locked and date questions, the user's answers kept,
    /// the questions asked again.</summary>
    [Fact]
    public async Task EditsLocksAndKeepsTheReportsDialogAnswers()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-TRA");

        // OnEditClick opens the ReportDialogAnswers dialog and fills _reportModel with the two
        // questions the ERP asks for 01-TRA.
        await page.InvokeAsync(() => Invoke<Task>(page, "OnEditClick"));
        await Dialogs(page).WaitForAssertionAsync(() => Assert.NotEmpty(Dialogs(page).FindComponents<ReportDialogAnswers>()));
        Assert.Equal(["YEAR", "TYPE"], Get<ReportModel>(page, "_reportModel").Dialog.Select(d => d.Question.Trim()));

        var year = Get<ReportModel>(page, "_reportModel").Dialog[0];
        // YEAR is locked and marked as a date, and the date is then set through setDateItem, which
        // stores it as a six-digit answer.
        await Call(page, "setIsLocked", year.Question);
        await Call(page, "setIsDateQuestion", year.Question);
        await Call(page, "setDateItem", year, (DateTime?)new DateTime(2026, 1, 31));
        Assert.Equal("260131", year.Answer);
        Assert.True(Invoke<bool>(page, "IsLockedQuestion", year.Question) && Invoke<bool>(page, "IsDateQuestion", year.Question));
        // parseDateItem reads a six-digit answer back into a date.
        Assert.Equal(new DateTime(2099, 12, 31), Invoke<DateTime?>(page, "parseDateItem", "991231"));

        // handleLockAnswers copies the answers of the locked questions into _lockedDialogAnswers,
        // keyed by question.
        await Call(page, "handleLockAnswers");
        Assert.Equal("260131", Get<Dictionary<string, LockedDialogAnswer>>(page, "_lockedDialogAnswers")[year.Question].Answer);

        // handleCreateDialog writes the answers into the ADM user's file under the key RA01TRA.
        await Call(page, "handleCreateDialog");
        var answers = JsonSerializer.Deserialize<UserDialogAnswers>(await ReadStoreFileAsync("Configuration/dialoganswers_ADM.json"))!;
        Assert.Equal("260131", answers.Reports["RA01TRA"].First(a => a.Question == year.Question).Answer);

        // the editor's button that asks the ERP for the questions again shows it is busy until they are there
        await Call(page, "handleCreateLockedDialogs");
        // Checked after the awaited call, so the busy flag must be off again once the questions
        // have been fetched.
        Assert.False(Get<bool>(page, "CreatingDialog"));
    }

    [Fact]
    public async Task ExportsOneMappingAndImportsItBack()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        await Call(page, "ToggleCell", "2");
        // The matcher accepts any arguments; the second argument of the recorded call is the
        // exported JSON.
        var download = context.JSInterop.SetupVoid("downloadJsonFile", _ => true);

        await page.InvokeAsync(() => Invoke<Task>(page, "OnMappingDownloadAsync"));

        var json = (string)download.Invocations.Single().Arguments[1]!;
        Assert.Contains("\"ReportConfigMapping\"", json);
        // Clearing empties the rows, so the import is seen to bring back the row for cell 2.
        await Call(page, "ClearMappingAsync");
        Assert.Empty(Rows(page));

        // Index 0 is the single-mapping import picker, before the Excel picker at index 1.
        var import = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>()[0];
        // the file input's change handler waits for the confirmation, so the upload runs beside the test
        var upload = Task.Run(() => import.UploadFiles(InputFileContent.CreateFromText(json, "export.json")));
        await ConfirmAsync(page);
        await upload;
        Assert.Equal("2", Rows(page).Single().Cell);
    }

    /// <summary>Export all writes the registry and every mapping into one file; restoring it brings both back.</summary>
    [Fact]
    public async Task ExportsAllMappingsAndRestoresTheBackup()
    {
        var page = await OpenAsync();
        // A registry entry and its mapping x.json are written after the page has opened, so the
        // export reads them from the store when it is called.
        await WriteStoreFileAsync("Configuration/report.xml", """{ "Reports": { "RA01": { "Generator": "RA01", "Files": [ { "Id": "RA01KTL", "FileName": "x.json", "Title": "X" } ] } } }""");
        await WriteStoreFileAsync("Configuration/x.json", """{ "Mapping": [ { "Cell": "1" } ] }""");
        var download = context.JSInterop.SetupVoid("downloadJsonFile", _ => true);

        await page.InvokeAsync(() => Invoke<Task>(page, "OnDownloadCustomizedMappingAsync"));

        var json = (string)download.Invocations.Single().Arguments[1]!;
        // The backup holds the registry under mapping_wrapper, with each mapping stored under its
        // file name.
        Assert.Contains("\"mapping_wrapper\"", json);
        Assert.Contains("\"x.json\"", json);

        // The file and the registry entry are removed, so the restore has to recreate both from
        // the backup.
        File.Delete(await StorePathAsync("Configuration/x.json"));
        await WriteStoreFileAsync("Configuration/report.xml", """{ "Reports": {} }""");
        // The restore input is found by its id attribute rather than by position among the inputs.
        var restore = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>().Single(i => Equals(i.Instance.AdditionalAttributes?["id"], "report-config-restore"));
        await Task.Run(() => restore.UploadFiles(InputFileContent.CreateFromText(json, "backup.json")));

        // The restore finishes after the upload returns, so the test polls; .Result is used
        // because the assertion callback is synchronous.
        await page.WaitForAssertionAsync(() => Assert.True(File.Exists(StorePathAsync("Configuration/x.json").Result)), TimeSpan.FromSeconds(5));
        Assert.Equal("1", JsonSerializer.Deserialize<MappingConfig>(await ReadStoreFileAsync("Configuration/x.json"))!.Mapping.Single().Cell);
        Assert.Equal("x.json", JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports["RA01"].Files.Single().FileName);
    }

    [Fact]
    public async Task OpensTheHelpDrawer()
    {
        var page = await OpenAsync();

        // The help button is the icon button with the filled Help icon, and its drawer is the
        // page's second MudDrawer.
        var help = page.FindComponents<MudIconButton>().First(b => b.Instance.Icon == Icons.Material.Filled.Help);
        await help.Find("button").ClickAsync(new());

        page.WaitForAssertion(() => Assert.True(page.FindComponents<MudDrawer>()[1].Instance.Open));
        Assert.True(Get<bool>(page, "helpDrawerOpen"));
    }

    /// <summary>A heart beat of the page's session ends when the page is closed.</summary>
    [Fact]
    public async Task TheHeartBeatEndsWhenThePageCloses()
    {
        var page = await OpenAsync();
        // HeartBeat is started inside InvokeAsync so it runs on the renderer's dispatcher; the
        // task it returns is kept to be awaited after disposal.
        Task beat = null!;
        await page.InvokeAsync(() => { beat = Invoke<Task>(page, "HeartBeat"); });

        // Disposing the components must cancel the heartbeat, which shows as an
        // OperationCanceledException within five seconds.
        await context.DisposeComponentsAsync();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => beat.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    /// <summary>A list item of the help drawer, rendered by the drawer's list-item helpers, carries the value it is given.</summary>
    [Fact]
    public void HelpDrawerListItemsCarryTheirValue()
    {
        context.Services.AddMudServices();
        // Reaches the page's nested non-public TypeInference type and its CreateMudListItem
        // method, closed over string.
        var item = typeof(Report_Config).GetNestedType("TypeInference", BindingFlags.NonPublic)!.GetMethod("CreateMudListItem")!.MakeGenericMethod(typeof(string));
        RenderFragment content = c => c.AddContent(0, "text");

        // After the builder the arguments come as pairs of sequence number and value: the item
        // value, the icon and the child content.
        var list = context.Render<MudList<string>>(p => p.Add(l => l.ChildContent, (RenderFragment)(b => item.Invoke(null, [b, 0, "value", 1, Icons.Material.Filled.Help, 2, content]))));

        Assert.Equal("value", list.FindComponent<MudListItem<string>>().Instance.Value);
    }

    // ---- when the host or the ERP fails: no session, a failed sample run, a backup the host did not save, a registry entry with no file list,
    // a mapping the host does not store, import or delete, a host that lists no session

    /// <summary>Without a session the report's layout is not asked for (nor the report groups): the page ends its loading.</summary>
    [Fact]
    public async Task WithoutASessionTheLayoutAndGroupRequestsStop()
    {
        var page = await OpenAsync();
        // The folder is opened before any failure, so the tree still loads through the working
        // host.
        await Click(page, "01");
        await page.WaitForAssertionAsync(() => Assert.Contains("01-KTL", page.Markup), TimeSpan.FromSeconds(10));
        // From here only session creation fails, so the layout request that selecting a report
        // needs cannot start.
        FailOnHost(page, request => request.RequestUri!.AbsolutePath.EndsWith("/CreateSession"));

        await Click(page, "01-KTL");
        // Fetch_Datas is called directly to run the data load again under the failing host.
        await Call(page, "Fetch_Datas");

        Assert.Equal("KTL", Get<ReportNode>(page, "selectedReport").Id);
        Assert.False(Get<bool>(page, "loading"));
        // The report is still selected, loading has ended and no layout definitions were loaded.
        Assert.Empty(Get<ReportDefinitions>(page, "_reportDefinitions").reportDefinition);
    }

    /// <summary>A sample run whose session cannot be opened says so, ends the loading and builds no rows from the page's
    /// earlier run.</summary>
    [Fact]
    public async Task ASampleRunWithoutASessionSaysSoAndEndsItsLoading()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-TRA");
        // A successful run fills the rows first, so empty rows at the end show that the failed run
        // cleared the earlier result.
        await Call(page, "RunMappingAsync");
        Assert.NotEmpty(Rows(page));
        // Only the session request of the sample run fails, a different path from the one the
        // layout load uses.
        FailOnHost(page, request => request.RequestUri!.AbsolutePath.EndsWith("/session/create"));

        await page.FindAll("button").First(b => b.TextContent.Trim() == "Generate from a sample run").ClickAsync(new());

        var message = context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Last();
        Assert.Equal(("The sample run failed: no session with the ERP could be opened.", Severity.Error), (message.Message, message.Severity));
        Assert.False(Get<bool>(page, "loading"));
        // The run reports the failed session as an error, ends loading and leaves no rows from the
        // earlier run.
        Assert.Empty(Rows(page));
    }

    [Fact]
    public async Task ARestoreCountsOnlyTheBackupsTheHostSaved()
    {
        var page = await OpenAsync();
        // Only the POST that writes y.json fails, so the backup's one file is not saved and the
        // restore must count zero.
        FailOnHost(page, request => request.Method == HttpMethod.Post && request.RequestUri!.AbsolutePath.EndsWith("/Configuration/y.json"));
        var backup = """{ "mapping_wrapper": { "Reports": { "RA01": { "Generator": "RA01", "Files": [ { "Id": "RA01KTL", "FileName": "y.json", "Title": "Y" } ] } } }, "dataById": { "y.json": { "Mapping": [ { "Cell": "1" } ] } } }""";
        // y.json is put in written so DisposeAsync deletes it if it exists after the test.
        written.Add(await StorePathAsync("Configuration/y.json"));

        var restore = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>().Single(i => Equals(i.Instance.AdditionalAttributes?["id"], "report-config-restore"));
        await Task.Run(() => restore.UploadFiles(InputFileContent.CreateFromText(backup, "backup.json")));

        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        await page.WaitForAssertionAsync(() => Assert.NotEmpty(snackbar.ShownSnackbars), TimeSpan.FromSeconds(5));
        // The message reports only the files the host accepted: here none of the one in the
        // backup.
        Assert.Equal("0 files restored.", snackbar.ShownSnackbars.Last().Message);
    }

    [Fact]
    public async Task AnImportedMappingIsAddedToAGeneratorEntryWithNoFileList()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        // The registry is rewritten after the report is selected, so the import meets a generator
        // entry whose Files is null.
        await WriteStoreFileAsync("Configuration/report.xml", """{ "Reports": { "RA01": { "Generator": "RA01", "Files": null } } }""");
        written.Add(await StorePathAsync("Configuration/ktl.json"));

        var import = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>().Single(i => Equals(i.Instance.AdditionalAttributes?["id"], "report-config-import"));
        // The upload waits for the confirmation, so it runs on another task while ConfirmAsync
        // clicks yes.
        var upload = Task.Run(() => import.UploadFiles(InputFileContent.CreateFromText("""{ "Mapping": [ { "Cell": "2" } ] }""", "ktl.json")));
        await ConfirmAsync(page);
        await upload;

        var registry = JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!;
        Assert.Equal("ktl.json", registry.Reports["RA01"].Files.Single().FileName);
        // The imported file is added to that entry's file list and becomes the selected report's
        // file.
        Assert.Equal("ktl.json", Get<ReportNode>(page, "selectedReport").FileName);
    }

    /// <summary>When the host does not store a mapping or its registry entry, the page says so, and a new mapping is not added.</summary>
    [Fact]
    public async Task AMappingTheHostDoesNotStoreIsReportedNotSaved()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        await Call(page, "ToggleCell", "1");
        // Every POST fails, so the first save shows an error and the report is left without a file
        // name.
        FailOnHost(page, request => request.Method == HttpMethod.Post);

        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));

        Assert.Equal(Severity.Error, LastMessage().Severity);
        Assert.True(string.IsNullOrEmpty(Get<ReportNode>(page, "selectedReport").FileName));

        // saved, then saved again when the registry cannot be written
        FailOnHost(page, _ => false);
        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));
        // The successful save sets the report's file name, which is put in written for cleanup.
        written.Add(await StorePathAsync("Configuration/" + Get<ReportNode>(page, "selectedReport").FileName));
        Assert.Equal(Severity.Success, LastMessage().Severity);
        // Messages are cleared so LastMessage returns only the result of the third save.
        context.Services.GetRequiredService<ISnackbar>().Clear();
        // Only the registry write fails; the mapping file itself can be stored, yet the save must
        // still end with an error.
        FailOnHost(page, request => request.Method == HttpMethod.Post && request.RequestUri!.AbsolutePath.EndsWith("/report.xml"));
        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));
        Assert.Equal(Severity.Error, LastMessage().Severity);
    }

    /// <summary>An exported mapping imported over its saved file, or as a new mapping, when the host does not store it: the
    /// page says so and does not report it imported.</summary>
    [Fact]
    public async Task AnImportTheHostDoesNotStoreIsReportedNotImported()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        await Call(page, "ToggleCell", "1");
        var download = context.JSInterop.SetupVoid("downloadJsonFile", _ => true);
        // The download setup is made to complete, and each call records its JSON argument in
        // order.
        download.SetVoidResult();
        await page.InvokeAsync(() => Invoke<Task>(page, "OnMappingDownloadAsync"));
        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));
        written.Add(await StorePathAsync("Configuration/" + Get<ReportNode>(page, "selectedReport").FileName));
        // The first export was taken before the mapping was saved and the second after it, so they
        // differ only in whether a saved file exists.
        await page.InvokeAsync(() => Invoke<Task>(page, "OnMappingDownloadAsync"));
        var exports = download.Invocations.Select(i => (string)i.Arguments[1]!).ToList();
        // All POSTs fail from here on, covering both the mapping file write and the registry
        // write.
        FailOnHost(page, request => request.Method == HttpMethod.Post);
        var restore = page.FindComponents<Microsoft.AspNetCore.Components.Forms.InputFile>().Single(i => Equals(i.Instance.AdditionalAttributes?["id"], "report-config-restore"));

        // over the saved file (the second export), as a new mapping (the first)
        foreach (var json in new[] { exports[1], exports[0] })
        {
            // Messages are cleared in each round, so each round checks only its own messages.
            var messages = context.Services.GetRequiredService<ISnackbar>();
            messages.Clear();
            var upload = Task.Run(() => restore.UploadFiles(InputFileContent.CreateFromText(json, "export.json")));
            await ConfirmAsync(page);
            await upload;
            // Each import must show an error and no success message.
            await page.WaitForAssertionAsync(() => Assert.Contains(messages.ShownSnackbars, m => m.Severity == Severity.Error), TimeSpan.FromSeconds(5));
            Assert.DoesNotContain(messages.ShownSnackbars, m => m.Severity == Severity.Success);
        }
    }

    /// <summary>When the host does not delete the mapping's file, the page says so and keeps the mapping; a mapping whose
    /// file is already gone is still deleted.</summary>
    [Fact]
    public async Task AMappingTheHostDoesNotDeleteIsKept()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        await Call(page, "ToggleCell", "1");
        await page.InvokeAsync(() => Invoke<Task>(page, "SaveMapping"));
        var file = Get<ReportNode>(page, "selectedReport").FileName;
        written.Add(await StorePathAsync("Configuration/" + file));
        // Only DELETE requests fail, so the registry entry, the selection and the row must all
        // remain.
        FailOnHost(page, request => request.Method == HttpMethod.Delete);

        var delete = page.InvokeAsync(() => Invoke<Task>(page, "DeleteMappingFile"));
        await ConfirmAsync(page);
        await delete;

        Assert.Equal(Severity.Error, LastMessage().Severity);
        Assert.Equal(file, JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports["RA01"].Files.Single().FileName);
        Assert.Equal(file, Get<ReportNode>(page, "selectedReport").FileName);
        Assert.Single(Rows(page));

        FailOnHost(page, _ => false);
        // The file is removed directly, so the next delete meets a mapping whose file is already
        // gone and must still remove the registry entry.
        File.Delete(await StorePathAsync("Configuration/" + file));
        delete = page.InvokeAsync(() => Invoke<Task>(page, "DeleteMappingFile"));
        await ConfirmAsync(page);
        await delete;
        Assert.Empty(JsonSerializer.Deserialize<ReportWrapper>(await ReadStoreFileAsync("Configuration/report.xml"))!.Reports);
    }

    /// <summary>The host lists no session: the page's session start-up goes on without one (the ERP calls open one).</summary>
    [Fact]
    public async Task StartsWhenTheHostListsNoSession()
    {
        var page = await OpenAsync();
        // A client of the host itself deletes every listed session before the page asks for one.
        var host = fixture.CreateClient();
        foreach (var session in (await host.GetFromJsonAsync<List<SessionDto>>("/api/Session"))!)
            await host.DeleteAsync("/api/Session/" + session.SessionId);

        await Call(page, "InitSessionAsync");

        // InitSessionAsync leaves the session id empty instead of failing.
        Assert.Empty(Get<SessionDto>(page, "_sessioninfo").SessionId);
    }

    /// <summary>
    /// The newest snackbar shown in the test's main context.
    /// </summary>
    private Snackbar LastMessage() => context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Last();

    // the page's API client from here on (it injects it under two names): the host answers these requests with an error,
    // the others as before
    private void FailOnHost(IRenderedComponent<Report_Config> page, Func<HttpRequestMessage, bool> fails)
    {
        // Builds a new client on the host whose requests all pass through FailingHost, with
        // company 001 and user ADM as the plug-in service's identity.
        var service = new FailingPluginService(fixture.CreateDefaultClient(new FailingHost(fails)), "001", "ADM");
        // Both non-public properties are set, since setting only one would leave part of the page
        // calling the service it started with.
        foreach (var name in new[] { "AppPluginService", "_pluginService" })
            typeof(Report_Config).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(page.Instance, service);
    }

    /// <summary>
    /// A record whose positional properties provide the client, company and user the page reads
    /// from the plug-in service.
    /// </summary>
    private sealed record FailingPluginService(HttpClient ApiHttpClient, string CompanyId, string UserId) : IAppPluginService;

    private sealed class FailingHost(Func<HttpRequestMessage, bool> fails) : DelegatingHandler
    {
        /// <summary>
        /// A matching request gets a 500 without reaching the host; every other request goes on to
        /// the handler chain that CreateDefaultClient builds to the test server.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            fails(request) ? Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError)) : base.SendAsync(request, cancellationToken);
    }

    // ---- helpers

    private async Task<IRenderedComponent<Report_Config>> OpenAsync(BunitContext? other = null)
    {
        // The same set-up serves both the test's own context and a second one passed in.
        var ctx = other ?? context;
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Answers the page's reportConfig.libraryPath lookup; in loose mode other JS calls get
        // default results instead of failing.
        ctx.JSInterop.Setup<string>("reportConfig.libraryPath", _ => true).SetResult("_content/zalvoTro.Plugins");
        ctx.Services.AddMudServices();
        ctx.Services.AddSingleton(fixture.Plugin());
        new Registration().RegisterServices(ctx.Services);
        // The popover and dialog providers are rendered as separate roots of the same context, and
        // the dialog provider is kept for this page so its dialogs can be found.
        ctx.Render<MudPopoverProvider>();
        var dialogs = ctx.Render<MudDialogProvider>();
        var page = ctx.Render<Report_Config>();
        dialogProviders[page.Instance] = dialogs;
        // The page is returned only once its report tree has items, which shows start-up has
        // loaded the tree.
        await page.WaitForAssertionAsync(() => Assert.NotEmpty(page.FindAll(".mud-treeview-item")), TimeSpan.FromSeconds(10));
        return page;
    }

    private static async Task SelectReportAsync(IRenderedComponent<Report_Config> page, string report)
    {
        await Click(page, "01");   // the all-reports folder of the data set 01 (node RA01)
        await page.WaitForAssertionAsync(() => Assert.Contains(report, page.Markup), TimeSpan.FromSeconds(10));
        await Click(page, report);
        // Selection is set first and the layout definitions arrive later, so both are waited for
        // before the test goes on.
        await page.WaitForAssertionAsync(() => Assert.NotNull(Get<ReportNode>(page, "selectedReport")), TimeSpan.FromSeconds(10));
        await page.WaitForAssertionAsync(() => Assert.NotEmpty(Get<ReportDefinitions>(page, "_reportDefinitions").reportDefinition), TimeSpan.FromSeconds(10));
    }

    // the last tree item whose text starts with this (the all-reports folder 01 comes after the data-set folder 01)
    private static Task Click(IRenderedComponent<Report_Config> page, string text) =>
        page.FindAll(".mud-treeview-item-content").Last(i => i.TextContent.Trim().StartsWith(text) || (text.Length > 2 && i.TextContent.Contains(text))).ClickAsync(new());

    // the yes button of the message box the page shows
    private async Task ConfirmAsync(IRenderedComponent<Report_Config> page)
    {
        // The message box opens after an awaited step of the page, so the test waits up to five
        // seconds for its buttons and clicks the last one.
        var dialogs = Dialogs(page);
        await dialogs.WaitForAssertionAsync(() => Assert.NotEmpty(dialogs.FindAll(".mud-message-box .mud-dialog-actions button")), TimeSpan.FromSeconds(5));
        await dialogs.FindAll(".mud-message-box .mud-dialog-actions button").Last().ClickAsync(new());
    }

    /// <summary>
    /// Maps each page instance to its own dialog provider, so a page in a second context finds its
    /// own dialogs.
    /// </summary>
    private readonly Dictionary<object, IRenderedComponent<MudDialogProvider>> dialogProviders = new();

    private IRenderedComponent<MudDialogProvider> Dialogs(IRenderedComponent<Report_Config> page) => dialogProviders[page.Instance];

    /// <summary>
    /// Returns the page's live list, so rows the test adds or changes are seen by the page's
    /// handlers.
    /// </summary>
    private static List<MappingRow> Rows(IRenderedComponent<Report_Config> page) => Get<List<MappingRow>>(page, "Rows");

    /// <summary>
    /// Looks for a field first and then a property, public or not; a name that matches neither
    /// throws.
    /// </summary>
    private static T Get<T>(IRenderedComponent<Report_Config> page, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        var type = typeof(Report_Config);
        return (T)(type.GetField(name, flags)?.GetValue(page.Instance) ?? type.GetProperty(name, flags)!.GetValue(page.Instance))!;
    }

    /// <summary>
    /// Picks the first method with this name and argument count and runs it on the calling thread,
    /// so a handler that renders must be wrapped in page.InvokeAsync by the caller.
    /// </summary>
    private static T Invoke<T>(IRenderedComponent<Report_Config> page, string name, params object?[] args) =>
        (T)typeof(Report_Config).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(page.Instance, args)!;

    /// <summary>
    /// Runs a non-public method on the renderer's dispatcher; a Task result is awaited, and a void
    /// or other result counts as complete at once.
    /// </summary>
    private static Task Call(IRenderedComponent<Report_Config> page, string name, params object?[] args) =>
        page.InvokeAsync(() =>
        {
            var result = typeof(Report_Config).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(page.Instance, args);
            return result as Task ?? Task.CompletedTask;
        });

    /// <summary>
    /// Builds a new helper on each call only to learn the plug-in path; nothing is written.
    /// </summary>
    private async Task<string> StorePathAsync(string name)
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        return Path.Combine(fixture.FileStore, helper.PluginPath, name);
    }

    private async Task WriteStoreFileAsync(string name, string text)
    {
        var file = await StorePathAsync(name);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        await File.WriteAllTextAsync(file, text);
        // Recorded so DisposeAsync deletes the file if it was new, or restores it if it was
        // snapshotted.
        written.Add(file);
    }

    private async Task<string> ReadStoreFileAsync(string name)
    {
        var file = await StorePathAsync(name);
        // A read also records the path, since the file may have been created by a page action
        // during the test.
        written.Add(file);
        return await File.ReadAllTextAsync(file);
    }
}
