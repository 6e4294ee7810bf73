// The PCD plug-in's string table: the literals its code uses (texts, label keys, account ranges, ERP data
// sources and fields, component parameter names, markup), each behind a parameterless method that its callers
// call by name. The comment on each group says what its members are.
using MudBlazor;

namespace Resources
{
    /// <summary>
    /// Holds the literals the PCD plug-in uses, each returned by a parameterless static method.
    /// MenuPageRoute is the one constant, because the page's route attribute needs one. Several
    /// groups repeat one value under several method names, and each method stands alone, so
    /// changing the value of one method leaves the others unchanged. Line keys, caption parts and
    /// sign keys must match the model property names letter for letter. Translate falls back to the
    /// key itself, and the drill-down looks properties up by that exact name. Nothing here holds
    /// state.
    /// </summary>
    public static class StringTable
    {
        // Nav menu entry (Registration.cs); the page declares @page "/pcd".
        public static string MenuLabel() => "PCD Profit Calculator";
        /// <summary>
        /// Icons.Material.Filled.Calculate is a MudBlazor SVG path string, so the menu draws the
        /// icon inline rather than loading a file.
        /// </summary>
        public static string MenuIcon() => Icons.Material.Filled.Calculate;
        /// <summary>
        /// A const rather than a method because PcdPage's [Route] attribute needs a compile-time
        /// constant. MenuPage returns this same constant, so the menu target and the page route
        /// cannot drift apart.
        /// </summary>
        public const string MenuPageRoute = "/pcd";
        public static string MenuPage() => MenuPageRoute;

        // Host API: GET /api/v1/info/{companyId} (AppStateService).
        public static string PluginInfoRoute() => "/api/v1/info/";
        public static string PluginInfoCompanyRoute() => "";
        public static string EmptyInfoMessage() => "The plug-in info could not be loaded.";

        // Licence numbers (first 4 chars of the ERP licence) that need no licence key.
        public static string LicenseNumberDemo() => "DEMO";
        /// <summary>
        /// ValidateLicenseString accepts LicenseNumberDemo in place of the ERP licence number.
        /// LicenseNumberFree is not one of the values it compares.
        /// </summary>
        public static string LicenseNumberFree() => "FREE";

        // The 5 balance types: codes sent by the ERP (Accounting TYP labels _2 _CT _ECN _ECL _IJU, type field
        // of postings) and used as radio values: this year, previous year, budget, forecast, accrual (period).
        public static string LabelThisyear() => "D";
        /// <summary>
        /// LabelThisyear's "D" is also PcdPage's initial SelectedOption, so the page opens on this
        /// year's amounts. The ModelXOption methods and 챊 to 첄 return the same five letters in the
        /// same order. They are separate methods, so a changed code has to be changed in each set.
        /// </summary>
        public static string LabelPreviousyear() => "F";
        public static string LabelBudget() => "B";
        public static string LabelPrognos() => "P";
        public static string LabelPeriod() => "A";
        public static string ModelDOption() => "D";
        public static string ModelFOption() => "F";
        public static string ModelBOption() => "B";
        public static string ModelPOption() => "P";
        public static string ModelAOption() => "A";
        public static string 챊() => "D";
        public static string 찪() => "F";
        public static string 찜() => "B";
        public static string 첀() => "P";
        public static string 첄() => "A";

        // Label keys of the 5 balance-type radio options.
        public static string 챈() => "ThisYear";
        public static string 첏() => "PreviousYear";
        public static string 찟() => "Budget";
        public static string 챘() => "Forecast";
        public static string 챻() => "Accrual";

        // Line keys = property names of the PCD models (Model, account ranges, pcdModelD/F/B/P/A): localised as
        // labels and handed to the drill-down handlers, which look the property up by this name.
        public static string LiquidFundsLabel() => "LiquidFounds";
        public static string ReceivablesLabel() => "Receivables";
        public static string StocksLabel() => "Stocks";
        public static string OngoingWorkLabel() => "OngoingWork";
        public static string FixedAssetsLabel() => "FixedAssets";
        /// <summary>
        /// TotalAssets is not entered: UpdateTotals fills it with the sum of the five lines above.
        /// </summary>
        public static string TotalAssetsLabel() => "TotalAssets";
        /// <summary>
        /// Revenue arrives as a credit turned positive, so UpdateTotals subtracts the four cost
        /// lines that follow from it.
        /// </summary>
        public static string RevenueKey() => "Revenue";
        public static string CostsOfGoodsKey() => "CostsOfGoods";
        public static string PersonnelCostsKey() => "PersonnelCosts";
        public static string OtherExpensesKey() => "OtherExpenses";
        public static string DepreciationKey() => "Depreciation";
        /// <summary>
        /// ResultKey returns the property name ResultsBeforeNetFinancial, and the drill-down lookup
        /// goes by this returned text, not by the method's name.
        /// </summary>
        public static string ResultKey() => "ResultsBeforeNetFinancial";
        /// <summary>
        /// 첔 and 첅 are entered lines. 찚 and 챏 are computed by UpdateTotals: after = before +
        /// NetFinancial, and Results = after + Other.
        /// </summary>
        public static string 첔() => "NetFinancial";
        public static string 찚() => "ResultsAfterNetFinancial";
        public static string 첅() => "Other";
        public static string 챏() => "Results";

