namespace zalvoTro.Report.Models
{
    // A report column's export flag, its filter and the data source field it shows.
    public partial class ColumnOption
    {
        /// <summary>
        /// Defaults to true, so a new column is exported until it is switched off.
        /// </summary>
        public bool Export { get; set; } = true;
        public string? Filter { get; set; }
        public string? Field { get; set; } // the data source's field the column shows
    }
}
