/*
 * Code-behind logic for the Blazor report page at /Report. On initialization it pulls report data
 * through GarpHelper and builds reportModel, then queues LoadSchedule. A WebSocket loop feeds each
 * received message to ApplyWebSocketMessage, which updates statusText, loadedRows and rowCount and
 * queues UI handlers through InvokeAsync. LoadServerDataWrapped serves the grid: GetOriginalData
 * may append subtotal and grand-total rows, and the result plus the column state are kept in
 * _gridData and _gridState for Excel export. Other helpers match column filters, turn yyMM-N week
 * codes and yyyyMMdd text into dates, and fetch saved dialog answers and report views from the
 * settings API.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Net.WebSockets;
using System.Text.Json;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Services;
using PluginSettings;
using DragEventArgs = Microsoft.AspNetCore.Components.Web.DragEventArgs;

namespace zalvoTro.Report.Pages;

[Route("/Report")]
public partial class Report : ComponentBase, IDisposable
{



    #region 로직 관련

    /// <summary>
    /// Search text bound to the UI; a change is detected by comparing with the backing field
    /// searchText.
    /// </summary>
    private string SearchText
    {
        get => searchText;
        set
        {
            // Only a real change triggers a new search, so setting the same text again does
            // nothing.
            if (searchText != value)
            {
                searchText = value;
                // Queued on the component's dispatcher and not awaited, so the setter returns
                // before the search runs.
                InvokeAsync(OnSearchTextChangedAsync);
            }
        }
    }

    /// <summary>
    /// Removes the server session first, then releases the page's resources.
    /// </summary>
    public void Dispose()
    {
        DeleteSession();
        DisposeResourcesAsync();
    }

    private void DeleteSession()
    {
        try
        {
            // Deletes the session whose id is appended directly to _sessionEndpoint; exceptions
            // thrown inside this block are only logged.
            ApiHttpClient.DeleteAsync(_sessionEndpoint + currentSession.SessionId);
        }
        catch (Exception ex)
        {
            Console.WriteLine(_deleteSessionError + ex.Message);
        }
    }

    private string GetWebSocketUrl()
    {
        // The socket address is _webSocketUrlPrefix, then UserId, then _webSocketUrlSuffix.
        return _webSocketUrlPrefix + UserId + _webSocketUrlSuffix;
    }

    /// <summary>
    /// Adds a page size only when it is larger than every current option. With {10, 25, 50}, 100 is
    /// appended and 30 is ignored. pageSizeOptions must not be empty, because Max throws on an
    /// empty sequence.
    /// </summary>
    private void AddPageSizeOption(int pageSize)
    {
        int maxPageSize = pageSizeOptions.Max();
        if (pageSize > maxPageSize)
        {
            pageSizeOptions = pageSizeOptions.Concat(new[] { pageSize }).ToArray();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            #region 세션 형식으로 가져오는 데이터

            // Builds the preview query for the current report code, using an empty code when
            // PluginParams is null.
            string query = SqlReportHelper.GetPreview(1, PluginParams?.Rptcode ?? string.Empty);
            // Sends only the conditions whose key starts with the reserved report token, mapped to
            // GarpHelper filters. size and page are both 0.
            string? reportDataAsString = GarpHelper.GetData(PluginParams!,
                query,
                size: 0,
                page: 0,
                filters: PluginParams!.Conditions.Where(x => x.Key.StartsWith(zalvoTro.Report.Constants.Keywords.ReserveReportToken))
                                                 .Select(x => new GarpHelper.Filter(Key: x.Key, Value: x.Value))
                                                 .ToList()
            );


            // 서버가 내려준 JSON + 우리가 만든 문자열 구조의 json파일도 읽도록 테스트한다
            reportModel = await ReportGeneratorWrapper.GenerateReport(reportDataAsString);
            // The schedule load is queued and not awaited, so initialization finishes without
            // waiting for it.
            _ = InvokeAsync(LoadSchedule);
            #endregion
        }
        catch (Exception ex)
        {
            // Any failure is written to the console, and reportModel keeps whatever value it had.
            Console.WriteLine("[OnInitializedAsync] Error: " + ex.Message);
        }
    }
    /// <summary>
    /// Registers as client "REPORT.{UserId}" on the report WebSocket, then reads messages until the
    /// server closes the socket or sends an object with isEnd true.
    /// </summary>
    private async Task WaitWebSocketAsync()
    {
        using var ws = new ClientWebSocket();
        var websocketUrl = GetWebSocketUrl();
        Console.WriteLine($"[{DateTime.Now.ToString()}] websocketUrl {websocketUrl})");

        try
        {
            // No cancellation token is used, so the connect and the receives below wait until the
            // socket completes or fails.
            await ws.ConnectAsync(new Uri(websocketUrl), CancellationToken.None);

            // 서버에 초기화 메시지 보내기 (필요 시)
            var initMessage = new { type = "register", clientid = $"REPORT.{UserId}" };
            var initJson = JsonSerializer.Serialize(initMessage);
            var initBytes = System.Text.Encoding.UTF8.GetBytes(initJson);

            // The register message is sent as one complete text frame (endOfMessage true) before
            // any receive.
            await ws.SendAsync(new ArraySegment<byte>(initBytes),
                               WebSocketMessageType.Text,
                               true,
                               CancellationToken.None);

            // 서버 메시지 수신 루프
            var buffer = new byte[80960]; // 80KB
            var socketClosed = false;
            while (ws.State == WebSocketState.Open)
            {
                // A fresh stream per message gathers frames, because one message can arrive in
                // several receives when it is larger than the 80960-byte buffer.
                using var ms = new MemoryStream();
                WebSocketReceiveResult? result;

                do
                {
                    result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    // A Close frame ends the loop, and a close is sent back before leaving.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Closed by client", CancellationToken.None);
                        socketClosed = true;
                        break;
                    }
                    ms.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                // Leaves the outer loop as well, so a partial message is never processed.
                if (socketClosed) break;

                var receivedMessage = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                Console.WriteLine($"[{DateTime.Now.ToString()}] WaitWebSocketAsync receivedMessage: {receivedMessage}");
                // Every complete message goes to the dispatcher first, including the final isEnd
                // object.
                ApplyWebSocketMessage(ref receivedMessage);
                if (!receivedMessage.TrimStart().StartsWith('{')) continue; // row and status messages are not JSON; only an object carries isEnd
                var root = JsonSerializer.Deserialize<JsonElement>(receivedMessage);
                // GetBoolean throws if isEnd is not a JSON boolean; the catch below then logs it
                // and the loop ends.
                if (root.TryGetProperty("isEnd", out var isEndProp) && isEndProp.GetBoolean())
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Closed by client", CancellationToken.None);
                    socketClosed = true;
                    // Keeps the last processing label and duration as they were when the query
                    // finished.
                    _preLockCurrentServiceLabel = _queryProcessing;
                    _preLockServiceDuration = _queryServiceDuration;
                    break;
                }
            }
            // Reached only when the loop ends without an exception, so an error leaves
            // _isWebsocketClosed unchanged.
            _isWebsocketClosed = socketClosed;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"WebSocket error: {ex.Message}");
        }
    }

    /// <summary>
    /// Builds a summary row for any sequence. It copies each ordered key from the first row,
    /// replaces the grouping keys with their sums, and puts a result-count and page-token label in
    /// the first ordered key. It returns null when there are no grouping keys, no rows or no
    /// ordered keys.
    /// </summary>
    private DynamicRow? CreateTotalRow(IEnumerable<DynamicRow> datas, List<string> groupingKeys)
    {
        if (!groupingKeys.Any()) return null;
        if (datas.Count() < 1) return null;

        var sample = datas.First();
        var totalRow = new DynamicRow();

        foreach (var key in GetOrderedKeys())
            totalRow.Values[key] = sample[key];

        foreach (var key in groupingKeys)
        {
            // Cells that do not parse count as zero, so the total covers only the numeric cells.
            decimal total = datas.Sum(d => GetDecimal(d[key]));
            totalRow.Values[key] = total.ToString(totalNumberFormat, CultureInfo.CurrentCulture);
        }

        if (GetOrderedKeys().Any())
        {
            string mergedKey = GetOrderedKeys().First();
            // The ordered keys are joined with the literal text %2C and added at the end of the
            // label text.
            var mergedKeys = string.Join($"%2C", GetOrderedKeys().Select(key => $"{key}"));
            totalRow.Values[mergedKey] = $"{_numberOfResultsFoundToken} {datas.Count()}{_resultsRangeIndicatorPlaceholder}" +
                $"{Localize(_pageNumberToken)}{_separator}{Localize(_totalPagesToken)}" +
                $"{_separator}{mergedKeys}";
        }
        else
        {
            return null;
        }
        totalRow.IsSummaryRow = true;
        return totalRow;
    }

    /// <summary>
    /// Chosen over the IEnumerable overload when a List is passed. It holds only the grouping-key
    /// sums and a localized total label in the first ordered key, and it is returned even when
    /// there are no ordered keys.
    /// </summary>
    private DynamicRow? CreateTotalRow(List<DynamicRow> datas, List<string> groupingKeys)
    {
        DynamicRow totalRow = new DynamicRow();
        if (!groupingKeys.Any()) return null;

        foreach (var key in groupingKeys)
        {
            decimal total = datas.Sum(d => GetDecimal(d[key]));
            totalRow.Values[key] = total.ToString(totalNumberFormat, CultureInfo.CurrentCulture);
        }

        if (GetOrderedKeys().Any())
            totalRow.Values[GetOrderedKeys().First()] = Localize(_totalToken) ?? GarpHelper.sEmpty;
        totalRow.IsSummaryRow = true;
        return totalRow;
    }

    /// <summary>
    /// Parses a cell for summing: removes _separator, then parses with the invariant culture,
    /// allowing a decimal point, thousands separators and a leading sign. Null or text that does
    /// not parse gives 0.
    /// </summary>
    private decimal GetDecimal(string? value)
    {
        if (!decimal.TryParse(value?.Replace(_separator, GarpHelper.sEmpty), NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out decimal result))
        {
            return decimal.Zero;
        }
        return result;
    }

    /// <summary>
    /// Compares a cell with one column filter. The four text operators ignore case.
    /// </summary>
    private bool IsMatchFilter(string value, ColumnFilter filter, ColumnOption option)
    {
        switch ((FilterOperator)filter.Operator)
        {
            case FilterOperator.Contains:
                return value.Contains(filter.Value, StringComparison.OrdinalIgnoreCase);
            case FilterOperator.Equals:
                return value.Equals(filter.Value, StringComparison.OrdinalIgnoreCase);
            case FilterOperator.NotEquals:
                return !value.Equals(filter.Value, StringComparison.OrdinalIgnoreCase);
            case FilterOperator.StartsWith:
                return value.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase);
            case FilterOperator.GreaterThan:
                {
                    // Numeric comparison is used only when the column format is _numberFormat and
                    // both sides parse; otherwise the date check is tried.
                    if (option.Format == _numberFormat
                        && decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal leftNumber)
                        && decimal.TryParse(filter.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal rightNumber))
                    {
                        return leftNumber > rightNumber;
                    }
                    if (option.Format == _dateFormat
                        && ParseDateAnswer(value) is DateTime leftDate
                        && ParseDateAnswer(filter.Value) is DateTime rightDate)
                    {
                        return leftDate > rightDate;
                    }
                    // Falls through to false when neither the number nor the date case applies, so
                    // values that cannot be compared never match.
                    break;
                }
            case FilterOperator.LessThan:
                {
                    if (option.Format == _numberFormat
                        && decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal leftNumber)
                        && decimal.TryParse(filter.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal rightNumber))
                    {
                        return leftNumber < rightNumber;
                    }
                    if (option.Format == _dateFormat
                        && ParseDateAnswer(value) is DateTime leftDate
                        && ParseDateAnswer(filter.Value) is DateTime rightDate)
                    {
                        return leftDate < rightDate;
                    }
                    break;
                }
        }
        // Operators not handled above never match.
        return false;
    }

    /// <summary>
    /// Handles one socket message by its prefix. The first matching branch wins, so the order of
    /// the checks matters. UI work is queued with InvokeAsync and not awaited, and every exception
    /// is logged rather than thrown.
    /// </summary>
    private void ApplyWebSocketMessage(ref string json)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }

            if (json.StartsWith(_row))
            {
                // The text after the first three characters is parsed as a list of int-to-string
                // pairs. Each int key becomes the string column key of a new row.
                var pairs = JsonSerializer.Deserialize<List<KeyValuePair<int, string>>>(json.Substring(3));
                var values = pairs?.ToDictionary(kv => kv.Key.ToString(), kv => kv.Value);
                if (values != null)
                {
                    loadedRows?.Add(new DynamicRow() { Values = values });
                    rowCount++;
                }
                // ReceiveRow is queued even when the pairs were null and no row was added.
                InvokeAsync(ReceiveRow);
            }
            else if (json.StartsWith(_grid))
            {
                // The text after the first five characters is the total count. It replaces
                // rowCount and sets the count status.
                int heights = JsonSerializer.Deserialize<int>(json.Substring(5));
                rowCount = heights;
                statusText = $"{Localize(_result)}{_countPrefix}{heights}{_countSuffix}";
                InvokeAsync(ReceiveRowCount);
                InvokeAsync(ReceiveHeightAdjust);
            }
            else if (json.StartsWith(_reportFilter))
            {
                statusText = Localize(_resultDisplay);
            }
            else if (json.StartsWith(_query))
            {
                statusText = Localize(_queryExecute);
                InvokeAsync(ReceiveQueryExecute);
            }
            else if (json.StartsWith(_excelDown))
            {
                statusText = Localize(_excelDownLoad);
                InvokeAsync(ReceiveExcelDownload);
            }
            else if (!json.StartsWith(_ignore))
            {
                if (json.StartsWith(_reportView))
                {
                    // Reads the view index as a JSON string after the first five characters. The
                    // code then puts two or three characters of reportModel.Id before it, chosen
                    // by the Id prefix.
                    string index = JsonSerializer.Deserialize<string>(json.Substring(5));
                    reportModel.Index = index;
                    if (reportModel.Id.StartsWith(_shortIdPrefix))
                    {
                        reportModel.Index = reportModel.Id.Substring(2, 2) + index;
                    }
                    // Both prefix checks run, so when the Id matches both, the three-character
                    // form is kept.
                    if (reportModel.Id.StartsWith(_longIdPrefix))
                    {
                        reportModel.Index = reportModel.Id.Substring(2, 3) + index;
                    }
                    // The combined index is used as a localization key, and the localized text
                    // becomes both the index and the label.
                    reportModel.Index = Localize(_indexKeyPrefix + reportModel.Index);
                    _indexLabel = Localize(_indexLabelKey) + _separator + reportModel.Index;
                    InvokeAsync(ReceiveReportView);
                }
                else if (json.Equals(_fetchQuery))
                {
                    SetProcessing(false);
                    statusText = GarpHelper.sEmpty;
                    InvokeAsync(ResetQueryResult);
                    InvokeAsync(ReceiveQuery);
                }
                else if (json.Equals(_reload))
                {
                    SetProcessing(false);
                    statusText = GarpHelper.sEmpty;
                    InvokeAsync(ResetReloadResult);
                    InvokeAsync(ReceiveReload);
                }
                else if (json.StartsWith(_message))
                {
                    // The body after seven characters is split on commas. At least five parts are
                    // needed; fewer throws, and the catch logs it, so no message is shown.
                    string[] parts = (json.Length > 7 ? json.Substring(7) : json).Split(',', StringSplitOptions.TrimEntries);
                    string message = Localize(_messageTemplate)
                        .Replace(_placeholder0, parts[0])
                        .Replace(_placeholder1, parts[1])
                        .Replace(_placeholder2, parts[2])
                        .Replace(_placeholder3, parts[3])
                        .Replace(_placeholder4, parts[4]);
                    SetProcessing(false);
                    statusText = GarpHelper.sEmpty;
                    InvokeAsync(() => ShowMessageAsync(message));
                }
                else if (statusText != json)
                {
                    statusText = json;
                    InvokeAsync(ReceiveStatusAsync);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(_applyMessageError + ex.Message);
        }
    }

    /// <summary>
    /// Finds the display name for a field, ignoring case, and falls back to the field itself when
    /// no column matches.
    /// </summary>
    private string GetColumnNameByField(string field)
    {
        return columnOptions.FirstOrDefault(c => string.Equals(field, c.Field, StringComparison.OrdinalIgnoreCase))?.Name
            ?? field;
    }

    /// <summary>
    /// Data provider for the grid. It fetches rows, makes sure _settings exists, lets
    /// ReportGeneratorWrapper page the data and return updated settings, and stores the result for
    /// Excel export.
    /// </summary>
    private async Task<GridData<DynamicRow>> LoadServerDataWrapped(GridState<DynamicRow> state)
    {
        try
        {
            var currentState = new GridState<DynamicRow>
            {
                Page = state.Page,
                PageSize = state.PageSize,
            };
            GridData<DynamicRow>? gridData = new GridData<DynamicRow>()
            {
                Items = await GetOriginalData()
            };
            // Default settings are built only while no PageDisplayRow is stored, so settings the
            // wrapper returns later are kept across calls.
            if (_settings?.PageDisplayRow==null)
            {
                _settings = new Settings()
                {
                    PageDisplayRow = PageDisplayRow,
                    HasSummaryRowAtBottom = false,
                    UiSetting = zalvoTro.Report.Initialization.InitializationUiSettings(UiSettingKey, _gridData, _gridState, Localize).Items,
                    UiSettingCodeForReset = zalvoTro.Report.Initialization.InitializationUiSettings(UiSettingKey, _gridData, _gridState, Localize).Items[0].UiSettingCode,
                    Columns = new List<SelectedColumn>() { }
                };
            }

            // Copies the page row count from the settings back to the page and queues a redraw.
            PageDisplayRow = _settings.PageDisplayRow;
            _ = InvokeAsync(StateHasChanged);


            Console.WriteLine($"[LoadServerData] Server.Request.Before.");
            (GridData<DynamicRow> gridDataV, _settings) = await ReportGeneratorWrapper.LoadServerData(state, _settings, gridData, zalvoTro.Report.Initialization.InitializationUiSettings(UiSettingKey, _gridData, _gridState, Localize));
            gridData = gridDataV;
            Console.WriteLine($"[LoadServerData] ReportGenerator.SetUiColumn.");

            // 결과 그리드 데이터 보관(Excel 다운로드 DataSource 로 사용)
            _gridData = new GridData<DynamicRow> { Items = gridData.Items.ToList() };
            // 현재 그리드 상태(컬럼 구성/순서) 보관 → Excel 다운로드 시 화면 해제 후에도 보이는 컬럼(보기 설정에서 선택한 컬럼)과 컬럼 순서대로 내보낸다.
            _gridState = ReportGeneratorWrapper.SetUiColumn(state, _gridState);

            return gridData;
        }
        catch (Exception e)
        {
            // On failure the grid state is rebuilt and an empty grid is returned, so the page
            // still renders.
            _gridState = GetGrid(GetItems());
            return new GridData<DynamicRow>()
            {
                Items = new List<DynamicRow>() { }
            };
        }
    }

    /// <summary>
    /// Gets all rows. When summary rows are turned on, it also adds calculated values, subtotals
    /// per category and a grand total.
    /// </summary>
    private async Task<List<DynamicRow>> GetOriginalData()
    {
        // Sub data is reset before the rows are loaded.
        GarpHelper.ResetSubData();
        var items = await GetItems();

        if (_settings!.HasSummaryRowAtBottom)
        {
            var categoryKey = zalvoTro.Report.Helper.GetCategoryKey(GetOrderedKeys());
            items = GetCalculatedOriginDataSource(items.ToList());

            if (!string.IsNullOrWhiteSpace(categoryKey) && _hasCategory)
            {
                // Subtotals are appended before the grand total is computed, so GetGrandTotal
                // receives the list that already includes them.
                var subtotals = ReportGeneratorWrapper.GetSubtotals(items.ToList(), categoryKey, GetOrderedKeys());
                items = items.Concat(subtotals);

                var grandTotal = ReportGeneratorWrapper.GetGrandTotal(items.ToList(), categoryKey, GetOrderedKeys(), Localize(_totalToken));
                items = items.Concat(grandTotal);

                // Subtotal labels are localized last, after all summary rows are in place.
                items = ReportGeneratorWrapper.TranslateSubtotals(items, categoryKey, v => Localize(v));
            }
            else if (_hasCategory)
            {
                // With categories but no category key, the rows are regrouped by GetDataRow
                // instead.
                items = GetDataRow(categoryKey, items);
            }
        }
        return items.ToList();
    }










































    /// <summary>
    /// 문자열로 필터값이 전달됐을 때 datetime형식은 yyyyMMdd, 주차/주차형인 경우 yyMM-[N]로 형변환함
    /// Blazor Input은 형식에 맞는 UI/UX 제공함
    /// </summary>
    private string ConvertFilterValue(string filterValue)
    {
        // Turns a filter string into yyyy-MM-dd. Null or blank input gives an empty string, and
        // any other input that cannot be converted is returned unchanged, without trimming.
        var trimmedValue = filterValue?.Trim();

        if (string.IsNullOrWhiteSpace(trimmedValue))
        {
            return string.Empty;
        }

        // A six-character yyMM-N value is read as week N, counted from the Monday on or before the
        // first day of month MM of year 20yy. Example: 2403-2 gives Friday 2024-03-01, then Monday
        // 2024-02-26, plus 7 days, which is 2024-03-04.
        if (trimmedValue.Length == 6 && trimmedValue.Contains('-'))
        {
            var parts = trimmedValue.Split('-');
            if (parts.Length == 2 &&
                int.TryParse(parts[0].Substring(0, 2), out int year) &&
                int.TryParse(parts[0].Substring(2, 2), out int month) &&
                int.TryParse(parts[1], out int week))
            {
                try
                {
                    int fullYear = 2000 + year;
                    DateTime firstDayOfYear = new DateTime(fullYear, month, 1);
                    int diffToMonday = DayOfWeek.Monday - firstDayOfYear.DayOfWeek;
                    // diffToMonday runs from -5 to 1. A positive value (a Sunday) becomes -6, so
                    // the start always moves back to a Monday and never forward.
                    DateTime firstMondayOfYear = firstDayOfYear.AddDays(diffToMonday > 0 ? diffToMonday - 7 : diffToMonday);
                    DateTime targetMonday = firstMondayOfYear.AddDays((week - 1) * 7);

                    return targetMonday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }
        }

        // Eight-digit dates are only reformatted; for example, 20240315 becomes 2024-03-15.
        if (DateTime.TryParseExact(trimmedValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
        {
            return parsedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        return filterValue!;
    }

    /// <summary>
    /// Uses the same week and yyyyMMdd rules as ConvertFilterValue but returns the DateTime. It
    /// returns null for blank input or input it cannot parse.
    /// </summary>
    private DateTime? GetDateTimeValue(string value)
    {
        var trimmedValue = value?.Trim();

        if (string.IsNullOrWhiteSpace(trimmedValue))
        {
            return null;
        }

        if (trimmedValue.Length == 6 && trimmedValue.Contains('-'))
        {
            var parts = trimmedValue.Split('-');
            if (parts.Length == 2 &&
                int.TryParse(parts[0].Substring(0, 2), out int year) &&
                int.TryParse(parts[0].Substring(2, 2), out int month) &&
                int.TryParse(parts[1], out int week))
            {
                try
                {
                    int fullYear = 2000 + year;
                    DateTime firstDayOfYear = new DateTime(fullYear, month, 1);
                    int diffToMonday = DayOfWeek.Monday - firstDayOfYear.DayOfWeek;
                    DateTime firstMondayOfYear = firstDayOfYear.AddDays(diffToMonday > 0 ? diffToMonday - 7 : diffToMonday);
                    return firstMondayOfYear.AddDays((week - 1) * 7);
                }
                catch
                {
                }
            }
        }

        if (DateTime.TryParseExact(trimmedValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
        {
            return parsedDate;
        }

        return null;
    }





















    /// <summary>
    /// Reads a yyyyMMdd date. The _allValue marker, compared after trimming, stands for the
    /// far-future date 2099-12-31, so it works as an upper bound that includes every date.
    /// </summary>
    private DateTime? TryParseDateFromText(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        if (text.Trim() == _allValue)
        {
            return new DateTime(2099, 12, 31);
        }

        // This exact parse uses the untrimmed text, so only the _allValue check accepts
        // surrounding spaces.
        if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
        {
            return parsedDate;
        }

        return null;
    }

    /// <summary>
    /// Replaces the dialog answer with the date in yyyyMMdd form; a null date clears it to an empty
    /// string.
    /// </summary>
    private void AppendDateFilter(ReportDialog dialog, DateTime? date)
    {
        dialog.Answer = date?.ToString("yyyyMMdd", CultureInfo.InvariantCulture) ?? string.Empty;
    }

























    /// <summary>
    /// True only when an entry exists for the id and is marked locked.
    /// </summary>
    private bool IsLocked(string textId)
    {
        return lockedDialogAnswers.TryGetValue(textId, out var a) && a.IsLocked;
    }

    private bool HasUserDialogAnswer(string textId)
    {
        return _userDialogAnswerKeys.Contains(textId);
    }

    /// <summary>
    /// Returns a new default entry when the id has none, so callers never get null.
    /// </summary>
    private LockedDialogAnswer GetLockedAnswer(string textId)
    {
        return lockedDialogAnswers.TryGetValue(textId, out var a) ? a : new LockedDialogAnswer();
    }

    /// <summary>
    /// Fetches the company- and project-wide locked answers for this report. It returns a new empty
    /// object when the body is JSON null, and null on an error status or an exception, so callers
    /// must check for null.
    /// </summary>
    private async Task<GlobalLockedDialogAnswers> LoadGlobalLockedDialogAnswers()
    {
        try
        {
            var res = await ApiHttpClient.GetAsync($"{apiURL + _reportsettinglockeddialoganswer}?companyCode={CompanyCode}&projectCode={PluginParams!.Projcode}&menuReportCode={PluginParams!.Rptcode}");
            if (res.IsSuccessStatusCode)
            {
                return JsonSerializer.Deserialize<GlobalLockedDialogAnswers>(await res.Content.ReadAsStringAsync())
                    ?? new GlobalLockedDialogAnswers();
            }

            Console.WriteLine($"[LoadGlobalLockedDialogAnswers] API {res.StatusCode}: {await res.Content.ReadAsStringAsync()}");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[LoadGlobalLockedDialogAnswers] {ex.Message}");
        }
        return null;
    }

    /// <summary>
    /// Copies each locked answer into the first dialog whose Question text is the same. Answers
    /// with no matching question are skipped.
    /// </summary>
    private void ApplyGlobalLockedDialogAnswers()
    {
        foreach (var a in lockedDialogAnswers.Values.Where(x => x.IsLocked))
        {
            var dlg = reportModel.Dialog.FirstOrDefault(x => x.Question == a.Question);
            if (dlg != null)
            {
                dlg.Answer = a.Answer;
            }
        }
    }

    /// <summary>
    /// Fetches this user's saved dialog answers. The null rules are the same as for the global
    /// load: null on failure, an empty object for a JSON null body.
    /// </summary>
    private async Task<UserDialogAnswers> LoadUserDialogAnswers()
    {
        try
        {
            var res = await ApiHttpClient.GetAsync($"{apiURL + _reportsettinguserdialoganswer}?companyCode={CompanyCode}&reportCode={PluginParams!.Rptcode}&userCode={UserId}");
            if (res.IsSuccessStatusCode)
            {
                return JsonSerializer.Deserialize<UserDialogAnswers>(await res.Content.ReadAsStringAsync())
                    ?? new UserDialogAnswers();
            }
            Console.WriteLine($"[LoadUserDialogAnswers] API {res.StatusCode}: {await res.Content.ReadAsStringAsync()}");

        }
        catch (Exception ex)
        {
            Console.WriteLine($"[LoadUserDialogAnswers] {ex.Message}");
        }
        return null;
    }

    /// <summary>
    /// Fetches this user's saved report views for the report code. It returns null on an error
    /// status or an exception.
    /// </summary>
    private async Task<UserReportViews> LoadUserReportViews()
    {
        try
        {
            var res = await ApiHttpClient.GetAsync($"{apiURL + _reportsettinguserreportview}?companyCode={CompanyCode}&reportCode={PluginParams!.Rptcode}&userCode={UserId}");
            if (res.IsSuccessStatusCode)
            {
                return JsonSerializer.Deserialize<UserReportViews>(await res.Content.ReadAsStringAsync())
                    ?? new UserReportViews();
            }
            Console.WriteLine($"[LoadUserReportViews] API {res.StatusCode}: {await res.Content.ReadAsStringAsync()}");

        }
        catch (Exception ex)
        {
            Console.WriteLine($"[LoadUserReportViews] {ex.Message}");
        }
        return null;
    }
    #endregion
}
