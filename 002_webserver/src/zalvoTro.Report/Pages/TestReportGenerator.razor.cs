/*
 * Page component that loads report data through the local bridge, builds the scenario and template
 * lists shown on screen, and sends init and create-report requests to the Report bridge API.
 * OnInitialized starts LoadReports, whose callback fills Data and the entry lists and clears the
 * loading flag; AvailableReports then filters Data's keys by the visibility flags in Model.Key.
 * Report requests go through ApiAsync, which uses _apiCts as an in-flight marker so a second
 * request is refused while one is pending. Dispose detaches the JS event handler and cancels any
 * pending request.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugins.Contracts;
using Plugins.Shared;
using PluginServer.Core.Component;
using PluginServer.Core.Providers.Toast;
using PluginServer.Core.Providers.Dialog;
using zalvoTro.Report.Models;
using zalvoTro.Report.Components;

namespace zalvoTro.Report.Pages;

/// <summary>
/// 보고서 페이지의 코드 비하인드입니다.
/// </summary>
[Route("/TestReportGenerator")]
public partial class TestReportGenerator : ComponentBase, IDisposable
{
    /// <summary>
    /// Non-null and not yet cancelled means a report request is in flight; ApiAsync checks this
    /// before starting and cancels it when the response arrives or after five minutes.
    /// </summary>
    private CancellationTokenSource? _apiCts;
    private static readonly JsonSerializerOptions _jsonOptions = new() { WriteIndented = true, PropertyNameCaseInsensitive = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

    private ReportData Data { get; set; } = new();
    private bool loading = false;
    private bool isRunning = false;

    /// <summary>
    /// Holds only the first sub-template entry with a non-blank Title, unlike ScenarioReportList
    /// below, which holds the report template folder entries.
    /// </summary>
    private List<ReportEntry> ScenarioReportsList = new();
    private List<ReportEntry> ReportTemplateList = new();
    private List<ReportEntry> ScenarioReportList = new();

    /// <summary>
    /// Recomputed on every read, so a change to Model.Key shows up on the next render without
    /// reloading.
    /// </summary>
    private List<string> AvailableReports
    {
        get
        {
            // A missing entry for Model.Id gives an empty dictionary, so the list is empty rather
            // than throwing.
            var reports = Data.Reports.TryGetValue(Model.Id, out var r) ? r : new();
            // 렌더링마다 보이는 키의 플래그(Model.Key.is_visible)를 확인합니다.
            return reports.Keys
                .Where(k => (Model.Key?.TryGetValue(k.ToLower() + "_is_visible", out var v) == true && v == "1") ||
                            k.Equals(AppStrings.MainReportNames.폴더_가져오기, StringComparison.OrdinalIgnoreCase) ||
                            k.Equals(AppStrings.MainReportNames.시나리오별_보고서, StringComparison.OrdinalIgnoreCase) ||
                            k.Equals(AppStrings.MainReportNames.보고서_작성, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }
    }

    /// <summary>
    /// loading is set before LoadReports so the page shows its busy state until the bridge callback
    /// clears it in its finally block.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        loading = true;
        LoadReports();
        JsService.JsEvent += OnJsEvent;
    }

    /// <summary>
    /// Reports.json을 읽어 보고서 데이터를 초기화하고, 화면에 전달할 목록(ScenarioReportsList / ScenarioReportList / ReportTemplateList)을 구성합니다.
    /// - 보고서 템플릿(T_보고서_템플릿)은 is_visible에 따라 비어있을 수 있으므로 JSON에 항목이 없으면 코드로 주입합니다.
    /// - ScenarioReportsList: 시나리오별 보고서 패널에 표시할 엔트리
    /// </summary>
    private async void LoadReports()
    {
        // The work happens in the callback; the await only covers issuing the bridge call, so
        // LoadReports returns before the data is parsed.
        await JsService.CallLocalBridgeApi(
            Source: "LocalScenario",
            Method: "get",
            ApiName: "Reports.json",
            Body: new { },
            Callback: async (data) =>
            {
                try
                {
                    // The callback may run outside the renderer's context, so UI state changes are
                    // marshalled through InvokeAsync.
                    _ = InvokeAsync(() => { loading = true; StateHasChanged(); });

                    // 최신 규칙/스키마가 반영되도록 설계서 원본을 즉시 동기화합니다.
                    ReportInitializerService.Initialize(true);
                    await Task.Delay(50);

                    var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                    // API 응답 구조 유연하게 처리: {"Body":{...}} 또는 직접 ReportData 형태
                    try
                    {
                        // Accepts both a wrapped response {"Body":{...}} and a bare ReportData
                        // object; for example {"Body":{"Reports":{}}} is deserialized from the
                        // inner Body text.
                        using var doc = JsonDocument.Parse(data);
                        if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("Body", out var body))
                        {
                            var bodyStr = body.GetRawText();
                            Data = JsonSerializer.Deserialize<ReportData>(bodyStr, opts) ?? new ReportData();
                        }
                        else
                        {
                            Data = JsonSerializer.Deserialize<ReportData>(data, opts) ?? new ReportData();
                        }
                    }
                    catch
                    {
                        // 파싱 실패 시 안전하게 빈 객체로 초기화
                        Data = new ReportData();
                    }

                    // ScenarioReportsList 초기화 (시나리오별 보고서)
                    // sub title(대문)이 있으면 왼쪽 패널에 대문을 먼저 보여줌
                    ScenarioReportsList.Clear();
                    try
                    {
                        // If the sub-template folder has no entry with a Title,
                        // ScenarioReportsList stays empty.
                        var subList = (await ReportInitializerService.GetFolderListAsync(AppStrings.SubTemplateFolder)).ToList();
                        var first = subList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Title));
                        if (first != null) ScenarioReportsList.Add(first);

                        var templateList = (await ReportInitializerService.GetFolderListAsync(AppStrings.ReportTemplateFolder)).ToList();
                        // An empty report template folder still yields one default, unchecked
                        // entry so the panel has something to select.
                        if (!templateList.Any()) templateList.Add(new ReportEntry(AppStrings.DefaultReportItem, false));
                        ScenarioReportList = templateList;
                    }
                    catch
                    {
                        // On any failure above, both lists end up referring to the same report
                        // template list instance.
                        ScenarioReportsList = (await ReportInitializerService.GetFolderListAsync(AppStrings.ReportTemplateFolder)).ToList();
                        ScenarioReportList = ScenarioReportsList;
                    }

                    // ReportTemplateList 초기화 (T_보고서_템플릿)
                    var templates = await ReportInitializerService.GetFolderListAsync(AppStrings.TemplateFolder);
                    ReportTemplateList = templates.ToList();
                    // 비어있으면 코드로 기본 항목 주입 — "" 는 content 누락 시 fill_body가 에러나므로 with_fill_body.txt 로 채움
                    if (!ReportTemplateList.Any())
                    {
                        // Keeps content non-empty for create requests, since an empty content
                        // breaks fill_body on the report side.
                        ReportTemplateList.Add(new ReportEntry("with_fill_body.txt", false));
                    }

                }
                catch (Exception ex)
                {
                    // 로그를 남겨서 디버깅 가능하게
                    Console.WriteLine($"[LoadReports] Error: {ex}");
                }
                finally
                {
                    // Runs whether or not parsing failed, so the page never stays stuck in the
                    // loading state.
                    _ = InvokeAsync(() => { loading = false; StateHasChanged(); });
                }
            }
        );


    }

    private async Task OnClickInitFiles()
    {
        var dialog = DialogService.Open<TemplateFileCntEditor>("", new DialogOptions()
        {
            Position = DialogPosition.Center,
            MaxWidth = MaxWidth.ExtraSmall,
            FullWidth = true
        });
        var result = await dialog.Result;
        // A null result has Canceled not equal to true, so it is reported with the done suffix,
        // the same as a confirmed dialog.
        Toast.Show(Model.GetValueString(AppStrings.InitFilesLabel) + (result?.Canceled == true ? AppStrings.CancelSuffix : AppStrings.DoneSuffix));
    }

    private async Task OnClickReportCreateSample()
    {
        var aiModel = Model.GetValueString(AppStrings.AiModelKey);
        var promptMessage = new List<AiPromptData.Message>
        {
            new AiPromptData.Message {
                Role = PluginConstValues.AiMessageRoles.System,
                Content = string.Format(AppStrings.AiSystemPrompt, ProviderContext.ProjectInfo?.FilePath, ProviderContext.ProjectInfo?.GetValueString(AppStrings.TestExecutionIdLabel))
            },
            new AiPromptData.Message {
                Role = PluginConstValues.AiMessageRoles.User,
                Content = String.Format(AppStrings.AiUserPrompt, JsonSerializer.Serialize(
                    Data,
                    new JsonSerializerOptions
                    {
                        WriteIndented = true,
                        PropertyNameCaseInsensitive = true,
                        ReferenceHandler = ReferenceHandler.IgnoreCycles
                    }
                ))
            },
        };
    }

    #region 서버에 API 요청 모음
    /// <summary>
    /// API 기반 비동기 작업의 공통 래퍼입니다.
    /// </summary>
    /// <param name="updateFlag">작업 시작 시 true, 완료 후 false로 설정되는 실행 상태 플래그</param>
    /// <param name="apiPath">Local Bridge API 경로 (예: "Report/Analysis")</param>
    /// <param name="body">요청 body에 포함할 데이터</param>
    /// <param name="onSuccess">성공 시 반환된 JSON 문자열 처리 콜백</param>
    /// <param name="errorMsg">실패 시 Toast로 표시할 메시지</param>
    private async Task ApiAsync(Action<bool> updateFlag, string apiPath, object body, Func<string, Task> onSuccess, string errorMsg, string toastMessage)
    {
        // A source that has been cancelled, whether by a response or by its five-minute timeout,
        // no longer blocks, so a lost callback unblocks new requests after five minutes.
        if (_apiCts != null && !_apiCts.IsCancellationRequested)
        {
            Toast.Show("중복 요청 봉쇄", "이전 보고서 작업이 아직 완료되지 않았습니다. 완료 후 다시 시도해주세요.");
            return;
        }


        updateFlag(true);
        // The timeout only marks the request as finished for the duplicate check; it does not
        // abort the bridge call itself.
        _apiCts = new CancellationTokenSource(TimeSpan.FromMinutes(5));

        await JsService.CallLocalBridgeApi(
        Source: "Report",
        Method: "post",
        ApiName: apiPath,
        Body: body,
        Callback: async (res) =>
        {
            using var doc = JsonDocument.Parse(res);
            // A top-level "error" property marks a failed call, and onSuccess is skipped; any
            // other JSON object or value counts as success.
            if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("error", out var error))
                Toast.Show(errorMsg, error.ToString());
            else
            {
                await onSuccess(res);
                // An empty toastMessage falls back to the path, e.g. "init 완료" for the init
                // request.
                Toast.Show("보고서 알림", string.IsNullOrEmpty(toastMessage) ? $"{apiPath} 완료" : toastMessage);
            }
            // Cancelling here releases the duplicate-request guard for the next ApiAsync call.
            _apiCts?.Cancel();
            updateFlag(false);
        }
        );
    }

    /// <summary>보고서 초기화</summary>
    private Task OnClickInitReport() =>
        ApiAsync(v => isRunning = v, "init", new { iso = Model.GetValueString("iso"), project_path = ProviderContext.ProjectInfo?.FilePath ?? "" },
            _ => Task.CompletedTask, AppStrings.ReportInitFailMsg, AppStrings.ReportInitStartMsg);

    /// <summary>보고서 생성</summary>
    private Task OnClickCreateReport() =>
        ApiAsync(v => isRunning = v, "report", new
        {
            iso = Model.GetValueString("iso"),
            project_path = ProviderContext.ProjectInfo?.FilePath ?? "",
            timecut = DateTime.Now.ToString("yyyyMMdd_HHmmss"),
            gpt_reference = (Data.ReferenceChecked.Count > 0) ? string.Join(",", Data.ReferenceChecked) : AppStrings.NoReference,
            ai_model = Model.GetValueString(AppStrings.AiModelKey),
            content = ReportTemplateList.FirstOrDefault(e => e.IsChecked)?.Template ?? "",
            logo_path = Model.GetValue("logo_path")
        }, _ => Task.CompletedTask, AppStrings.ReportCreateFailMsg, AppStrings.ReportCreateStartMsg);

    #endregion

    // 이 컴포넌트에서 생성한 리소스 해제
    public void Dispose()
    {
        // Unsubscribing stops the shared JsService from calling back into this component after it
        // is removed.
        JsService.JsEvent -= OnJsEvent;
        // Cancelling marks any pending request as finished; its callback can still arrive later.
        _apiCts?.Cancel();
        _apiCts?.Dispose();
        GC.SuppressFinalize(this);
    }
}
