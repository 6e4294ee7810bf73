namespace zalvoTro.Report.Pages;

public partial class Report_Settings
{
}
