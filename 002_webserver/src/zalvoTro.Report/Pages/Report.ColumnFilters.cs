/*
 * Part of the Report page that edits the per-column filter list and reloads the grid, and also
 * handles logout, showing a loader and confirmed report deletion. Both filter methods share
 * columnFilters and selectedColumnFilterId, and each clears the selected filter id before
 * reloading.
 */
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
    private async Task ApplyFilter(string columnId)
    {
        var selectedField = columnOptions.FirstOrDefault(f => f.Id == columnId);

        // A date column with a picked date uses that date formatted by DateAnswerFormat; any other
        // column, or a date column with no pick, uses the typed text.
        var selectedDate = selectedField?.Format == FieldFormat.Date && this.selectedDate.HasValue
                ? this.selectedDate.Value.ToString(DateAnswerFormat)
                : columnFilterText;

        // An identical column, operator and value is not added twice, but the grid still reloads.
        if (!columnFilters.Any(f => f.ColumnId == columnId && f.Operator == _selectedOption && f.Value == selectedDate))
        {
            columnFilters.Add(new ColumnFilter
            {
                ColumnId = columnId,

                Operator = _selectedOption,

                Value = selectedDate
            });
        }

        selectedColumnFilterId = null;

        await ReloadGridAsync();
    }

    private async Task ClearFilters(string columnId)
    {
        columnFilters.RemoveAll(f => f.ColumnId == columnId);

        columnFilterText = ExpressionsTypes.Anything;

        selectedColumnFilterId = null;

        await ReloadGridAsync();
    }

    private async Task LogOut()
    {
        Navigation.NavigateTo("/login?redirectTo=Report", false, false);
    }

    private async Task ShowLoader()
    {
        try
        {
            // Any failure of the JavaScript call is swallowed, so the page carries on without the
            // loader.
            await JSRuntime.InvokeVoidAsync("showMagazineLoader");
        }
        catch
        {
        }
    }

    private async Task DeleteReport()
    {
        var answer = await DialogService.ShowMessageBox(
                Localize("DeleteReportTitle"),
                (MarkupString)Localize("DeleteReportText"),
                Localize("DeleteText"),
                Localize("CancelText"),
                null,
                new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small }
            );

        if (answer == true)
        {
            // Saving and the success message only follow when the id was present; a failed save
            // returns before the refresh.
            if (userDialogAnswers.Reports.Remove(reportModel.Id))
            {
                if (!await SaveDialogAnswersToServer())
                    return;

                await InvokeAsync(StateHasChanged);

                Snackbar.Add(Localize("DeleteResult"), Severity.Success);
            }
        }
    }
}
