namespace zalvoTro.Report.Models
{
    public partial class UserReportViews
    {
        // report id -> the view opened first
        public Dictionary<string, string> DefaultViews { get; set; } = [];
    }
}
