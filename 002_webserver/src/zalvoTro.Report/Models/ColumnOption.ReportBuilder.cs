/*
 * Adds the per-column settings that the report builder's options grid edits: the source column,
 * label, sort position, negative flag, header text, width, alignment, format code and data type.
 */
namespace zalvoTro.Report.Models
{
    // What the report builder's options grid (Pages/ReportBuilder.razor) edits per column.
    public partial class ColumnOption
    {
        public string Column { get; set; } = string.Empty;
        public string GarpLabel { get; set; } = string.Empty;
        public int? SortOrder { get; set; }
        public bool IsNegative { get; set; }
        public string HeaderDisplay { get; set; } = string.Empty;
        public int? WidthPx { get; set; }
        public string Alignment { get; set; } = "left";
        public string? FormatCode { get; set; }
        public string DataType { get; set; } = string.Empty;
    }
}
