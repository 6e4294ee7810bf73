/*
 * Carries an update's version, download link, notes and mandatory flag; each string starts as "x"
 * rather than null.
 */
namespace zalvoTro.Report;

public class UpdateInfo
{
    public string version { get; set; } = "x";
    public string downloadUrl { get; set; } = "x";
    public string notes { get; set; } = "x";
    public bool mandatory { get; set; }
}
