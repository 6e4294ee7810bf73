/*
 * Holds the fixed strings the report pages read: component parameter and HTML attribute names, CSS
 * utility classes, MudBlazor icon constants, localisation keys, browser-storage keys, log
 * prefixes, table and field codes, and HTML fragments for an exported table. Every member is
 * static and keeps no state. Members that forward to MudBlazor icons, to Report.StorageGetItem or
 * to the a.ho methods return whatever those give, each time they are read.
 */
namespace zalvoTro.Report.Pages;

// The string tables of the report page's render tree (parameter names, markup, css classes and language keys).
internal static class ReportStrings
{
    /// <summary>
    /// Parameter names must equal the target component's [Parameter] property names. Blazor matches
    /// attributes to parameters by name and throws at render when a component gets a name it
    /// neither declares nor captures.
    /// </summary>
    public static string TypoParameter() => "Typo";
    public static string ChildContentParameter() => "ChildContent";
    public static string LabelParameter() => "Label";
    public static string DateParameter() => "Date";
    public static string DateChangedParameter() => "DateChanged";
    /// <summary>
    /// Lower-case class is the HTML attribute on plain elements such as DivElement. The capitalised
    /// Class below is the MudBlazor component parameter.
    /// </summary>
    public static string ClassAttribute() => "class";
    public static string ClassParameter() => "Class";
    public static string RowParameter() => "Row";
    public static string SpacingParameter() => "Spacing";
    public static string IconParameter() => "Icon";
    public static string ColorParameter() => "Color";
    public static string SizeParameter() => "Size";
    /// <summary>
    /// Unlike its neighbours, this returns the lower-case HTML attribute title, not a capitalised
    /// component parameter.
    /// </summary>
    public static string TitleParameter() => "title";
    public static string ReadOnlyParameter() => "ReadOnly";
    public static string TooltipTextParameter() => "Text";
    public static string VariantParameter() => "Variant";
    public static string OnClickParameter() => "OnClick";
    public static string StartIconParameter() => "StartIcon";
    public static string ValueParameter() => "Value";
    public static string ValueChangedParameter() => "ValueChanged";
    /// <summary>
    /// Pairs with PopoverPaperValue: the popover's Class parameter is set to pa-4, a MudBlazor
    /// padding utility class.
    /// </summary>
    public static string PopoverPaperParameter() => "Class";
    public static string PopoverPaperValue() => "pa-4";
    public static string DivElement() => "div";
    /// <summary>
    /// Each spacer is a single newline emitted as markup between rendered elements. Every method
    /// has its own value, so one can change without touching the others.
    /// </summary>
    public static string RangeFromMarkup() => "\n";
    public static string FieldSpacerMarkup() => "\n";
    public static string DateSpacerMarkup() => "\n";
    public static string ActionsSpacerMarkup() => "\n";
    public static string ButtonSpacerMarkup() => "\n";
    public static string PopoverSpacerMarkup() => "\n";
    public static string DialogFieldMarkup() => "\n";
    public static string DialogEndMarkup() => "\n";
    /// <summary>
    /// Space-separated utility classes: a flex row with vertically centred children, a gap between
    /// them and vertical margin.
    /// </summary>
    public static string HeaderSectionClass() => "d-flex align-center gap-4 my-2";
    public static string DialogRowClass() => "d-flex align-center gap-2";
    public static string DialogFieldClass() => "mt-0";
    public static string CloseButtonClass() => "float-right";
    public static string LockIcon() => MudBlazor.Icons.Material.Filled.Lock;
    public static string DateIcon() => MudBlazor.Icons.Material.Filled.CalendarMonth;
    public static string CloseIcon() => MudBlazor.Icons.Material.Filled.Close;
    /// <summary>
    /// SharedChipIcon and PrimaryActionIcon both return the Save icon.
    /// </summary>
    public static string SharedChipIcon() => MudBlazor.Icons.Material.Filled.Save;
    public static string PrimaryActionIcon() => MudBlazor.Icons.Material.Filled.Save;
    public static string SecondaryActionIcon() => MudBlazor.Icons.Material.Filled.Restore;
    public static string RemoveActionIcon() => MudBlazor.Icons.Material.Filled.Delete;
    /// <summary>
    /// These two tokens are the slots of LockedTooltipKey. {0} takes the locking user and {1} takes
    /// the date, written with LockedDateFormat as year, month and day joined by hyphens.
    /// </summary>
    public static string LockedByToken() => "{0}";
    public static string LockedDateToken() => "{1}";
    public static string LockedDateFormat() => "yyyy-MM-dd";
    public static string RangeFromLabelKey() => "SUI_Report_RangeFrom";
    public static string RangeToLabelKey() => "SUI_Report_RangeTo";
    public static string ReportDateLabelKey() => "SUI_Report_Date";
    public static string ActionsTitleKey() => "SUI_Report_Answers";
    public static string LockedTitleKey() => "SUI_Report_Locked";
    public static string DateQuestionTitleKey() => "SUI_Report_DateQuestion";
    /// <summary>
    /// Unlike the keys around it, this is a readable text that carries the {0} and {1} slots.
    /// </summary>
    public static string LockedTooltipKey() => "Locked by {0} on {1}";
    public static string SharedChipKey() => "SUI_Report_AnswersSaved";
    public static string PrimaryActionKey() => "SUI_Report_SaveAnswers";
    public static string SecondaryActionKey() => "SUI_Report_RestoreAnswers";
    public static string RemoveActionKey() => "SUI_Report_DeleteAnswers";
    public static string SubmitKey() => "SUI_Report_Run";
    public static string CloseTooltipKey() => "SUI_Report_Close";
    public static string ColumnsTitleKey() => "SUI_Report_Columns";
}

