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
        var selectedField = Fields.FirstOrDefault(f => f.Id == columnId);

        var selectedDate = selectedField?.Format == FieldFormat.Date && pendingFilterDate.HasValue
                ? pendingFilterDate.Value.ToString("yyyy-MM-dd")
                : pendingFilterValue;

        if (!filters.Any(f => f.ColumnId == columnId && f.Operator == pendingFilterOperator && f.Value == selectedDate))
        {
            filters.Add(new ColumnFilter
            {
                ColumnId = columnId,

                Operator = pendingFilterOperator,

                Value = selectedDate
            });
        }

        pendingFilterApplied = null;

        await Table.ReloadServerData();
    }

    private async Task ClearFilters(string columnId)
    {
        filters.RemoveAll(f => f.ColumnId == columnId);

        pendingFilterValue = ExpressionsTypes.Anything;

        pendingFilterApplied = null;

        await Table.ReloadServerData();
    }

    private async Task LogOut()
    {
        Navigation.NavigateTo("/login?redirectTo=Report", false, false);
    }

    private async Task ShowLoader()
    {
        try
        {
            await JS.InvokeVoidAsync("showMagazineLoader");
        }
        catch
        {
        }
    }

    private async Task DeleteReport()
    {
        var answer = await DialogService.ShowMessageBox(
                T("DeleteReportTitle"),
                (MarkupString)T("DeleteReportText"),
                T("DeleteText"),
                T("CancelText"),
                null,
                new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small }
            );

        if (answer == true)
        {
            if (Repo.Reports.Remove(SelectedReportModel.Id))
            {
                await MakeFirstSetReport();

                await OnReportChange();

                Snackbar.Add(T("DeleteResult"), Severity.Success);
            }
        }
    }
}
