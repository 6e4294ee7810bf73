/*
 * Sets up the report configuration page. On start it checks a path returned by a JavaScript call,
 * copies tuning and buffer settings into page fields, and requests a session from the API. It then
 * builds the localized column format choices, loads the report list, the user's saved dialog
 * answers and two fixed branches of the report tree, and finally loads the Excel storage. Each
 * stage sits in its own try block, so a failure is only written to the console and the later
 * stages still run. ReportSelectedHandler runs when a tree node is picked: it clears all
 * per-report state, then loads the node's layout and, for nodes with a file name, its definition
 * and validation.
 */
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Plugin.Shared; // ApiHttpClient, DTOs

namespace zalvoTro.Report.Pages;

[Authorize]
public partial class Report_Config : IDisposable
{
    protected override async Task OnInitializedAsync()
    {
        // Runs before any JavaScript interop call in this method.
        await ConfigurePluginJsPathResolverAsync();

        string dotnetLibPath = await JS.InvokeAsync<string>(JsName("a", "b", "c", "d"), JsName("j"));

        // A null or empty result forces a full reload to the problem route and ends
        // initialization, so no settings, session or tree are loaded.
        if (string.IsNullOrEmpty(dotnetLibPath))
        {
            Navigation.NavigateTo("problem", true);
            return;
        }

        currentSettings = await GetSettingsAsync();

        MyBreakAfterPage = currentSettings.Magic.BreakAfterPage;
        MyCandidateStartPart = currentSettings.Magic.CandidateStartPart;
        MyCandidateEndPart = currentSettings.Magic.CandidateEndPart;
        MyDistinctCount = currentSettings.Magic.DistinctCount;
        MyHoldFactor = currentSettings.Magic.HoldFactor;

        MyBufferRecordSize = currentSettings.Config.BufferRecordSize;
        // A buffer size of -1 means buffered reading is off, whatever size the settings hold; for
        // example, UseBufferReading false with BufferRecordSize 500 gives -1.
        if (!currentSettings.Config.UseBufferReading) MyBufferRecordSize = -1;

        try
        {
            // The session is created with an empty JSON body. Any failure, including a non-success
            // status, is only logged, and _sessioninfo keeps whatever value it had.
            var httpResponse = await AppPluginService.ApiHttpClient.PostAsync("api/session/create", new StringContent(string.Empty, Encoding.UTF8, "application/json"));
            httpResponse.EnsureSuccessStatusCode();
            if (!httpResponse.IsSuccessStatusCode)
            {
                var err = await httpResponse.Content.ReadAsStringAsync();
                throw new Exception($"API-Request failed: {httpResponse.StatusCode}; {err}");
            }

            var sessionDto = await httpResponse.Content.ReadFromJsonAsync<SessionDto>();
            // A null deserialization result becomes an empty SessionDto, so this path never stores
            // null.
            _sessioninfo = sessionDto ?? new SessionDto();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error fetching contacts: {ex.Message}");
        }
        try
        {
            // Spaltentitel
            ColumnNames = GetCsString("pm_SpaltenBezeichnungen");

            // The four fixed reference styles come first, and the generated row and column entries
            // are appended after them.
            FormatOptions = new List<FormatOption>
                                                            {
                                                            new FormatOption { Key = "A", Value = GetCsString("pm_Buchstaben_Key_Exc") },
                                                            new FormatOption { Key = "1", Value = GetCsString("pm_Ziffern_Key_Exc") },
                                                            new FormatOption { Key = "R1C1", Value = GetCsString("pm_ZeilenSpalten_Key_Num") },
                                                            new FormatOption { Key = "R[1]C[1]", Value = GetCsString("pm_Relative_Key_Num") }
                                                            };
            // Adds thirty row entries, R1 to R30. Each label shows i and i - 1 between page text
            // fragments; for example, R3 shows 3 and 2.
            for (int i = 1; i <= 30; i++)
            {
                FormatOptions.Add(new FormatOption { Key = $"R{i}", Value = $"{GetCsString("pm_Zeilen_Key_Num")}{PageText("y")}{i}{PageText("z")}{i - 1}{PageText("aa")}" });
            }
            for (int i = 1; i < 51; i++)
            {
                // Adds fifty column entries, R$1C1 to R$1C50, whose labels show 900 + i, so C1
                // shows 901 and C50 shows 950.
                FormatOptions.Add(new FormatOption { Key = $"R$1C{i}", Value = $"{GetCsString("pm_Spalten_Key_Num")}{PageText("y")}{(900 + i).ToString()}" });
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        // ####### Berechtigungen
        try
        {
            var reportWrapper = await GetReportConfigAsync();
            if (reportWrapper.Reports != null)
            {
                // Reports are sorted by name for display; if Reports is null, the existing
                // _reports list is left as it was.
                _reports = reportWrapper.Reports.Values
                    .OrderBy(r => r.Name)
                    .ToList();
                await InvokeAsync(StateHasChanged);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        // ####### Lokale Selektionsvorgaben
        try
        {
            // If loading fails, the answers fall back to a new empty UserDialogAnswers, so later
            // code gets an object rather than null.
            _selectedUserAnswers = await GetUserDialogAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"{PageText("h")}{ex.Message}");
            _selectedUserAnswers = new UserDialogAnswers();
        }

        // TreeView
        try
        {
            // Stationen
            var childListDimPrimary = new List<ReportNode>();
            // Each key becomes a child node whose NodeId is a prefix plus the key and whose label
            // comes from a resource name built from the key. Its children start empty and are
            // flagged as not yet loaded.
            foreach (var elementKey in new[] { PageText("o"), PageText("p"), PageText("q"), "Mt", "cs_PC", "cs_CB", "cs_FO", "cs_TN", "cs_Webdesk", "Excel", "Word", "jK_" })
            {
                ReportNode reportNode = new ReportNode { NodeId = $"{PageText("k")}{elementKey}", Id = elementKey ?? "", Name = GetCsString($"{PageText("cs_serviceUI_")}{elementKey}"), Children = new List<ReportNode>(), ChildrenLoaded = false };
                childListDimPrimary.Add(reportNode);
            }
            menus.Add(new ReportNode { NodeId = PageText("l"), Id = "", Name = GetCsString(PageText("m")), Children = childListDimPrimary, ChildrenLoaded = false });

            var childListDimSecli = new List<ReportNode>();
            foreach (var elementKey in new[] { "kS_Sec", "cs_Case", "cs_Fall", "cs_Proc", "cs_Pro2", "cs_FParty", "EF_FaRef", "EF_FsRef", "pc_", "pc_BA1C", "pc_BAuf", "cs_VaRef", "pc_VaBez", "pc_Vap", PageText("ab"), PageText("ac") })
            {
                // This branch uses a different NodeId prefix than the first, which
                // ReportSelectedHandler later checks to choose the title.
                ReportNode reportNode = new ReportNode { NodeId = $"{PageText("n")}{elementKey}", Id = elementKey ?? "", Name = GetCsString($"{PageText("cs_serviceUI_")}{elementKey}"), Children = new List<ReportNode>(), ChildrenLoaded = false };
                childListDimSecli.Add(reportNode);
            }
            menus.Add(new ReportNode { NodeId = PageText("r"), Id = "", Name = GetCsString(PageText("s")), Children = childListDimSecli, ChildrenLoaded = false });

            await InvokeAsync(StateHasChanged);
            // The Excel storage loads only after the tree has been rendered, and it is skipped if
            // building the tree threw.
            await LadeExcelAblageAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    async Task ReportSelectedHandler(ReportNode node)
    {
        selectedReport = node;
        SetLoading(true);
        nodeText = GetCsString(PageText("t"));

        stationLabel = selectedReport.Name;
        // A node without a file name is handled as a new report.
        isNewReport = string.IsNullOrEmpty(selectedReport.FileName);

        // The title prefix depends on which tree branch the node belongs to, detected by the
        // NodeId prefix given to the second branch in OnInitializedAsync.
        nodeTitle = selectedReport.NodeId.StartsWith(PageText("n"))
            ? $"{GetCsString(PageText("u"))}{PageText("y")}{selectedReport.ReportId}{PageText("v")}{selectedReport.Name}"
            : $"{GetCsString(PageText("w"))}{PageText("y")}{selectedReport.ReportId}{PageText("v")}{selectedReport.Name}";

        // All per-report state is reset before the layout loads, so data from the previously
        // selected report cannot carry over.
        _reportDefinitions = new AlriTec.ReportGenerator.ReportDefinitions();
        mappingValidation = null;

        Rows = new List<MappingRow>();
        parameterNameList = new List<string>();
        _lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
        hasLockedSheetName = new HashSet<string>();
        hasLockedExterneQuelle = new HashSet<string>();
        hasLockedDelimiter = new HashSet<string>();

        // Re-renders so the cleared state and loading text show while the layout loads.
        await InvokeAsync(StateHasChanged);

        await LoadReportLayoutAsync(selectedReport.NodeId);

        if (string.IsNullOrEmpty(selectedReport.FileName))
        {
            if (_reportDefinitions?.Note != null && _reportDefinitions.Note.Any())
            {
                // For a new report, the parameter names are copied from the Note list present
                // after the layout load, so later edits to the list leave Note untouched.
                parameterNameList = new List<string>(_reportDefinitions.Note);
            }
        }

        if (!string.IsNullOrEmpty(selectedReport.FileName))
        {
            // Existing reports load their definition, and it is validated only when it has
            // entries. If validation fails, a warning snackbar shows the error count in place of
            // {N} and stays for ten seconds with a close button.
            await LoadReportDefinitionAsync(selectedReport);

            if (_reportDefinitions?.reportDefinition != null && _reportDefinitions.reportDefinition.Any())
            {
                mappingValidation = ValidateReportDefinitionOnLoad();

                if (mappingValidation != null && !mappingValidation.IsValid)
                {
                    SnackbarRef.Add($"{PageText("x")}{GetCsString("pm_ValidationErrorsFound").Replace("{N}", mappingValidation.Errors.Count.ToString())}",
                   Severity.Warning, cfg => { cfg.ShowCloseIcon = true; cfg.VisibleStateDuration = 10000; },
                   null);
                }
            }

            await InvokeAsync(StateHasChanged);
        }
    }
}