// the view-list panel's texts (Report.ViewList.cs); the language keys are the view dialogs'
internal static class ReportTexts
{
    public static string HeadingClass() => "mb-2";
    public static string ContentClass() => "mb-4";
    /// <summary>
    /// Unselected items get an empty class string; only the selected item carries
    /// mud-selected-item.
    /// </summary>
    public static string ItemClass() => "";
    public static string SelectedItemClass() => "mud-selected-item";
    public static string ItemElement() => "div";
    public static string LoadKey() => "LoadView";
    public static string ManageKey() => "SUI_Report_ManageViews";
    public static string CancelKey() => "SUI_Report_Close";
    public static string SaveKey() => "SUI_Report_SaveView";
    /// <summary>
    /// DefaultKey and DefaultActionKey return the same key.
    /// </summary>
    public static string DefaultKey() => "SetDefaultView";
    public static string DefaultActionKey() => "SetDefaultView";
    public static string DeleteKey() => "DeleteView";
    public static string NameKey() => "Name";
    public static string CreatedKey() => "Created";
    public static string ModifiedKey() => "Modified";
    public static string ActionsKey() => "Actions";
    public static string ActionsStyle() => "white-space:nowrap";
    /// <summary>
    /// Capital HH is the 24-hour clock, so an afternoon time shows as 14:30, not 2:30.
    /// </summary>
    public static string DateFormat() => "yyyy-MM-dd HH:mm";
    public static string LoadIcon() => MudBlazor.Icons.Material.Filled.FolderOpen;
    public static string DefaultIcon() => MudBlazor.Icons.Material.Filled.Star;
    // Navigate/ReloadFields (Report.Questions.cs): log lines, the error box, the browser-storage keys the page uses
    public static string NavigateStarting() => "Navigate: ";
    public static string LoginKey() => "WEB";
    public static string QuestionsReceived() => "Questions: ";
    /// <summary>
    /// The empty suffix and detail parts leave any text they are concatenated onto unchanged.
    /// </summary>
    public static string QuestionsSuffix() => "";
    public static string JsonErrorLog() => "Navigate JSON error: ";
    public static string ErrorLog() => "Navigate error: ";
    public static string ErrorTitle() => "SUI_Report_QueryError";
    public static string ErrorMessage() => "SUI_Report_QueryError";
    public static string JsonErrorHint() => "SUI_Report_NoReport";
    public static string JsonErrorDetailFirst() => "JSON: ";
    public static string JsonErrorDetailSecond() => "";
    public static string JsonErrorDetailThird() => "";
    public static string LineBreak() => "\n";
    public static string OkText() => "OK";
    public static string DuplicateKey() => "Duplicate question: ";
    /// <summary>
    /// The prefix and suffix wrap a count, so 12 becomes Dialog: 12 questions.
    /// </summary>
    public static string DialogCountPrefix() => "Dialog: ";
    public static string DialogCountSuffix() => " questions";
    /// <summary>
    /// Forwards to Report.StorageGetItem, so the value lives on the Report class and is read on
    /// each call.
    /// </summary>
    public static string StorageGetItem() => Report.StorageGetItem;
    /// <summary>
    /// These names identify the page's entries in browser storage. Once a name changes, entries
    /// saved under the previous name are no longer read.
    /// </summary>
    public static string LockedAnswersKey() => "lockedDialogAnswersCache";
    public static string LockHashKey() => "lockedDialogAnswerKeys";
    public static string LockedAnswersLoadError() => "Locked answers: ";
    public static string LockHashLoadError() => "Locked keys: ";
}

