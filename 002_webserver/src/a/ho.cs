// The plug-ins' string table: the obfuscator moved the string literals of both plug-ins into this class
// (one parameterless method per literal). Rebuilt from the callers: each value is inferred from how the
// code that calls it uses the string.
using MudBlazor;

#pragma warning disable CS8981 // lower-case type name: the obfuscator's name, kept for the callers

namespace a
{
    public static class ho
    {
        // Common: empty string, separators and placeholders used across the plug-ins
        public static string 잿() => "";
        public static string 잇() => " ";
        public static string 재() => ": ";
        public static string 장() => " — ";
        public static string 잕잱() => " | ";
        public static string 잳() => " → ";
        public static string 쟴쟍() => " - ";
        public static string 쟴쟴() => "; ";
        public static string 쟙쟅() => " / ";
        public static string 쟫잴() => ";";
        public static string 쟙잖() => "/";
        public static string 쟴자() => "...";
        public static string 쟫장() => "{0}";
        public static string 쟴쟊() => "{count}";
        public static string 쟴쟣() => "{userId}";
        public static string 쟄읽() => "{file}";
        public static string 잶() => "{cell}";

        // Nav menu entry of the Report plug-in (Registration.cs)
        public static string 잤() => "Reports";
        public static string 쟣() => Icons.Material.Filled.Assessment;
        public static string 잜() => "report.favorite";

        // Accounting balance request ('F','B'): function and report codes, blank for "all", language; the five balance types
        public static string _nemw() => "1";
        public static string _nemu() => "1";
        public static string _nemx() => " ";
        public static string _1st() => "1";
        public static string _2() => "D";
        public static string _CT() => "F";
        public static string _ECN() => "B";
        public static string _ECL() => "P";
        public static string _IJU() => "A";

        // ERP wire layer: Garp gateway URL prefix (PATCH/GET {prefix}{sessionId}), NUL padding, field separator
        public static string 쟆() => "api/garp/";
        public static string 쟄잯() => "\0";
        public static string 쟄쟋() => "|";

        // GarpSystem: image extensions tried in order, default login user/terminal, login error texts (301/302/303)
        public static string 쟙잩() => ".jpg";
        public static string 쟙쟳() => ".png";
        public static string 쟙잚() => ".svg";
        public static string 쟙쟠() => ".bmp";
        public static string 잴쟑() => "WEBUSER";
        public static string 잴읺() => "WB";
        public static string 잴읾() => "Login failed: unknown user";
        public static string 잴쟱() => "Login failed: wrong password";
        public static string 잴쟋() => "Login failed: maximum number of users reached: ";

        // AlriTecTable (GarpTable/GarpFilter/GarpField): error log format, comparison symbols, filter slot names 10-12, ToString fragments
        public static string 잴쟬() => "{0}.{1}: {2}";
        public static string 잴쟃() => "<=,>=,<>,=,<,>";
        public static string 쟍잮() => "<=";
        public static string 쟍쟩() => ">=";
        public static string 쟄쟉() => "X";
        public static string 쟄쟥() => "Y";
        public static string 쟄잲() => "Z";
        public static string 잴읹() => "Field{id=";
        public static string 잴잱() => ", ftype=";
        public static string 잴잦() => ", type=";
        public static string 잴쟈() => ", uCase=";
        public static string 잴쟂() => ", value=";
        public static string 잴쟰() => "}";
        public static string 쟊쟉() => "GarpField[";
        public static string 쟊임() => "]";

        // Utils: date formats ConvertDate accepts (output default is yyMMdd), and the NetType tag
        public static string 쟄쟃() => "yyyyMMdd";
        public static string 쟄쟬() => "dd.MM.yyyy";
        public static string 쟄쟀() => "dd.MM.yy";
        public static string 쟄쟒() => "d.M.yyyy";
        public static string 쟄쟚() => "d.M.yy";
        public static string 쟄쟡() => "dd/MM/yyyy";
        public static string 쟄잛() => "dd/MM/yy";
        public static string 쟄읹() => "MM/dd/yyyy";
        public static string 쟄잱() => "M/d/yyyy";
        public static string 쟄잦() => "yyyy/MM/dd";
        public static string 쟄쟈() => "yyyy.MM.dd";
        public static string 쟄쟂() => "dd-MM-yyyy";
        public static string 쟄쟰() => "dd-MM-yy";
        public static string 쟄잒() => "yy-MM-dd";
        public static string 쟄쟖() => "ddMMyyyy";
        public static string 잪() => "yyyy-MM-dd";
        public static string 쟄잫() => "yyyy-MM-dd HH:mm:ss";
        public static string 쟄잁() => "yyyy-MM-dd'T'HH:mm:ss";
        public static string 쟄잨() => "dd.MM.yyyy HH:mm";
        public static string 쟄잤() => "yyyyMMddHHmmss";
        public static string 쟄쟣() => "System.String";

