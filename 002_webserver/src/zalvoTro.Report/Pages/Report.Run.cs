/*
 * Drives the report page's actions: restoring saved dialog answers, downloading an export, opening
 * a backend session, resetting columns and loading rows. These methods share the partial class's
 * state, including the row lists, filters, paging values and busy flags, and each ends by
 * re-rendering through StateHasChanged or a grid reload. LoadData clears the pending-action flag
 * before its awaits, so a pending action runs only when something sets that flag while the rows
 * are being queried or reloaded.
 */
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using System.Net.Http.Json;
using System.Text;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
    /// <summary>
    /// Asks for confirmation, then puts the saved answers back into the report's dialog and refreshes.
    /// </summary>
    private async Task RestoreLastDialogSettings()
    {
        // A dismissed box gives null, which GetValueOrDefault turns into false, so closing the box
        // cancels just like declining.
        if (!(await DialogService.ShowMessageBox(Localize(a.ho.쟴잼()), (MarkupString)Localize(a.ho.쟓쟪()), Localize(a.ho.쟫쟅()), Localize(a.ho.쟫잺()), (string)null, new DialogOptions
        {
            CloseButton = false,
            MaxWidth = MaxWidth.Large
        })).GetValueOrDefault())
        {
            return;
        }

        foreach (ReportDialog dialog in reportModel.Dialog)
        {
            // Locked questions are skipped, and a question with no saved answer keeps its current
            // answer.
            if (!IsQuestionLocked(dialog.Question) && savedAnswers.TryGetValue(dialog.Question, out string value))
            {
                dialog.Answer = value;
            }
        }

        await InvokeAsync(StateHasChanged);
        Snackbar.Add(Localize(a.ho.쟓쟭()), Severity.Info);
    }

    /// <summary>
    /// Fetches the exported file and triggers a browser download.
    /// </summary>
    private async Task ExportToExcel()
    {
        try
        {
            string jobFilename = Path.Combine(AppHelper.PluginPath, a.ho.쟓잪());
            byte[] fileBytes = await GARPAppPluginService.ApiHttpClient.GetByteArrayAsync(jobFilename);
            // A null or zero-length download shows a warning instead of starting an empty file.
            if (fileBytes != null && fileBytes.Length != 0)
            {
                // The bytes go to JavaScript as a Base64 string, along with the second value the
                // call passes.
                string fileContent = Convert.ToBase64String(fileBytes);
                await JSRuntime.InvokeVoidAsync(a.ho.쟓잏(), fileContent, a.ho.쟓쟟());
            }
            else
            {
                Snackbar.Add(Localize(a.ho.쟓잟()), Severity.Warning);
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add(ex.Message, Severity.Error);
        }
    }

    /// <summary>
    /// Resets the page state, opens a new session at the backend and refreshes.
    /// </summary>
    private async Task CreateSession()
    {
        // The page state is reset before the request, so the page shows its empty state even if
        // the session call fails.
        loadedRows = new List<DynamicRow>();
        displayedRows = new List<DynamicRow>();
        rowCount = 0;
        SetLoading(false);
        loadingText = a.ho.잿();
        hasPendingAction = false;
        columnFilters.Clear();
        status = a.ho.잿();
        currentSelection = null;
        searchText = a.ho.잿();
        pageInput = a.ho.잿();
        isDefaultView = true;
        ClearSelection();

        try
        {
            HttpResponseMessage response = await GARPAppPluginService.ApiHttpClient.PostAsync(a.ho.쟓쟏(), new StringContent(string.Empty, Encoding.UTF8, a.ho.쟓쟉()));
            response.EnsureSuccessStatusCode();
            if (!response.IsSuccessStatusCode)
            {
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception(a.ho.쟓임() + response.StatusCode + a.ho.잕잱() + error);
            }

            // On any failure the exception is only written to the console, currentSession keeps
            // its previous value, and isIdle is still set below.
            currentSession = await response.Content.ReadFromJsonAsync<SessionDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine(a.ho.잺() + ex.Message);
        }

        isIdle = true;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Calls a JavaScript function and ignores any failure.
    /// </summary>
    private async Task InitializeJs()
    {
        try
        {
            // Every exception is swallowed, so a failing script never reaches the caller.
            await JSRuntime.InvokeVoidAsync(a.ho.쟓잭());
        }
        catch
        {
        }
    }

    /// <summary>
    /// Removes the given filter and reloads the table.
    /// </summary>
    private async Task RemoveFilterAndReload(ColumnFilter columnFilter)
    {
        columnFilters.Remove(columnFilter);
        // The table is reloaded even when the filter was not in the collection.
        await ReloadGridAsync();
    }

    /// <summary>
    /// Returns every column option to its default selection, clears sorting, filters and paging, and reloads.
    /// </summary>
    private async Task ResetColumns()
    {
        foreach (ColumnOption option in columnOptions)
        {
            // A column starts selected unless its Format begins with either of two prefixes,
            // compared without regard to case.
            option.IsSelected = !option.Format.StartsWith(a.ho.쟄쟉(), StringComparison.OrdinalIgnoreCase) && !option.Format.StartsWith(a.ho.쟫쟚(), StringComparison.OrdinalIgnoreCase);
            option.IsGrouped = false;
        }

        // Only selected columns with no filter text become visible; a selected column that has a
        // filter is left out.
        UpdateColumns((from option in columnOptions
                        where option.IsSelected && string.IsNullOrWhiteSpace(option.Filter)
                        select option.Name).ToList());
        selectedSortingColumn = "";
        columnFilters.Clear();
        groupedColumnIds.Clear();
        pageNumbers.Clear();
        pageInput = a.ho.잿();
        isDefaultView = true;
        status = a.ho.잿();
        message = a.ho.잿();
        await ReloadGridAsync();
        Snackbar.Add(Localize(a.ho.쟙잪()), Severity.Info);
    }

    /// <summary>
    /// Loads the report rows, sets the page size and reloads the table.
    /// </summary>
    private async Task LoadData()
    {
        isIdle = false;
        hasPendingAction = false;
        SetLoading(true);
        loadingText = Localize(a.ho.잡());
        await InvokeAsync(StateHasChanged);

        loadedRows = new List<DynamicRow>();
        displayedRows = new List<DynamicRow>();
        await InvokeAsync(StateHasChanged);
        // Clearing the rows and rendering first, then pausing briefly, lets the empty table and
        // loading text show before the query starts.
        await Task.Delay(100);

        loadedRows = await QueryReport();
        // The large-result handler runs for 101 rows or more, but not for exactly 100.
        if (loadedRows.Count > 100)
        {
            OnLargeResult(loadedRows.Count);
        }

        // A page size of zero puts every row on one page, so 250 rows give rowsPerPage 250; a
        // negative size leaves rowsPerPage unchanged.
        if (configuredPageSize == 0)
        {
            rowsPerPage = loadedRows.Count;
        }
        else if (configuredPageSize > 0)
        {
            rowsPerPage = configuredPageSize;
        }

        SetLoading(false);
        await InvokeAsync(StateHasChanged);
        await ReloadLoadedRowsAsync();

        // The flag was cleared at the start, so it is true here only if the query or the reload
        // set it again.
        if (hasPendingAction)
        {
            Snackbar.Add(Localize(a.ho.쟙잏()) ?? a.ho.잿(), Severity.Info);
            await RunPendingActionAsync().ConfigureAwait(true);
        }

        // The success message is built from the localized text, a separator and the report's name.
        Snackbar.Add(Localize(a.ho.쟙쟟()) + a.ho.잇() + reportModel.Name, Severity.Success);
    }
}
