namespace zalvoTro.Report.Models
{
    // What the report page reads of the models beyond their first fields.
    public partial class ColumnOption
    {
        public bool Export { get; set; } = true;
        public string? Filter { get; set; }
        public string? Field { get; set; } // the data source's field the column shows
    }

    public partial class UserReportViews
    {
        // report id -> the view opened first
        public Dictionary<string, string> DefaultViews { get; set; } = [];
    }
}

namespace AlriTec
{
    public partial class ReportGenerator
    {
        public partial class ReportColumn
        {
            public string Id => KEY.ToString();
            public bool DISPLAY { get; set; } = true;
            public string MATCH { get; set; } = "";
        }
    }
}