        // Other label keys (card titles, admin tooltip, selectors, drill-down and lookup titles).
        public static string CardTitle() => "ExistingBalanceSheet";
        /// <summary>
        /// Like every label key, a title missing from the language file shows as written, for
        /// example "ProfitCalculator".
        /// </summary>
        public static string 찤() => "ProfitCalculator";
        public static string 찺() => "Setup";
        /// <summary>
        /// 첐첕 to 첐챹 title the five selectors. The last three return the same texts as
        /// CostCenterLabelKey, ProjectLabelKey and ExtraLabelKey below.
        /// </summary>
        public static string 첐첕() => "Year";
        public static string 첐첐() => "Period";
        public static string 첐찠() => "Costcenter";
        public static string 첐찙() => "Project";
        public static string 첐챹() => "Extra";
        public static string AccountLabelKey() => "Accounts";
        public static string AccountsTitle() => "Accounts";
        public static string CostCenterLabelKey() => "Costcenter";
        public static string CostcenterLabel() => "Costcenter";
        public static string ProjectLabelKey() => "Project";
        public static string ProjectLabel() => "Project";
        public static string ExtraLabelKey() => "Extra";
        public static string ExtraLabel() => "Extra";
        public static string CostcenterSubtitle() => "Costcenters";
        public static string ProjectSubtitle() => "Projects";
        public static string ExtraSubtitle() => "Extras";

        // Dimension picker targets: the selector label keys above, lower-cased (GetDimensions compares target.ToLower()).
        public static string CostcenterTarget() => "costcenter";
        public static string ProjectTarget() => "project";
        public static string ExtraTarget() => "extra";

        // Formula captions shown in setup mode: label keys of the lines that make up each total.
        public static string TotalAssetsPart1() => "LiquidFounds";
        public static string TotalAssetsPart2() => "Receivables";
        public static string TotalAssetsPart3() => "Stocks";
        public static string TotalAssetsPart4() => "OngoingWork";
        public static string TotalAssetsPart5() => "FixedAssets";
        /// <summary>
        /// NetFinancialPart1 to 5 list the same five lines UpdateTotals combines into
        /// ResultsBeforeNetFinancial, revenue minus the four costs. For example, 1 000 - 400 - 300
        /// - 100 - 50 gives 150.
        /// </summary>
        public static string NetFinancialPart1() => "Revenue";
        public static string NetFinancialPart2() => "CostsOfGoods";
        public static string NetFinancialPart3() => "PersonnelCosts";
        public static string NetFinancialPart4() => "OtherExpenses";
        public static string NetFinancialPart5() => "Depreciation";
        /// <summary>
        /// Continuing the example, NetFinancial of -20 gives ResultsAfterNetFinancial of 130. With
        /// Other at 10, Results (ResultsPart1 and 2) is 140.
        /// </summary>
        public static string ResultsAfterNetFinancialPart1() => "ResultsBeforeNetFinancial";
        public static string ResultsAfterNetFinancialPart2() => "NetFinancial";
        public static string ResultsPart1() => "ResultsAfterNetFinancial";
        public static string ResultsPart2() => "Other";
        /// <summary>
        /// UpdateTotals writes the same Results figure into ResultsForYear and Profit, the lines
        /// that YearResultPart and ProfitPart name.
        /// </summary>
        public static string YearResultPart() => "Results";
        /// <summary>
        /// The caption lists four lines, but UpdateTotals also adds Results to their sum for
        /// LiabilitesAndEquity. For example, 300 + 200 + 100 + 260 + 140 gives 1 000.
        /// </summary>
        public static string LiabilitiesPart1() => "CurrentLiabilities";
        public static string LiabilitiesPart2() => "LongtermLiabilities";
        public static string LiabilitiesPart3() => "UntaxedReserves";
        public static string LiabilitiesPart4() => "Equity";
        public static string ProfitPart() => "Results";

