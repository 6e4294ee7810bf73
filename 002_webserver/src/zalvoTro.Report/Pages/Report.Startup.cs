/*
 * Runs the report page's startup and its user actions. On initialization it checks browser storage
 * for a token, posts for the current session, and applies saved user settings, falling back to
 * defaults. It then loads dialog answers, report views and the stored report result JSON, and
 * builds the column options and the visible column set from that JSON. Most steps catch their own
 * exceptions and fall back to empty objects, so the page still renders. The dialog, view and save
 * handlers call shared Remove, Load and Save members, then request a re-render through
 * InvokeAsync(StateHasChanged).
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using PluginSettings;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
    private async Task ConfirmRemoveAsync(string escaped)
    {
        // The localized message is cast to MarkupString after the name is substituted in, so the
        // combined text is rendered as HTML rather than as plain text.
        var result = await DialogService.ShowMessageBox(
            Localize(Common.ConfirmTitle),
            (MarkupString)Localize(Common.ConfirmMessage).Replace(Common.NamePlaceholder, escaped),
            Localize(Common.YesText),
            Localize(Common.NoText),
            null,
            new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small });

        // ShowMessageBox returns a nullable bool, so only an explicit yes (true) removes; false or
        // null leaves everything unchanged.
        if (result == true)
        {
            await RemoveAsync(escaped);
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task ApplySelectionAsync(string escaped)
    {
        await LoadAsync(escaped);
        // The load-view dialog is closed only after loading finishes, so the following re-render
        // hides it and shows the loaded view together.
        _showLoadViewDialog = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task SaveAndRefreshAsync(string escaped)
    {
        await SaveAsync(escaped, true);

        await InvokeAsync(StateHasChanged);
    }

    private async Task InitializeAsync()
    {
        await PrepareAsync();

        // A missing or empty token forces a full page load of the login URL, and the return skips
        // all session, settings and report loading.
        if (string.IsNullOrEmpty(await JSRuntime.InvokeAsync<string>(Common.GetItemFunction, Common.TokenKey)))
        {
            Navigation.NavigateTo(Common.LoginUrl, true);
            return;
        }

        try
        {
            // Posts an empty JSON body; if the call or the status check fails, the error is logged
            // and currentSession keeps its previous value, while a null response body becomes a
            // new SessionDto.
            var response = await GARPAppPluginService.ApiHttpClient.PostAsync(
                Common.SessionEndpoint,
                new StringContent(string.Empty, Encoding.UTF8, Common.JsonMediaType));
            response.EnsureSuccessStatusCode();
            currentSession = await response.Content.ReadFromJsonAsync<SessionDto>() ?? new SessionDto();
        }
        catch (Exception ex)
        {
            Console.WriteLine(Common.SessionErrorPrefix + ex.Message);
        }

        try 
        {
            var 기본설정 = await LoadSettingsAsync(Common.DefaultSettingsKey) ?? new Settings();
            // Fallback chain: user settings, then the default-key settings, then a new Settings
            // object.
            var 저장설정 = await LoadSettingsAsync(GetUserSettingsKey()) ?? 기본설정;
            if (저장설정?.Report != null)
            {
                configuredPageSize = 저장설정.Report.RowsPerPage;
                // Only a positive page size replaces rowsPerPage; for example, 0 is still stored
                // in configuredPageSize but leaves rowsPerPage as it was.
                if (configuredPageSize > 0)
                {
                    rowsPerPage = configuredPageSize;
                }
                if (!string.IsNullOrWhiteSpace(저장설정.Report.SummaryBackgroundColor))
                {
                    _summaryBackgroundColor = 저장설정.Report.SummaryBackgroundColor;
                }
                if (!string.IsNullOrWhiteSpace(저장설정.Report.SummaryTextColor))
                {
                    _summaryTextColor = 저장설정.Report.SummaryTextColor;
                }
                _validationOnRun = 저장설정.Report.ValidationOnRun;

                // GRID SETTINGS
                _gridDense = 저장설정.Report.GridDense;
                _gridHover = 저장설정.Report.GridHover;
                _gridBordered = 저장설정.Report.GridBordered;
                _gridStriped = 저장설정.Report.GridStriped;
                _gridElevation = 저장설정.Report.GridElevation;
                _gridClass = 저장설정.Report.GridClass;
            }
            if (저장설정?.Export != null)
            {
                _autoSizeExcel = 저장설정.Export.AutoSizeExcel;
                _buttonExcel = 저장설정.Export.ButtonExcel;
                _buttonPdf = 저장설정.Export.ButtonPDF;
                _buttonJson = 저장설정.Export.ButtonJSON;
            }
        }
        catch {}
            // On failure the error is logged and an empty UserDialogAnswers is used, so later code
            // never sees null here.
            try { userDialogAnswers = await LoadDialogAnswersAsync(); } catch (Exception ex) { Console.WriteLine(Common.DialogAnswersErrorPrefix + ex.Message); userDialogAnswers = new UserDialogAnswers(); }

        try { userReportViews = await LoadReportViewsAsync(); } catch (Exception ex) { Console.WriteLine(Common.ReportViewsErrorPrefix + ex.Message); userReportViews = new UserReportViews(); }

        SetLoading(true);

        statusText = Localize(Common.LoadingText);
        await InvokeAsync(StateHasChanged);
        try
        {
            statusText = Localize(Common.ReadyText);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        var 리포트결과 = await JSRuntime.InvokeAsync<string>(Common.GetItemFunction, Common.ReportResultKey);
        reportJson = 리포트결과;
        // Missing or empty stored JSON, or JSON that deserializes to null, yields a new empty
        // ReportModel.
        reportModel = (string.IsNullOrEmpty(reportJson) ? null : System.Text.Json.JsonSerializer.Deserialize<ReportModel>(reportJson)) ?? new ReportModel();

        // Date is always overwritten with the current time, Dialog is reset, and Data is made
        // non-null so the Select below cannot hit null.
        reportModel.Date = DateTime.Now.ToString(Common.DateFormat);
        reportModel.Dialog = new List<ReportDialog>();
        reportModel.Data ??= new List<ReportColumn>();

        // 읽기
        try
        {
            var lockedJson = await JSRuntime.InvokeAsync<string>(Common.GetItemFunction, Common.LockedAnswersKey);
            if (!string.IsNullOrWhiteSpace(lockedJson))
            {
                // lockedDialogAnswers is replaced only when the stored value is non-blank;
                // otherwise it keeps whatever it held before.
                lockedDialogAnswers = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, LockedDialogAnswer>>(lockedJson)
                            ?? new Dictionary<string, LockedDialogAnswer>();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(Common.LockedAnswersErrorPrefix + ex.Message);
            lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
        }

        try
        {
            var 수집 = await JSRuntime.InvokeAsync<string>(Common.GetItemFunction, Common.SavedKeysKey);
            if (!string.IsNullOrWhiteSpace(수집))
            {
                // As with the locked answers, a blank stored value leaves lockHash unchanged, and
                // a read or parse error resets it to an empty set.
                lockHash = System.Text.Json.JsonSerializer.Deserialize<HashSet<string>>(수집)
                        ?? new HashSet<string>();
            }
        }

        catch (Exception ex)
        {
            Console.WriteLine(Common.SavedKeysErrorPrefix + ex.Message);
            lockHash = new HashSet<string>();
        }

        columnOptions = reportModel.Data.Select(d => new zalvoTro.Report.Models.ColumnOption
        {
            Id = d.Id,
            Name = d.TXT,
            Format = d.Format
        }).ToList();

        // Options with a blank Id are left out, so only columns with an Id start out visible.
        var visibleColumns = columnOptions
            .Where(c => !string.IsNullOrWhiteSpace(c.Id))
            .Select(c => c.Id!)
            .ToList();
        SetVisibleColumns(visibleColumns);

        // Date questions are read last, after the model and the columns are in place.
        await ReadDateQuestionsAsync();
    }

    private async Task SortByValueAsync(string value)
    {
        // Clicking the same column flips the direction, while a new column starts ascending; for
        // example A gives A ascending, A again gives A descending, and B then gives B ascending.
        if (selectedSortingColumn == value)
        {
            isSortingAscending = !isSortingAscending;
        }
        else
        {
            selectedSortingColumn = value;
            isSortingAscending = true;
        }
        await dataGrid.ReloadServerData();
    }

    private async Task ExportExcelAsync()
    {
        byte[] result = await _excelExporter.CreateAsync(_exportData);

        // The exported bytes are passed to the JavaScript saveAsFile function as a Base64 string,
        // together with the export file name.
        await JSRuntime.InvokeVoidAsync("saveAsFile", Common.ExportFileName, Convert.ToBase64String(result));
    }
}
