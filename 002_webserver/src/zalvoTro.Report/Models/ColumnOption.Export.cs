namespace zalvoTro.Report.Models
{
    // What the report page reads of the models beyond their first fields.
    public partial class ColumnOption
    {
        public bool Export { get; set; } = true;
        public string? Filter { get; set; }
        public string? Field { get; set; } // the data source's field the column shows
    }
}