        // Separators, prefixes and suffixes of composed texts (formula captions, drill-down titles, loading text, alerts).
        public static string Separator() => ", ";
        /// <summary>
        /// KeyValueSeparator and StatusSeparator both return ": ". GetLicenseHint uses
        /// StatusSeparator to join the licence number and the assembly name.
        /// </summary>
        public static string KeyValueSeparator() => ": ";
        /// <summary>
        /// SegmentSeparator/SegmentSuffix and DetailOpen/DetailClose are two pairs with identical
        /// texts, " (" and ")", for a part shown in brackets.
        /// </summary>
        public static string SegmentSeparator() => " (";
        public static string SegmentSuffix() => ")";
        public static string DetailOpen() => " (";
        public static string DetailClose() => ")";
        /// <summary>
        /// LoadingSeparator and LoadingSuffix supply the space and the "..." of a composed loading
        /// text.
        /// </summary>
        public static string LoadingSeparator() => " ";
        public static string LoadingSuffix() => "...";
        public static string StatusSeparator() => ": ";

        // Plain display texts and initial/blank values.
        public static string MessageWaiting() => "Loading...";
        public static string InitialHelperText() => "Formula";
        /// <summary>
        /// ShowPage assigns ResetHelperText to Placeholder to clear it.
        /// </summary>
        public static string ResetHelperText() => "";
        public static string EmptyFieldValue() => "";
        public static string Empty() => "";
        public static string ErrorText() => "Error";
        public static string DefaultMonth() => "";
        public static string LabelBalance() => "";
        public static string 챳() => "";

        // Default account ranges ("from-to|from-to", Swedish BAS chart) of pcdModelAccountsOLD, one per line.
        public static string 첐챣() => "1900-1999";
        public static string 첐찲() => "1500-1799";
        public static string 첐챝() => "1400-1469|1480-1499";
        public static string 첐챜() => "1470-1479";
        public static string 첐챿() => "1000-1399";
        /// <summary>
        /// The methods are not in account order: 첐첍 (5000-6999) comes after 첐찹 (7000-7699). Read
        /// each range from its own method, not from its position.
        /// </summary>
        public static string 첐첂() => "3000-3999";
        public static string 첐챎() => "4000-4999";
        public static string 첐찹() => "7000-7699";
        public static string 첐첍() => "5000-6999";
        public static string 첐챁() => "7700-7899";
        public static string 첐찳() => "8000-8499";
        public static string 첐챪() => "8500-8999";
        public static string 첐창() => "2400-2999";
        public static string 첐챌() => "2200-2399";
        public static string 첐첉() => "2100-2199";
        public static string 첐찷() => "2000-2099";

        // Sign of a line in the drill-down and balance sums: debit-normal lines (assets, costs) count +1.
        public static string PositiveAccountKey1() => "LiquidFounds";
        public static string PositiveAccountKey2() => "Receivables";
        public static string PositiveAccountKey3() => "Stocks";
        public static string PositiveAccountKey4() => "OngoingWork";
        public static string PositiveAccountKey5() => "FixedAssets";
        public static string PositiveAccountKey6() => "CostsOfGoods";
        public static string PositiveAccountKey7() => "PersonnelCosts";
        public static string PositiveAccountKey8() => "OtherExpenses";
        public static string PositiveAccountKey9() => "Depreciation";
        public static string PositiveTarget1() => "LiquidFounds";
        public static string PositiveTarget2() => "Receivables";
        public static string PositiveTarget3() => "Stocks";
        public static string PositiveTarget4() => "OngoingWork";
        public static string PositiveTarget5() => "FixedAssets";
        public static string PositiveTarget6() => "CostsOfGoods";
        public static string PositiveTarget7() => "PersonnelCosts";
        public static string PositiveTarget8() => "OtherExpenses";
        public static string PositiveTarget9() => "Depreciation";
        public static string AmountName() => "LiquidFounds";
        public static string AmountAndQuantityName() => "Receivables";
        public static string AmountAndRateName() => "Stocks";
        public static string AmountAndQuantityAndRateName() => "OngoingWork";
        public static string SummName() => "FixedAssets";
        public static string SummInFullPeriodName() => "CostsOfGoods";
        public static string IncomeName() => "PersonnelCosts";
        public static string CostPriceName() => "OtherExpenses";
        public static string ProfitName() => "Depreciation";

