namespace zalvoTro.Report
{
    // the report page's report-server view settings: one setting named after its key
    public static class Initialization
    {
        public sealed record UiSetting(string UiSettingCode, string Name);
        public sealed record UiSettings(List<UiSetting> Items);

        /// <summary>
        /// data and state are not used. The result always holds exactly one item, named
        /// translate(key).
        /// </summary>
        public static UiSettings InitializationUiSettings(string key, object? data, object? state, Func<string, string> translate)
            => new([new UiSetting(key, translate(key))]);
    }

    public static class Helper
    {
        // the column rows are grouped and subtotalled by: the first of the given columns
        public static string GetCategoryKey(List<string> keys) => keys.FirstOrDefault() ?? "";
    }

    public static class Constants
    {
        public static class Keywords
        {
            // the head of the page's conditions meant for the report server
            public const string ReserveReportToken = "RPT_";
        }
    }
}