        // Report catalogue in the ERP (Services/ReportGenerator.cs): data source and its 27 fields (same ids as 001's PP1008 list)
        public static string 쟓읺() => "PP10";
        public static string 쟄잴() => "1020";
        public static string 쟄쟔() => "1030";
        public static string 쟄쟙() => "1031";
        public static string 쟍잰() => "1050";
        public static string 쟍쟛() => "1051";
        public static string 쟍잹() => "1052";
        public static string 쟍쟐() => "1053";
        public static string 쟍잃() => "1054";
        public static string 쟍잠() => "1055";
        public static string 쟍잷() => "1056";
        public static string 쟍쟇() => "1057";
        public static string 쟍쟷() => "1058";
        public static string 쟍장() => "1059";
        public static string 쟙쟶() => "1060";
        public static string 쟍쟆() => "1061";
        public static string 쟫잳() => "1062";
        public static string 쟫잻() => "1063";
        public static string 쟫잊() => "1064";
        public static string 쟫인() => "1065";
        public static string 쟫잌() => "1066";
        public static string 쟍쟞() => "1070";
        public static string 쟍잺() => "1071";
        public static string 쟍쟅() => "1072";
        public static string 쟍쟘() => "1073";
        public static string 쟍일() => "1074";
        public static string 쟍잂() => "1080";
        public static string 쟍잙() => "1081";

        // Report catalogue keys: group markers, key ranges and prefixes, characters dropped from parent ids in file names, report-id separator, node message prefix
        public static string 쟓쟎() => ",";
        public static string 잩() => "_";
        public static string 쟓쟯() => "*";
        public static string 쟓쟤() => "RG";
        public static string 쟓쟑() => "RA";
        public static string 잴쟊() => ",00";
        public static string 잴자() => ",99";
        public static string 잴쟫() => "*00";
        public static string 잴쟄() => "*99";
        public static string 잴잕() => "ÖÖÖÖ";
        public static string 잴잴() => "Ö";
        public static string 잴쟓() => "(";
        public static string 잴쟔() => ")";
        public static string 잴쟙() => "!";
        public static string 잂() => "RS";
        public static string 쟳() => "\\";
        public static string 쟊쟠() => "-";
        public static string 쟅() => "NSH$:";

        // Plug-in file store: base path, settings files (global, per user), backup/restore, mapping files, registry, per-user files
        public static string 쟄잔() => "plugins";
        public static string 쟓잼() => "Configuration/settings.json";
        public static string 잴쟥() => "Configuration/users/";
        public static string 잴쟣() => "Configuration";
        public static string 잴잜() => "users";
        public static string 읻() => ".json";
        public static string 쟊잚() => "Configuration/users/";
        public static string 쟄쟵() => "Configuration/";
        public static string 쟍쟴() => "settings.json";
        public static string 쟍잕() => "users/";
        public static string 쟙잭() => "dialoganswers_";
        public static string 쟙쟭() => "reportviews_";
        public static string 쟓쟗() => "Configuration/dialoganswers_";
        public static string 쟙읿() => "Configuration/reportviews_";
        public static string 쟓잖() => "Configuration/report.xml";
        public static string 쟍자() => "settings_";
        public static string 쟙쟲() => "_backup_";
        public static string 쟍쟊() => "yyyyMMdd_HHmmss";
        public static string 쟊잮() => ".zip";
        public static string 쟓잿() => "mappings_backup_";
        public static string 쟓쟓() => "mapping_export_";
        public static string 쟓쟴() => "yyyy-MM-dd_HHmmss";
        public static string 쟓쟔() => "_export.json";
        public static string 쟓잪() => "Export/Report.xlsx";
        public static string 쟓쟟() => "Report.xlsx";

        // Settings defaults and scope labels (PluginSettings, AppHelper, Report_Settings)
        public static string 쟥() => "#E3F2FD";
        public static string 잲() => "#0D47A1";
        public static string 잯() => "#FFF8E1";
        public static string 잔() => "#5D4037";
        public static string 쟍쟃() => "#FFFFFF";
        public static string 쟊인() => "user";
        public static string 쟊잻() => "global";

