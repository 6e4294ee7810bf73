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
        await ConfigurePluginJsPathResolverAsync();

        string dotnetLibPath = await JS.InvokeAsync<string>(Ji("a", "b", "c", "d"), Ji("j"));

        if (string.IsNullOrEmpty(dotnetLibPath))
        {
            Navigation.NavigateTo("problem", true);
            return;
        }

        var settings_ = await GetSettingsAsync();
        var settings = settings_;
        currentSettings = settings;

        MyBreakAfterPage = currentSettings.Magic.BreakAfterPage;
        MyCandidateStartPart = currentSettings.Magic.CandidateStartPart;
        MyCandidateEndPart = currentSettings.Magic.CandidateEndPart;
        MyDistinctCount = currentSettings.Magic.DistinctCount;
        MyHoldFactor = currentSettings.Magic.HoldFactor;

        MyBufferRecordSize = currentSettings.Config.BufferRecordSize;
        if (!currentSettings.Config.UseBufferReading) MyBufferRecordSize = -1;

        try
        {
            var httpResponse = await AppPluginService.ApiHttpClient.PostAsync("api/session/create", new StringContent(string.Empty, Encoding.UTF8, "application/json"));
            httpResponse.EnsureSuccessStatusCode();
            if (!httpResponse.IsSuccessStatusCode)
            {
                var err = await httpResponse.Content.ReadAsStringAsync();
                throw new Exception($"API-Request failed: {httpResponse.StatusCode}; {err}");
            }

            var sessionDto = await httpResponse.Content.ReadFromJsonAsync<SessionDto>();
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

            FormatOptions = new List<FormatOption>
                                                            {
                                                            new FormatOption { Key = "A", Value = GetCsString("pm_Buchstaben_Key_Exc") },
                                                            new FormatOption { Key = "1", Value = GetCsString("pm_Ziffern_Key_Exc") },
                                                            new FormatOption { Key = "R1C1", Value = GetCsString("pm_ZeilenSpalten_Key_Num") },
                                                            new FormatOption { Key = "R[1]C[1]", Value = GetCsString("pm_Relative_Key_Num") }
                                                            };
            for (int i = 1; i <= 30; i++)
            {
                FormatOptions.Add(new FormatOption { Key = $"R{i}", Value = $"{GetCsString("pm_Zeilen_Key_Num")}{Jn("y")}{i}{Jn("z")}{i - 1}{Jn("aa")}" });
            }
            for (int i = 1; i < 51; i++)
            {
                FormatOptions.Add(new FormatOption { Key = $"R$1C{i}", Value = $"{GetCsString("pm_Spalten_Key_Num")}{Jn("y")}{(900 + i).ToString()}" });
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
            _selectedUserAnswers = await GetUserDialogAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"{Jn("h")}{ex.Message}");
            _selectedUserAnswers = new UserDialogAnswers();
        }

        // TreeView
        try
        {
            // Stationen
            var childListDimPrimary = new List<ReportNode>();
            foreach (var elementKey in new[] { Jn("o"), Jn("p"), Jn("q"), "Mt", "cs_PC", "cs_CB", "cs_FO", "cs_TN", "cs_Webdesk", "Excel", "Word", "jK_" })
            {
                ReportNode reportNode = new ReportNode { NodeId = $"{Jn("k")}{elementKey}", Id = elementKey ?? "", Name = GetCsString($"{Jn("cs_serviceUI_")}{elementKey}"), Children = new List<ReportNode>(), ChildrenLoaded = false };
                childListDimPrimary.Add(reportNode);
            }
            menus.Add(new ReportNode { NodeId = Jn("l"), Id = "", Name = GetCsString(Jn("m")), Children = childListDimPrimary, ChildrenLoaded = false });

            var childListDimSecli = new List<ReportNode>();
            foreach (var elementKey in new[] { "kS_Sec", "cs_Case", "cs_Fall", "cs_Proc", "cs_Pro2", "cs_FParty", "EF_FaRef", "EF_FsRef", "pc_", "pc_BA1C", "pc_BAuf", "cs_VaRef", "pc_VaBez", "pc_Vap", Jn("ab"), Jn("ac") })
            {
                ReportNode reportNode = new ReportNode { NodeId = $"{Jn("n")}{elementKey}", Id = elementKey ?? "", Name = GetCsString($"{Jn("cs_serviceUI_")}{elementKey}"), Children = new List<ReportNode>(), ChildrenLoaded = false };
                childListDimSecli.Add(reportNode);
            }
            menus.Add(new ReportNode { NodeId = Jn("r"), Id = "", Name = GetCsString(Jn("s")), Children = childListDimSecli, ChildrenLoaded = false });

            await InvokeAsync(StateHasChanged);
            await LadeExcelAblageAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    async Task ReportSelectedHandler(ReportNode node)
    {
        kk = node;
        ActiveInformation(true);
        nodeText = GetCsString(Jn("t"));

        stationLabel = kk.Name;
        isNewReport = string.IsNullOrEmpty(kk.FileName);

        nodeTitle = kk.NodeId.StartsWith(Jn("n"))
            ? $"{GetCsString(Jn("u"))}{Jn("y")}{kk.ReportId}{Jn("v")}{kk.Name}"
            : $"{GetCsString(Jn("w"))}{Jn("y")}{kk.ReportId}{Jn("v")}{kk.Name}";

        _reportDefinitions = new AlriTec.ReportGenerator.ReportDefinitions();
        lf = null;

        Rows = new List<MappingRow>();
        parameterNameList = new List<string>();
        _lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
        hasLockedSheetName = new HashSet<string>();
        hasLockedExterneQuelle = new HashSet<string>();
        hasLockedDelimiter = new HashSet<string>();

        await InvokeAsync(StateHasChanged);

        await ThRptAsync(kk.NodeId);

        if (string.IsNullOrEmpty(kk.FileName))
        {
            if (_reportDefinitions?.Note != null && _reportDefinitions.Note.Any())
            {
                parameterNameList = new List<string>(_reportDefinitions.Note);
            }
        }

        if (!string.IsNullOrEmpty(kk.FileName))
        {
            await LoadReportDefinitionAsync(kk);

            if (_reportDefinitions?.reportDefinition != null && _reportDefinitions.reportDefinition.Any())
            {
                lf = ValidateReportDefinitionOnLoad();

                if (lf != null && !lf.IsValid)
                {
                    SnackbarRef.Add($"{Jn("x")}{GetCsString("pm_ValidationErrorsFound").Replace("{N}", lf.Errors.Count.ToString())}",
                   Severity.Warning, cfg => { cfg.ShowCloseIcon = true; cfg.VisibleStateDuration = 10000; },
                   null);
                }
            }

            await InvokeAsync(StateHasChanged);
        }
    }
}
