/*
 * Holds the state and small helpers behind the Report component's data grid: injected services,
 * sorting, paging, grouping, filter and dialog-answer settings, and the DynamicRow model that rows
 * are stored in. CreateRowAsync turns raw cell lists into rows keyed by column Id, using the
 * ReportColumn definitions in reportModel.Data. The sort-key helpers read the column named by
 * selectedSortingColumn from each row. UI event handlers either only re-render through
 * StateHasChanged or also ask dataGrid to fetch its server data again, so grid contents change
 * only on the second kind.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Text.Json;
using zalvoTro.Report.Services;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using static AlriTec.ReportGenerator;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;

namespace zalvoTro.Report.Pages
{
    public partial class Report : ComponentBase, IDisposable
    {
        /// <summary>
        /// The framework fills these injected properties before the component's lifecycle methods
        /// run; the null! initializers only silence nullable warnings until then.
        /// </summary>
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private AppStateService AppState { get; set; } = null!;
        [Inject] private Resources.Helper.AppHelper AppHelper { get; set; } = null!;
        [Inject] private Resources.Language.LocalLanguageService LanguageService { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
        [Inject] private IAppPluginService GARPAppPluginService { get; set; } = null!;

        private SessionDto currentSession = new SessionDto();
        private SessionDto originalSession = new SessionDto();
        private List<string> availableReportNames = new List<string>();
        private string selectedSortingColumn = "";
        private bool isSortingAscending = true;
        private string searchText = "";
        private int rowsPerPage = 10;
        private int[] pageSizeOptions = new int[] { 5, 10, 20, 50, 100 };
        private int selectedRowIndex = -1;
        private string defaultDisplayMode = "";
        private string defaultDisplayStyle = "";
        private bool isHeaderVisible = true;
        private bool isFooterVisible = true;
        private bool isPagerVisible = true;
        private bool isToolbarVisible = true;
        private int maxVisibleGroupLevels = 4;
        private string selectedGroupColumnId = "";
        private int currentPage = 1;
        private Dictionary<string, int> columnWidths = new Dictionary<string, int>();
        private List<ColumnFilter> columnFilters = new List<ColumnFilter>();
        private bool isFilterPanelVisible = true;
        private DateTime? selectedDate = DateTime.Today;
        private string selectedDateFormat = "";
        private List<DynamicRow> loadedRows = new List<DynamicRow>();
        private List<DynamicRow> displayedRows = new List<DynamicRow>();
        private List<string> groupedColumnIds = new List<string>();
        private bool isLoading = true;
        private bool isColumnPanelExpanded = true;
        private bool isGroupingPanelExpanded = true;
        private bool isSortingPanelExpanded = true;
        private bool isFilterPanelExpanded = true;
        private string selectedViewName = "";
        private UserDialogAnswers userDialogAnswers = new UserDialogAnswers();
        private Dictionary<string, string> savedDialogAnswers = new Dictionary<string, string>();
        private Dictionary<string, LockedDialogAnswer> lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
        private HashSet<string> hiddenDialogQuestions = new HashSet<string>();
        private UserReportViews userReportViews = new UserReportViews();
        private string selectedViewId = "";
        private string newViewName = "";
        /// <summary>
        /// Dialog starts as an empty list so code that reads reportModel.Dialog before a model is
        /// loaded iterates nothing instead of meeting null.
        /// </summary>
        private ReportModel reportModel = new ReportModel { Dialog = new List<ReportDialog>() };
        private bool isReportModelLoading = true;
        private string reportTitle = "";
        private List<ColumnOption> columnOptions = new List<ColumnOption>();
        private string selectedColumnFilterId = "";
        private string columnFilterText = "";
        private string errorMessage = "";

        private bool HasSavedReportViews()
        {
            // True only when the model has an Id and a non-empty list is stored under that Id;
            // checking ContainsKey first keeps the indexer from throwing KeyNotFoundException for
            // reports with no saved views.
            return !string.IsNullOrEmpty(reportModel.Id)
                && userReportViews.Reports.ContainsKey(reportModel.Id)
                && userReportViews.Reports[reportModel.Id].Any();
        }

        private bool IsColumnVisible(string columnId)
        {
            // Calls GetVisibleColumnIds on every check, so each call re-evaluates the current
            // visible set.
            return GetVisibleColumnIds().Contains(columnId);
        }

        private sealed class DynamicRowPlaceholder { }

        public partial class DynamicRow
        {
            public Dictionary<string, string> Values { get; set; } = new();

            /// <summary>
            /// A missing key reads as an empty string instead of throwing, so sort, filter and
            /// display code can index any column on any row.
            /// </summary>
            public string this[string key] => Values.TryGetValue(key, out var v) ? v : "";
            public bool IsSummaryRow { get; set; }
            public string Part { get; set; } = "";
        }

        private string? GetSummaryRowStyle(DynamicRow row, int i)
        {
            // Ordinary rows get null, which leaves them without an inline style; only summary rows
            // get the colored, bold style.
            if (!row.IsSummaryRow)
            {
                return null;
            }

            return $"background-color: {_summaryBackgroundColor}; color: {_summaryTextColor}; font-weight: bold;";
        }

        private async Task ReloadGridAsync()
        {
            // The null check means calls made while dataGrid is still unassigned do nothing.
            if (dataGrid is not null)
                await dataGrid.ReloadServerData();
        }

        private bool IsSelectedSortingColumn(ColumnOption option)
        {
            return option.Id == selectedSortingColumn;
        }

        private decimal GetSortDecimalAscending(DynamicRow row)
        {
            // Missing columns read as "" and fail to parse, so empty or non-numeric cells return
            // decimal.MinValue and compare below every parsed number, for example "abc" and ""
            // both sort before "-5".
            if (!decimal.TryParse(row[selectedSortingColumn], NumberStyles.Any, CultureInfo.InvariantCulture, out decimal value))
            {
                return decimal.MinValue;
            }
            return value;
        }

        /// <summary>
        /// Same mapping as the ascending variant; unparseable values also become decimal.MinValue
        /// here.
        /// </summary>
        private decimal GetSortDecimalDescending(DynamicRow row)
        {
            if (!decimal.TryParse(row[selectedSortingColumn], NumberStyles.Any, CultureInfo.InvariantCulture, out decimal value))
            {
                return decimal.MinValue;
            }
            return value;
        }

        private DateTime GetSortDateAscending(DynamicRow row)
        {
            // Values that ParseDateAnswer does not turn into a DateTime become DateTime.MinValue,
            // placing them below every real date.
            if (ParseDateAnswer(row[selectedSortingColumn]) is not DateTime value)
            {
                return DateTime.MinValue;
            }
            return value;
        }

        private DateTime GetSortDateDescending(DynamicRow row)
        {
            if (ParseDateAnswer(row[selectedSortingColumn]) is not DateTime value)
            {
                return DateTime.MinValue;
            }
            return value;
        }

        private string GetSortTextAscending(DynamicRow row)
        {
            return row[selectedSortingColumn];
        }

        private string GetSortTextDescending(DynamicRow row)
        {
            return row[selectedSortingColumn];
        }

        private string GetRowGroupingSortValue(DynamicRow row)
        {
            // The grouping key doubles as the sort value, so rows that share a group key sort next
            // to each other.
            return GetRowGroupingKey(row);
        }

        private async Task<DynamicRow> CreateRowAsync(List<KeyValuePair<int, string>> rowCells)
        {
            var rvalues = new Dictionary<string, string>();
            // ToDictionary throws if two report columns share an Id; the lookup is rebuilt on
            // every call.
            Dictionary<string, ReportColumn?> columnLookup = reportModel.Data.ToDictionary(c => c.Id);

            string mainPart = "";

            foreach (var rowCell in rowCells)
            {
                // Cell keys are integers, while column Ids are strings, so the key is converted to
                // text to match. For example, cell (3, "12") looks up column "3".
                string columnId = rowCell.Key.ToString();
                string value = rowCell.Value;

                // Cells whose key matches no report column are dropped from the row.
                if (!columnLookup.TryGetValue(columnId, out var column))
                    continue;

                // Store column Part from first column
                if (string.IsNullOrEmpty(mainPart))
                {
                    // The check runs again for each matched cell while mainPart is empty, so the
                    // row takes the first non-empty Part among its matched columns, not strictly
                    // the first column's.
                    mainPart = column?.Part ?? "";
                }

                if (column?.Format == "intNumber")
                {
                    // A null result from ParseNumber is stored as an empty string.
                    rvalues[columnId] = ParseNumber(value)?.ToString() ?? "";
                }
                else if (column?.Format == "b255List")
                {
                    // These two members are set as a side effect of building the row; with several
                    // b255List cells, the last one's key is what remains in
                    // LBoxAfterSummaryRowVisibilityOrdinalIndex.
                    IsExistsLBox = true;
                    LBoxAfterSummaryRowVisibilityOrdinalIndex = rowCell.Key;
                    rvalues[columnId] = value;
                }
                else
                {
                    rvalues[columnId] = value?.ToString() ?? "";
                }
            }

            // Only matched columns appear in Values, so other columns read as "" through the
            // indexer.
            return new DynamicRow
            {
                Values = rvalues,
                Part = mainPart
            };
        }

        private async Task ReloadGridOnButtonClick()
        {
            if (dataGrid != null)
                await dataGrid.ReloadServerData();
        }

        private void OnDialogSelectChanged()
        {
            // Only re-renders; no new server data is requested until a reloading handler runs.
            StateHasChanged();
        }

        private async Task OnSelectedSortingColumnChanged()
        {
            if (dataGrid != null)
                await dataGrid!.ReloadServerData();
        }

        private void OnSelectedSortingColumnToggled()
        {
            StateHasChanged();
        }

        private void OnColumnOptionSelectChanged()
        {
            StateHasChanged();
        }

        private void OnGroupedColumnDropdownChanged()
        {
            StateHasChanged();
        }

        private void OnGroupedColumnAdded()
        {
            StateHasChanged();
        }

        private async Task OnGroupedColumnRemoved()
        {
            // Removing a grouped column refetches grid data, while adding one only re-renders.
            if (dataGrid != null)
                await dataGrid!.ReloadServerData();
        }

        private void OnColumnFilterSelectChanged()
        {
            StateHasChanged();
        }

        private async Task ReloadGridOnSelectChanged()
        {
            if (dataGrid != null)
                await dataGrid!.ReloadServerData();
        }

        private async Task OnColumnFilterTextChanged()
        {
            // Each filter text change triggers a server reload when dataGrid is set.
            if (dataGrid != null)
                await dataGrid!.ReloadServerData();
        }

        private bool IsVisibleDesignatedDialog(ReportDialog dialog)
        {
            // A dialog is shown unless IsDialogQuestionHidden reports its question as hidden.
            return !IsDialogQuestionHidden(dialog.Question);
        }

        private DialogAnswer CreateDialogAnswer(ReportDialog dialog)
        {
            // Question and Answer come from the dialog, but RangeFrom and RangeTo come from the
            // report model, so every answer built from the same model carries the same range.
            return new DialogAnswer
            {
                Question = dialog.Question,
                Answer = dialog.Answer,
                RangeFrom = reportModel.RangeFrom,
                RangeTo = reportModel.RangeTo
            };
        }
    }
}