// the row-image and chart strings (Report.RowImages.cs); the table and fields that give the image folder are assumed
// (the ERP's PAR table); the session request is the host's session route; images are read from the plug-in's folder in the file store
internal static class Defaults
{
    /// <summary>
    /// poseTableImageField and poseTableFolderField are both VAL, and getPoseById and getChartById
    /// are both CHART.
    /// </summary>
    internal static class pageId
    {
        public const string chartImageName = "chart";
        /// <summary>
        /// The trailing slash lets a name be appended directly: pathdefault plus chartImageName
        /// gives images/chart.
        /// </summary>
        public const string pathdefault = "images/";
        public const string poseTableName = "PAR";
        public const string poseTableId = "KEY";
        public const string poseTableTitle = "TX1";
        public const string poseTableImageField = "VAL";
        public const string poseTableFolderField = "VAL";
        public const string getPoseById = "CHART";
        public const string getChartById = "CHART";
    }
    internal static class strSeparator
    {
        public const string space = " ";
        public const string slash = "/";
        public const string newLine = "\n";
        public const string quote = "\"";
    }
    internal static class httpMethods
    {
        public const string Post = "POST";
        public const string Patch = "PATCH";
        public const string mediaType = "application/json";
    }
    internal static class sessionRoutes
    {
        /// <summary>
        /// These are relative routes with no leading slash. baseUrl ends in a slash, so appending a
        /// session id gives api/session/ followed by the id.
        /// </summary>
        public const string create = "api/session/create";
        public const string baseUrl = "api/session/";
    }
    internal static class general
    {
        /// <summary>
        /// Setting the height in em makes row images scale with the surrounding font size.
        /// </summary>
        public const string imageStyle = "height:2em";
        public const string emptyString = "";
    }
}

/// <summary>
/// Joined in order, these fragments form a table document: html, a head with a UTF-8 charset, the
/// border style, and body. Then come an h3 heading, table_start (which also opens the header row),
/// a th pair per column and close_header_row. Each data row then takes tr, a td pair per cell and
/// close_tr, and table_end closes table, body and html.
/// </summary>
internal static class ReportLocalizedTexts
{
    public const string wait = "SUI_Report_Wait";
    public const string exported = "SUI_Report_Exported";
    public const string reportKey = "SUI_Report_Report";
    public const string queryError = "SUI_Report_QueryError";
    public const string downloadExcel = "downloadExcel";
    public const string sqlFile = "Configuration/report.sql";
    /// <summary>
    /// These are the braces around a placeholder name, so a name N is written as {N}.
    /// </summary>
    public const string placeholderStart = "{";
    public const string placeholderEnd = "}";
    public const string company = "01";
    public const string companyPerson = "02";
    public const string html = "<html>";
    public const string html_head = "<head><meta charset=\"utf-8\"/></head>";
    public const string html_style = "<style>td,th{border:1px solid #999;padding:2px 6px}</style>";
    public const string html_body = "<body>";
    public const string headingStart = "<h3>";
    public const string headingSeparator = ": ";
    public const string headingEnd = "</h3>";
    public const string table_start = "<table><tr>";
    public const string table_header = "<th>";
    public const string close_header = "</th>";
    public const string close_header_row = "</tr>";
    public const string tr = "<tr>";
    public const string table_data = "<td>";
    public const string close_data = "</td>";
    public const string close_tr = "</tr>";
    public const string table_end = "</table></body></html>";
}

internal static class UserFiles
{
    /// <summary>
    /// The answers file name is DialogAnswersPrefix, then the user id, then JsonExtension, the same
    /// pieces handleCreateDialog joins. Each property calls its method on every read.
    /// </summary>
    public static string DialogAnswersPrefix => a.ho.쟓쟗();
    public static string ReportViewsPrefix => a.ho.쟙읿();
    public static string JsonExtension => a.ho.읻();
}

internal static class FieldFormat
{
    public static string Date => a.ho.인();
}

internal static class ExpressionsTypes
{
    public const string Anything = "";
}

internal static class Defines
{
    /// <summary>
    /// N11 is the .NET numeric format with group separators and eleven decimal places: 1234.5 gives
    /// 1,234.50000000000 under the invariant culture.
    /// </summary>
    public const string elevenDigitsNumber = "N11";
    /// <summary>
    /// gblist0001 is PAR, the same table name as Defaults.pageId.poseTableName.
    /// </summary>
    public const string gblist0001 = "PAR";
    public const string gblist0001Person = "PER";
    public const string user = "USR";
}

internal static class DbColumn
{
    public const string company = "BOL";
}