        // Host API, browser JavaScript functions and local-storage keys, navigation targets, ERP terminal of the report run
        public static string 쟓쟏() => "api/session/start";
        public static string 쟓쟉() => "application/json";
        public static string 쟓잏() => "downloadBase64File";
        public static string 쟓잭() => "showMagazineLoader";
        public static string 쟓잕() => "downloadJsonFile";
        public static string 쟊쟎() => "storeReportSettings";
        public static string 쟔쟥() => "reportCache";
        public static string 잕잦() => "{}";
        public static string 쟓잰() => "getStoredSetting";
        public static string 쟊쟤() => "themeSettings";
        public static string 쟍쟄() => "downloadFilesAsZip";
        public static string 쟄잽() => "Report";
        public static string 쟓잴() => "RP";

        // JSON property names of exported mapping files read back on import
        public static string 쟓쟡() => "mapping_wrapper";
        public static string 쟓잛() => "dataById";
        public static string 쟓읹() => "ReportConfigMapping";
        public static string 쟓잱() => "SelectedReport";
        public static string 쟓잦() => "SelectedFile";
        public static string 쟓쟈() => "File";
        public static string 쟓쟂() => "FileName";

        // Report grid and mapping: Part codes of fixed rows, Format codes (number, date, general, hidden), label prefix, dialog date handling, mapping validation
        public static string 쟫잖() => "H";
        public static string 쟫잞() => "F";
        public static string 잎() => "N";
        public static string 인() => "D";
        public static string 잮() => "G";
        public static string 쟫쟚() => "I";
        public static string 쟧() => "FORMAT_";
        public static string 쟌() => "?";
        public static string 쟷() => "yyMMdd";
        public static string 잌() => "991231";
        public static string 쟩() => "\\s+";
        public static string 쟄잎() => "0";
        public static string 쟟() => "missing";
        public static string 잟() => "moved";
        public static string 잭() => "mismatch";
        public static string 잏() => "mud-theme-primary";
        public static string 쟪() => "mud-error-text";
        public static string 쟭() => "mud-warning-text";
        public static string 읽() => ": '";
        public static string 쟵() => "' → '";
        public static string 잀() => "'";

        // Console log prefixes
        public static string 잺() => "Session error: ";
        public static string 쟓임() => "Session could not be created: ";
        public static string 쟓잞() => "LoadSettingsAsync: ";
        public static string 쟓쟲() => "LoadMappingConfigAsync: ";
        public static string 쟍쟫() => "Backup: cannot read ";
        public static string 쟍잴() => "Backup failed: ";
        public static string 쟍쟬() => "Report_Settings init: ";
        public static string 쟍쟑() => "Restore: cannot save ";
        public static string 쟍쟋() => "Restore failed: ";
        public static string 쟄작() => "Export: cannot read ";
        public static string 쟓자() => "Export of all mappings failed: ";
        public static string 쟓쟍() => "Export failed: ";
        public static string 쟓잫() => "Import failed: ";
        public static string 잊() => "ValidateMappingData: no report definitions loaded";

        // Razor component parameter names (MudBlazor 8.15)
        public static string 쟄() => "ChildContent";
        public static string 쟉() => "Class";
        public static string 쟓() => "Style";
        public static string 쟴쟄() => "Typo";
        public static string 쟑() => "Icon";
        public static string 쟴잱() => "Size";
        public static string 쟴잗() => "Severity";
        public static string 쟃() => "Dense";
        public static string 쟴잴() => "StartIcon";
        public static string 쟫() => "Color";
        public static string 읺() => "Variant";
        public static string 읾() => "FullWidth";
        public static string 쟱() => "OnClick";
        public static string 쟴잨() => "Text";
        public static string 쟴쟔() => "Row";
        public static string 쟴쟙() => "Spacing";
        public static string 쟴쟎() => "Tag";

        // CSS classes and styles
        public static string 잼() => "pa-4";
        public static string 잕쟞() => "overflow-y: auto;";
        public static string 잕잆() => "me-2";
        public static string 잕쟖() => "mb-2";
        public static string 잕쟁() => "mb-4";
        public static string 잕쟜() => "my-2";
        public static string 쟗() => "mt-2";
        public static string 잕쟄() => "mt-2 mb-4";

        // Markup between components (Razor whitespace)
        public static string 잕잠() => "\r\n    ";
        public static string 쟴읺() => "\r\n        ";
        public static string 쟴쟓() => "\r\n            ";
        public static string 쟴쟚() => "\r\n                ";
        public static string 쟴잙() => "\r\n                    ";
        public static string 쟴쟕() => "\r\n                        ";
        public static string 쟴쟉() => "&nbsp;";
        public static string 자잭() => "\r\n";

