// The page's main part: the route, the services it injects, the page state, the render tree that calls the
// render pieces of the other PcdPage files in the order of their Razor sequence numbers, the start-up, and the
// members and models those pieces share.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using Resources;
using zalvoTro.PCD.Resources.Helper;
using zalvoTro.PCD.Resources.Language;
using zalvoTro.PCD.Services;

namespace zalvoTro.PCD.Pages
{
    [Route(StringTable.MenuPageRoute)]
    public partial class PcdPage : ComponentBase, IDisposable
    {
        // The settings memo (account ranges, formula captions, licence key) in the plug-in's file store.
        private const string FileName = "Configuration/pcd";

        [Inject] private IAppPluginService plugin { get; set; }
        [Inject] private AppStateService _sessionService { get; set; }
        [Inject] private AppHelper _plugin { get; set; }
        [Inject] private LocalLanguageService _localizer { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        private SessionDto session;
        private PluginSettings.Settings Settings;

        // The form's texts; the account ranges per line (with licence key and captions: the memo);
        // the amounts of the chosen balance type; the amounts of each type as the ERP gave them.
        private pcdModelAccounts Model = new();
        private pcdModelAccounts ModelSetting = new();
        private pcdModelCalc EditModel = new();
        private pcdModelD ModelYearProp = new();
        private pcdModelF ModelPreviousyearProp = new();
        private pcdModelB ModelBudgetProp = new();
        private pcdModelP ModelProgProp = new();
        private pcdModelA ModelPeriodProp = new();

        /// <summary>
        /// Period starts as "0", which GetAmounts reads as 24.
        /// </summary>
        private string Year, Period = "0", Costcenter, Project, Extra;
        /// <summary>
        /// Must equal one of the five StringTable labels, or RefreshProperties leaves the form
        /// unchanged.
        /// </summary>
        private string SelectedOption = StringTable.LabelThisyear();
        private string Placeholder, ProfitHelperText, NoticeText, loadingText, titleText, subtitleText, searchText, statusMessage;
        private string accountTarget;

        private bool IsDense, IsOutlined, IsDisabled, UseLargeTypo, showAdvanced, showPrimaryAction;
        private bool hasStatus, isError, isWarning, isLoading, accountsVisible, dimensionsVisible, ShowTooltip, SpeakerActive, IsByRange;

        private List<AccountDto> accounts = new();
        private AccountListDto accountList;
        private List<DimensionDto> dimensions = new();
        private DimensionListDto dimensionList;
        private MudDataGrid<AccountDto> dataGrid;
        private int pageSize = 10, currentPage;

        private LanguagePack _languagePack;
        private readonly RuleTables _garpTable = new();

        /// <summary>
        /// Totals are recomputed on every render, except in advanced mode, so the computed lines
        /// match the texts shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!showAdvanced)
                UpdateTotals();
            RenderAssetGrids(builder);
            RenderBalanceSheetCard(builder);
            RenderAmountRows(builder);
            RenderCard(builder);
            if (accountsVisible)
                RenderAccounts(builder);
            if (dimensionsVisible)
                RenderDimensions(builder);
        }

        // Starts in amounts mode, with a blank form, then StartUpAsync does the start-up.
        protected override async Task OnInitializedAsync()
        {
            await ResetToAmountsModeAsync();
            await StartUpAsync();
            // A non-blank memo replaces ModelSetting only after StartUpAsync has run. A JSON null
            // keeps the current settings, and text that is not JSON makes Deserialize throw.
            var memo = await _plugin.GetFile(plugin, FileName + StringTable.SettingsFileType());
            if (!string.IsNullOrWhiteSpace(memo))
                ModelSetting = JsonSerializer.Deserialize<pcdModelAccounts>(memo) ?? ModelSetting;
        }

        public void Dispose()
        {
            // Nothing to release: each ERP socket is closed where it is opened.
        }

        // The localiser: a text not in the language file shows its key.
        private string Translate(string key)
        {
            return _localizer.Get(key) ?? key;
        }

        private Task LoadLanguagePackAsync()
        {
            _languagePack = new LanguagePack(Translate);
            return Task.CompletedTask;
        }

        // Setup mode's "Update": save the memo, then back to amounts mode with the licence checked again.
        private async Task Update()
        {
            await SaveMemoAsync();
            await LeaveSetupModeAsync();
        }

        private Task Refresh() => SearchAccountsByLine(accountTarget);

        private void ShowPage()
        {
            Placeholder = StringTable.ResetHelperText();
            InvokeAsync(StateHasChanged);
        }

        // What Init read from the browser's storage; nothing in the code says what it was for.
        private void PcdResult(string result)
        {
        }

        /// <summary>
        /// With no session info the whole chain yields null, so the hint starts with the separator.
        /// </summary>
        private string GetLicenseHint() => _sessionService.Info?.License.Number + StringTable.StatusSeparator() + _plugin.packageInfo.AssemblyName;

        /// <summary>
        /// A blank search shows every account. Otherwise an account matches when any of the eight
        /// fields contains the search text, ignoring case. Null fields never match.
        /// </summary>
        private Func<AccountDto, bool> GetQuickFilter() => account => string.IsNullOrWhiteSpace(searchText)
            || new[] { account.AccountNumber, account.Name, account.Period2, account.Date, account.Amount, account.CostCenter, account.Project2, account.Extra2 }
                .Any(value => value?.Contains(searchText, StringComparison.OrdinalIgnoreCase) == true);

