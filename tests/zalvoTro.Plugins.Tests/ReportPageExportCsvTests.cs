/*
 * Checks the CSV export reached from the page's settings menu. After a run of RA01TRA, the menu
 * item passes the CSV as base64 plus a file name to the downloadBase64File interop call, and the
 * decoded text is split into lines and checked.
 */
using Bunit;
using Xunit;

namespace zalvoTro.Plugins.Tests;

public partial class ReportPageTests
{
    [Fact]
    public async Task TheSettingsMenuExportsTheGridAsCsv()
    {
        var page = Open("RA01TRA");
        await Run(page, 10);

        await Act(e => e.ClickAsync(new()), () => page.Find(".mud-menu button"));
        await Act(e => e.ClickAsync(new()), () => Popover(".mud-menu-item", i => i.TextContent.Contains("CSV")));

        var csv = JSInterop.VerifyInvoke("downloadBase64File");
        var lines = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)csv.Arguments[0]!)).TrimEnd().Split(Environment.NewLine);
        // The file has 21 lines, which is more than the 10 rows on the first grid page, so the
        // export is not limited to the visible page.
        Assert.Equal(21, lines.Length);
        Assert.Contains("Amount", lines[0]);
        Assert.Contains(lines, l => l.Contains("Payments to suppliers") && l.Contains("-8000.00"));
        Assert.EndsWith(".csv", (string)csv.Arguments[1]!);
    }
}