        // MudBlazor icons
        public static string 쟴임() => Icons.Material.Filled.HelpOutline;
        public static string 잕쟷() => Icons.Material.Filled.Lightbulb;
        public static string 잕잝() => Icons.Material.Filled.DeleteSweep;
        public static string 잕읿() => Icons.Material.Filled.ChevronRight;
        public static string 쟴쟏() => Icons.Material.Filled.ClearAll;

        // Language-file keys: common buttons
        public static string 쟫쟅() => "LABEL_OK";
        public static string 쟫잺() => "LABEL_CANCEL";
        public static string 쟙작() => "LABEL_YES";
        public static string 쟍잿() => "LABEL_NO";
        public static string 잕쟆() => "LABEL_CLEAR";
        public static string 잕잺() => "LABEL_CLOSE";
        public static string 잡() => "LABEL_LOADING";

        // Language-file keys: report page
        public static string 쟴잼() => "LABEL_RESTORE_ANSWERS";
        public static string 쟓쟪() => "Message_RESTORE_ANSWERS_CONFIRM";
        public static string 쟓쟭() => "Message_ANSWERS_RESTORED";
        public static string 쟓잟() => "Message_EXPORT_FILE_EMPTY";
        public static string 쟙잪() => "Message_COLUMNS_RESET";
        public static string 쟙잏() => "Message_PENDING_ACTION";
        public static string 쟙쟟() => "Message_REPORT_LOADED";
        public static string 쟙잗() => "Message_VIEW_APPLIED";

        // Language-file keys: settings page (reset, backup, restore, help drawer)
        public static string 쟙잓() => "LABEL_RESET_SETTINGS";
        public static string 쟙재() => "Message_RESET_SETTINGS_CONFIRM";
        public static string 쟍쟓() => "LABEL_BACKUP_DONE";
        public static string 쟍쟔() => "Message_BACKUP_DONE";
        public static string 쟍쟙() => "LABEL_BACKUP_EMPTY";
        public static string 쟍쟍() => "Message_BACKUP_EMPTY";
        public static string 쟍쟏() => "LABEL_ERROR";
        public static string 쟍쟉() => "Message_ERROR";
        public static string 쟍임() => "LABEL_INVALID_FILE";
        public static string 쟍쟎() => "Message_SELECT_ZIP_FILE";
        public static string 쟍쟤() => "LABEL_RESTORE_SETTINGS";
        public static string 쟍쟯() => "Message_RESTORE_SETTINGS_CONFIRM";
        public static string 쟍읺() => "Message_FILES_RESTORED";
        public static string 쟍읾() => "Message_FILES_SKIPPED";
        public static string 쟍쟱() => "LABEL_RESTORE_DONE";
        public static string 자쟌() => "HELP_SETTINGS_TITLE";
        public static string 자잪() => "HELP_SETTINGS_TEXT1";
        public static string 자잏() => "HELP_SETTINGS_TEXT2";
        public static string 자쟟() => "HELP_SETTINGS_TEXT3";
        public static string 자잟() => "HELP_SETTINGS_NOTE";
        public static string 잕장() => "HELP_TIP";

        // Language-file keys: configuration page (mapping validation, import/export, header)
        public static string 잽() => "Message_MAPPING_CELL_NOT_FOUND";
        public static string 잻() => "LABEL_SUGGESTED_CELL";
        public static string 쟢() => "LABEL_TITLE";
        public static string 잓() => "LABEL_PART";
        public static string 작() => "LABEL_SOURCE";
        public static string 쟴잿() => "LABEL_CELL";
        public static string 쟴잕() => "Message_CORRECTIONS_APPLIED";
        public static string 쟴쟫() => "LABEL_REPORT_CONFIG_TITLE";
        public static string 쟴쟯() => "LABEL_CLEAR_MAPPING";
        public static string 쟴쟤() => "LABEL_HELP";
        public static string 쟓쟚() => "Message_IMPORT_FILE_EMPTY";
        public static string 쟓쟱() => "Message_IMPORT_INVALID_FORMAT";
        public static string 쟓쟰() => "LABEL_OVERWRITE_MAPPING";
        public static string 쟓잒() => "Message_OVERWRITE_MAPPING_CONFIRM";
        public static string 쟓쟖() => "Message_IMPORT_SUCCESS";
        public static string 잕쟈() => "LABEL_NEW_MAPPING_FILE";
        public static string 잕쟂() => "Message_NEW_MAPPING_FILE_CONFIRM";
        public static string 쟓쟒() => "Message_IMPORT_ERROR";
        public static string 쟄재() => "Message_EXPORTING";
        public static string 쟓쟊() => "Message_EXPORT_ALL_DONE";
        public static string 쟓쟫() => "Message_EXPORT_ERROR";
        public static string 쟓쟄() => "Message_NO_MAPPING_TO_EXPORT";
        public static string 쟓쟙() => "Message_EXPORT_SUCCESS";
        public static string 쟄잡() => "Message_CREATING_DIALOG";