        // Sign of a line: credit-normal lines (revenue, financial and other items, liabilities, equity) count -1.
        public static string NegativeAccountKey1() => "Revenue";
        public static string NegativeAccountKey2() => "NetFinancial";
        public static string NegativeAccountKey3() => "Other";
        public static string NegativeAccountKey4() => "CurrentLiabilities";
        public static string NegativeAccountKey5() => "LongtermLiabilities";
        public static string NegativeAccountKey6() => "UntaxedReserves";
        public static string NegativeAccountKey7() => "Equity";
        public static string NegativeTarget1() => "Revenue";
        public static string NegativeTarget2() => "NetFinancial";
        public static string NegativeTarget3() => "Other";
        public static string NegativeTarget4() => "CurrentLiabilities";
        public static string NegativeTarget5() => "LongtermLiabilities";
        public static string NegativeTarget6() => "UntaxedReserves";
        public static string NegativeTarget7() => "Equity";
        public static string AmountAndCostpriceName() => "Revenue";
        public static string AmountAndQuantityAndCostpriceName() => "NetFinancial";
        public static string AmountAndRevenueName() => "Other";
        public static string AmountAndQuantityAndRevenueName() => "CurrentLiabilities";
        public static string OutName() => "LongtermLiabilities";
        public static string InName() => "UntaxedReserves";
        public static string ExpenseName() => "Equity";

        // ERP data sources (<= 4 chars). Postings: key = company + fiscal-year code (1) + account (6);
        // chart of accounts: key = company + record type + account (9) + suffix; one register per dimension.
        public static string TransactionTable() => "KTR";
        public static string AccountBalanceTable() => "KTR";
        public static string AccountTable() => "KPL";
        public static string CostcenterTable() => "KSR";
        public static string ProjectTable() => "PRR";
        public static string ExtraTable() => "EXR";
        public static string LookupTable() => "PAR";

        // Key parts and record types in those data sources.
        public static string AccountKeyPrefix() => "K";
        public static string AccountKeySuffix() => "";
        public static string AccountFindPrefix() => "K";
        public static string AccountFindSuffix() => "";
        /// <summary>
        /// S, P and E are the Type values PickDimension compares to decide whether a picked row
        /// fills Costcenter, Project or Extra. A row with any other type fills none of them.
        /// </summary>
        public static string CostcenterRecordType() => "S";
        public static string ProjectRecordType() => "P";
        public static string ExtraRecordType() => "E";
        public static string LookupPrefix() => "PCD";
        public static string ExcludedGroup() => "j";

        // ERP field ids (<= 4 chars); the drill-down grid titles its columns with the same ids (KTO TX1 PNC DAT BEL KST PRO EXT).
        public static string CompanyField() => "BOL";
        public static string PrefixField() => "BOL";
        public static string YearField() => "RAR";
        public static string BalanceKeyField() => "RAR";
        public static string AccountField() => "KTO";
        public static string AccountNumberField() => "KTO";
        public static string PeriodField() => "PNC";
        public static string RecordTypeField() => "TYP";
        public static string TypeField() => "TYP";
        public static string CostcenterField() => "KST";
        public static string CostCenterField() => "KST";
        public static string ProjectField() => "PRO";
        public static string ExtraField() => "EXT";
        public static string DateField() => "DAT";
        public static string AmountField() => "BEL";
        public static string NumberField() => "NUM";
        public static string AccountKeyField() => "NUM";
        public static string TextField() => "TX1";
        public static string NameField() => "TX1";
        public static string Text2Field() => "TX2";
        public static string Group1Field() => "GR1";
        public static string GroupField() => "SPE";
        public static string LookupKeyField() => "KEY";
        public static string LookupValueField() => "VAL";

        // Amount formatting: N0, then the group separator "," becomes a space.
        public static string AmountFormat() => "N0";
        /// <summary>
        /// AmountSearch and AmountSearchText return the same text, as do AmountReplacement and
        /// AmountReplaceText.
        /// </summary>
        public static string AmountSearch() => ",";
        public static string AmountSearchText() => ",";
        public static string AmountReplacement() => " ";
        public static string AmountReplaceText() => " ";

        // Browser storage read at start of setup mode, and the settings file written by "save".
        public static string ScriptFunction() => "localStorage.getItem";
        public static string ScriptArgument() => "pcdResult";
        /// <summary>
        /// OnInitializedAsync appends this to FileName, giving "Configuration/pcd.json".
        /// </summary>
        public static string SettingsFileType() => ".json";

