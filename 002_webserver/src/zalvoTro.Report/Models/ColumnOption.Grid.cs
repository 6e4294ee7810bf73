/*
 * Describes a grid column: its id, display name, selection, grouping flag and format string.
 */
namespace zalvoTro.Report.Models
{
    public partial class ColumnOption
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public bool IsSelected { get; set; }
        public bool IsGrouped { get; set; } = false;
        public string? Format { get; set; }

    }
}
