namespace PluginSettings
{
    // the grid settings of the report page's report-server part: rows per page, a summary row at the bottom,
    // the view settings it starts from and the columns chosen
    public partial class Settings
    {
        public int? PageDisplayRow { get; set; }
        public bool HasSummaryRowAtBottom { get; set; }
        public List<zalvoTro.Report.Initialization.UiSetting> UiSetting { get; set; } = new();
        public string UiSettingCodeForReset { get; set; } = "";
        public List<SelectedColumn> Columns { get; set; } = new();
    }

    /// <summary>
    /// As a record, two columns are equal when both Id and Name are equal, which is what Contains
    /// and Distinct compare.
    /// </summary>
    public sealed record SelectedColumn(string Id, string Name);
}