        // MudBlazor component parameter names passed to AddAttribute/AddComponentParameter.
        public static string ChildContentName() => "ChildContent";
        public static string 찫() => "ChildContent";
        public static string TypoName() => "Typo";
        public static string 챹() => "Typo";
        /// <summary>
        /// "xs" is MudItem's breakpoint parameter: how many of the 12 grid columns the item spans
        /// from extra-small screens up.
        /// </summary>
        public static string ItemSizeName() => "xs";
        public static string ItemColumnsName() => "xs";
        public static string 첆() => "xs";
        public static string ClassName() => "Class";
        public static string PaperAttributeName() => "Class";
        public static string 첕() => "Class";
        /// <summary>
        /// Style takes inline CSS text, such as the header style further down.
        /// </summary>
        public static string HeaderAttributeName() => "Style";
        public static string 첓() => "Style";
        public static string ElevationName() => "Elevation";
        public static string 찲() => "Elevation";
        public static string IconName() => "Icon";
        public static string 챝() => "Icon";
        public static string ColorName() => "Color";
        public static string 챿() => "Color";
        public static string OnClickName() => "OnClick";
        public static string 첂() => "OnClick";
        public static string DisabledName() => "Disabled";
        public static string 챎() => "Disabled";
        public static string 첃() => "Value";
        public static string 챦() => "ValueChanged";
        public static string 찼() => "Text";
        public static string 챔() => "CardHeaderContent";
        public static string 챵() => "CardHeaderActions";
        public static string ImportButtonAttribute() => "Class";
        public static string RefreshButtonAttribute() => "Class";
        /// <summary>
        /// GridOption1 to 9 are names of bool parameters of MudDataGrid.
        /// </summary>
        public static string GridOption1() => "Dense";
        public static string GridOption2() => "Hover";
        public static string GridOption3() => "Striped";
        public static string GridOption4() => "Bordered";
        public static string GridOption5() => "FixedHeader";
        public static string GridOption6() => "Filterable";
        public static string GridOption7() => "ShowColumnOptions";
        public static string GridOption8() => "Groupable";
        public static string GridOption9() => "ShowMenuIcon";

        // HTML attribute of the drill-down container div.
        public static string ContainerAttribute() => "class";

        // Values of those parameters: CSS classes and styles.
        public static string PanelClass() => "d-inline-flex";
        public static string PaperAttributeValue() => "d-inline-flex";
        public static string 찢() => "d-inline-flex";
        public static string AmountLabel() => "mx-auto";
        public static string FieldLabel() => "mx-auto";
        public static string 첍() => "mx-auto";
        /// <summary>
        /// This is the card header's inline style; 찘's style sets the text colour to white.
        /// </summary>
        public static string HeaderAttributeValue() => "background-color: #FF9F1C;";
        public static string 찭() => "background-color: #FF9F1C;";
        public static string 찘() => "color: white;";
        public static string ImportButtonAttributeValue() => "mt-2";
        public static string RefreshButtonAttributeValue() => "mt-2";
        public static string ContainerAttributeValue() => "mt-4";

        // Icons (MudBlazor SVG strings).
        public static string InfoIcon() => Icons.Material.Outlined.Create;
        public static string 챜() => Icons.Material.Outlined.Create;
        /// <summary>
        /// AdornmentIconValue, AdornmentText and 첉 all return the same AttachMoney icon string.
        /// </summary>
        public static string AdornmentIconValue() => Icons.Material.Outlined.AttachMoney;
        public static string AdornmentText() => Icons.Material.Outlined.AttachMoney;
        public static string 첉() => Icons.Material.Outlined.AttachMoney;
        public static string 찯() => Icons.Material.Filled.Settings;
        public static string UpdateIcon() => Icons.Material.Filled.SystemUpdateAlt;

        // Markup between components (the whitespace Razor emits between siblings).
        public static string GridSpacing() => "\r\n    ";
        public static string ItemSpacing() => "\r\n        ";
        public static string FieldSpacing() => "\r\n                ";
        public static string CardSpacing() => "\r\n    ";
        public static string GridSeparatorMarkup() => "\r\n    ";
        public static string ItemSeparatorMarkup() => "\r\n        ";
        public static string ButtonSeparatorMarkup() => "\r\n                ";
        public static string LicenseFieldMarkup() => "\r\n            ";
        public static string ActionsMarkup() => "\r\n            ";
        public static string SectionMarkup() => "\r\n        ";
        public static string Spacing() => "\r\n        ";
        /// <summary>
        /// 차 to 첐챷 repeat the same patterns; 첐챷 has the deepest indent, 24 spaces.
        /// </summary>
        public static string 차() => "\r\n    ";
        public static string 찻() => "\r\n        ";
        public static string 찹() => "\r\n                ";
        public static string 챉() => "\r\n            ";
        public static string 챯() => "\r\n            ";
        public static string 챞() => "\r\n                ";
        public static string 첐챷() => "\r\n                        ";
    }
}