        // The decrypted key: "<licence number>-<count>-<yyyy-MM-dd>-<program>", valid until that day, for this
        // program and this ERP licence (or a DEMO key), as the Report plug-in checks it.
        private static bool ValidateLicenseString(string input, string assemblyName, string licenseNumber)
        {
            // The date is compared with today inclusively, so a key dated today still passes. The
            // demo number is compared case-sensitively and the ERP number is not.
            var match = Regex.Match(input, @"^([\w\-]+)-(\d+)-(\d{4}-\d{2}-\d{2})-([\w-]+)$");
            return match.Success
                && DateTime.TryParse(match.Groups[3].Value, CultureInfo.InvariantCulture, out var until) && until >= DateTime.Today
                && string.Equals(match.Groups[4].Value, assemblyName, StringComparison.OrdinalIgnoreCase)
                && (match.Groups[1].Value == StringTable.LicenseNumberDemo() || string.Equals(match.Groups[1].Value, licenseNumber, StringComparison.OrdinalIgnoreCase));
        }

        // The computed lines, by the formula captions of Init. Costs come signed as debits (positive) and
        // revenue, financial and other items as credits turned positive, so the results subtract the costs.
        private void UpdateTotals()
        {
            // V drops spaces, so "1 000" reads as 1000. Null or unparsable text counts as 0.
            static decimal V(string text) => decimal.TryParse(text?.Replace(" ", ""), NumberStyles.Number, CultureInfo.CurrentCulture, out var value) ? value : 0;
            static string F(decimal value) => value.ToString(StringTable.AmountFormat());
            var m = Model;
            var totalAssets = V(m.LiquidFounds) + V(m.Receivables) + V(m.Stocks) + V(m.OngoingWork) + V(m.FixedAssets);
            // Example: revenue 1000 less costs 300, 200, 100 and 50 gives 350 before financial
            // items. Net financial -20 gives 330 after, and other 10 gives 340 as result, year
            // result and profit.
            var before = V(m.Revenue) - V(m.CostsOfGoods) - V(m.PersonnelCosts) - V(m.OtherExpenses) - V(m.Depreciation);
            var after = before + V(m.NetFinancial);
            var results = after + V(m.Other);
            m.TotalAssets = F(totalAssets);
            m.ResultsBeforeNetFinancial = F(before);
            m.ResultsAfterNetFinancial = F(after);
            m.Results = F(results);
            m.ResultsForYear = F(results);
            m.Profit = F(results);
            // Includes the year's result, so the liabilities side can match total assets.
            m.LiabilitesAndEquity = F(V(m.CurrentLiabilities) + V(m.LongtermLiabilities) + V(m.UntaxedReserves) + V(m.Equity) + results);
        }

        // The lookup that GetDimensions filled: a click puts the number into the selector it was opened for.
        private void RenderDimensions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1396);
            builder.AddComponentParameter(1397, "Typo", Typo.h6);
            builder.AddAttribute(1398, "ChildContent", (RenderFragment)(text => text.AddContent(1399, subtitleText)));
            builder.CloseComponent();
            // Every button reuses sequence numbers 1400 to 1403, so Blazor's diff matches the
            // buttons by their position in the list.
            foreach (var dimension in dimensions)
            {
                builder.OpenComponent<MudButton>(1400);
                builder.AddComponentParameter(1401, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickDimension(dimension)));
                builder.AddAttribute(1402, "ChildContent", (RenderFragment)(text => text.AddContent(1403, dimension.Number + " " + dimension.Name)));
                builder.CloseComponent();
            }
        }

        private void PickDimension(DimensionDto dimension)
        {
            // A dimension of none of the three types only closes the lookup.
            if (dimension.Type == StringTable.CostcenterRecordType()) Costcenter = dimension.Number;
            if (dimension.Type == StringTable.ProjectRecordType()) Project = dimension.Number;
            if (dimension.Type == StringTable.ExtraRecordType()) Extra = dimension.Number;
            dimensionsVisible = false;
        }

        // The form's texts, and the memo: one account range per line ("from-to|from-to"), licence key, captions.
        public class pcdModelAccounts : pcdModelAccountsOLD
        {
            public string TotalAssets { get; set; }
            public string ResultsBeforeNetFinancial { get; set; }
            public string ResultsAfterNetFinancial { get; set; }
            public string Results { get; set; }
            public string ResultsForYear { get; set; }
            public string LiabilitesAndEquity { get; set; }
            public string Profit { get; set; }
        }

        public partial class pcdModelCalc
        {
            public decimal LiquidFounds { get; set; }
            public decimal Receivables { get; set; }
            public decimal Stocks { get; set; }
            public decimal OngoingWork { get; set; }
            public decimal FixedAssets { get; set; }
            public decimal Revenue { get; set; }
            public decimal CostsOfGoods { get; set; }
            public decimal PersonnelCosts { get; set; }
        }

        // The start-up's language pack: texts of the localiser (the rule names are those LoadTotalDimension shows).
        private sealed class LanguagePack(Func<string, string> translate)
        {
            public string LoadingText => translate("Loading");
            public string ProfitText => translate("Profit");
            public string PackingRule => translate(nameof(PackingRule));
            public string LogisticalSortingRule => translate(nameof(LogisticalSortingRule));
            public string CapacityRule => translate(nameof(CapacityRule));
        }

        // LoadTotalDimension (nothing calls it) reads packing, sorting and capacity rule registers; the PCD has none.
        private sealed class RuleTables
        {
            public string TblStrVp = "", TblMsk = "", TblStrLs = "", TblLsk = "", TblStrCp = "", TblCsk = "";
            public string DbField = "", FULLKNR = "", DbFIELD5 = "", DbFIELD6 = "", DbFIELD7 = "", DbFIELD8 = "", Smaak = "", Rid = "";
        }
    }
}