        // Language-file keys: configuration page help drawer
        public static string 잕쟕() => "HELP_CONFIG_TITLE";
        public static string 잕쟅() => "HELP_CONFIG_HEADING";
        public static string 잕쟘() => "HELP_CONFIG_INTRO";
        public static string 잕일() => "HELP_CONFIG_Q1";
        public static string 잕잚() => "HELP_CONFIG_A1";
        public static string 잕잂() => "HELP_CONFIG_Q2";
        public static string 잕쟠() => "HELP_CONFIG_A2";
        public static string 잕잙() => "HELP_CONFIG_Q3";
        public static string 잕잇() => "HELP_CONFIG_A3";
        public static string 잕잗() => "HELP_CONFIG_A3_ITEM1";
        public static string 잕쟝() => "HELP_CONFIG_A3_ITEM2";
        public static string 잕쟧() => "HELP_CONFIG_A3_ITEM3";
        public static string 잕쟌() => "HELP_CONFIG_A3_ITEM4";
        public static string 잕잪() => "HELP_CONFIG_A3_ITEM5";
        public static string 잕잏() => "HELP_CONFIG_A3_ITEM6";
        public static string 잕잡() => "HELP_CONFIG_Q4";
        public static string 잕쟟() => "HELP_CONFIG_A4";
        public static string 잕쟦() => "HELP_CONFIG_Q5";
        public static string 잕잟() => "HELP_CONFIG_A5";
        public static string 잕쟮() => "HELP_CONFIG_Q6";
        public static string 잕잭() => "HELP_CONFIG_A6";
        public static string 잕잣() => "HELP_CONFIG_Q7";
        public static string 잕쟪() => "HELP_CONFIG_A7";
        public static string 잕잘() => "HELP_CONFIG_Q8";
        public static string 잕쟭() => "HELP_CONFIG_A8";
        public static string 잕잢() => "HELP_CONFIG_Q9";
        public static string 잕잮() => "HELP_CONFIG_A9";
        public static string 잕잾() => "HELP_CONFIG_Q10";
        public static string 잕쟩() => "HELP_CONFIG_A10";
        public static string 잕쟨() => "HELP_CONFIG_Q11";
        public static string 잕인() => "HELP_CONFIG_A11";
        public static string 잕잩() => "HELP_CONFIG_Q12";
        public static string 잕잎() => "HELP_CONFIG_A12";
        public static string 잕쟳() => "HELP_CONFIG_Q13";
        public static string 잕잌() => "HELP_CONFIG_A13";

        // Fields used as properties (zalvoTro.Report/Pages/Report_Config.cs): mapping delete / re-sync texts, placeholders, paths
        public static string jho => "Message_NO_MAPPING_FILE_SELECTED";
        public static string jjo => "Message_MAPPING_FILE_NOT_SAVED";
        public static string kgo => "LABEL_DELETE_MAPPING";
        public static string kho => "Message_DELETE_MAPPING_CONFIRM";
        public static string kio => "{file}";
        public static string fbo => "LABEL_YES";
        public static string gbo => "LABEL_NO";
        public static string klo => "Configuration/";
        public static string hhx => "Message_MAPPING_DELETED";
        public static string hhy => "Message_MAPPING_DELETE_ERROR";
        public static string lo => ": ";
        public static string kjo => "Message_MAPPING_FILE_EXISTS";
        public static string kko => "{file}";
        public static string iko => "LABEL_UPDATE_MAPPING";
        public static string ilo => "Message_UPDATE_MAPPING_CONFIRM";
        public static string ojo => "Mapping row of cell ";
        public static string ojp => " is not in the template any more: removed";
        public static string nho => "0";
        public static string oiq => "Cell ";
        public static string oir => " -> ";
        public static string ois => " not moved, already mapped: ";
        public static string ijm => "Message_RESYNC_CLEARED";
        public static string ijo => "Message_RESYNC_MISSING";
        public static string ijk => "Message_RESYNC_UNCHANGED";
        public static string hho => "Message_RESYNC_DONE";
        public static string nhp => "{changed}";
        public static string nhr => "{unchanged}";
        public static string nht => "{cleared}";
        public static string nhq => "{missing}";
        public static string nge => "{count}";
        public static string hlr => "Report";
    }
}
