/*
 * Holds the plug-in's settings as a tree of plain objects whose property initializers supply the
 * defaults, and loads that tree from JSON through SettingsManager. LoadAsync reads the file text
 * through the AppHelper and service that Use stored, then deserializes it into Settings. Because
 * System.Text.Json sets only the properties present in the JSON, any missing key keeps its
 * initializer value. Use must run before LoadAsync, or every load yields the defaults.
 */
using System.Collections.Generic;
using System.Text.Json;
using Plugin.Shared;
using zalvoTro.Report.Resources.Helper;

namespace PluginSettings
{
    public partial class Settings
    {
        public string License { get; set; } = string.Empty;
        public MagicSettings Magic { get; set; } = new MagicSettings();
        /// <summary>
        /// These colour maps start empty, and a JSON object for one of them replaces the whole
        /// dictionary rather than merging into it.
        /// </summary>
        public Dictionary<string, string> PartsColor { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> SourceColor { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> MappedColor { get; set; } = new Dictionary<string, string>();
        public ReportSettings Report { get; set; } = new ReportSettings();
        public FavoriteSettings Favorite { get; set; } = new FavoriteSettings();
        public ExportSettings Export { get; set; } = new ExportSettings();
        public ConfigSettings Config { get; set; } = new ConfigSettings();
    }

    public class MagicSettings
    {
        public int BreakAfterPage { get; set; } = 4;
        public int CandidateStartPart { get; set; } = 1;
        public int CandidateEndPart { get; set; } = 8;
        public int DistinctCount { get; set; } = 2;
        public double HoldFactor { get; set; } = 3.0;
    }

    public class ReportSettings
    {
        public int RowsPerPage { get; set; } = 10;
        public string SummaryBackgroundColor { get; set; } = a.ho.쟥();
        public string SummaryTextColor { get; set; } = a.ho.잲();
        public bool ValidationOnRun { get; set; } = true;
        public bool GridDense { get; set; } = true;
        public bool GridHover { get; set; } = true;
        public bool GridBordered { get; set; } = true;
        public bool GridStriped { get; set; } = true;
        public int GridElevation { get; set; } = 4;
        public string GridClass { get; set; } = a.ho.잿();
    }

    public class FavoriteSettings
    {
        public bool ShowGroupingReport { get; set; } = true;
        public bool GridDense { get; set; } = true;
        public bool GridHover { get; set; } = true;
        public bool GridBordered { get; set; } = true;
        public bool GridStriped { get; set; } = true;
    }

    public class ExportSettings
    {
        public bool AutoSizeExcel { get; set; } = true;
        public bool ButtonExcel { get; set; } = true;
        public bool ButtonPDF { get; set; } = true;
        public bool ButtonJSON { get; set; } = true;
    }

    public class ConfigSettings
    {
        public bool GridDense { get; set; } = true;
        public bool GridHover { get; set; } = true;
        public bool GridBordered { get; set; } = true;
        public bool GridStriped { get; set; } = true;
        public string TextRowBackgroundColor { get; set; } = a.ho.잯();
        public string TextRowTextColor { get; set; } = a.ho.잔();
        public bool UseBufferReading { get; set; } = true;
        public int BufferRecordSize { get; set; } = 5;
        /// <summary>
        /// Has no initializer, so it stays null unless the JSON supplies it.
        /// </summary>
        public string? LastModification { get; set; }
        public List<string> DefaultWorkSheets { get; set; } = new List<string>();
        /// <summary>
        /// As a set, repeated sheet names in the JSON collapse to one entry.
        /// </summary>
        public HashSet<string> SelectedWorkSheet { get; set; } = new HashSet<string>();
    }

    /// <summary>Reads a settings file for callers that hold no services: through the plug-in file store that the
    /// AppHelper last read from (every user's client talks to the same host).</summary>
    public static class SettingsManager
    {
        private static AppHelper? helper;
        private static IAppPluginService? service;

        /// <summary>
        /// Stores both references together because LoadAsync needs both. The fields are static, so
        /// calling Use again replaces the pair for all later loads.
        /// </summary>
        internal static void Use(AppHelper appHelper, IAppPluginService appPluginService) => (helper, service) = (appHelper, appPluginService);

        public static async Task<Settings> LoadAsync(string path)
        {
            // Before Use has run there is no store to read from, so defaults come back instead of
            // an exception.
            if (helper is null || service is null)
                return new Settings();
            var json = await helper.GetFile(service, path);
            // Null, empty or whitespace text, and JSON that deserializes to null (the literal
            // null), all give a fresh default Settings. Malformed JSON makes Deserialize throw,
            // and that exception reaches the caller.
            return string.IsNullOrWhiteSpace(json) ? new Settings() : JsonSerializer.Deserialize<Settings>(json) ?? new Settings();
        }
    }
}
