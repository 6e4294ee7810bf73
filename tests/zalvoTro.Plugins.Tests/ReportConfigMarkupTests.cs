/*
 * Renders the configuration page and checks its markup: the layout table after cell 1 is mapped,
 * the add and delete buttons of the mapping table, and the navigation to the report page. It uses
 * OpenAsync, SelectReportAsync, Call and Rows from the other parts of ReportConfigTests.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using zalvoTro.Report.Models;

namespace zalvoTro.Plugins.Tests;

/// <summary>The page's markup (report.config/Pages/Report_Config.razor) and the handlers of zalvoTro.Report/Pages/Report_Config.cs.</summary>
public partial class ReportConfigTests
{
    [Fact]
    public async Task TheMarkupShowsTheLayoutRowsAndEditsTheMappingRows()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");
        // Mapping cell 1 is what puts the updated icon in the layout; Render refreshes the markup
        // after a handler that was called directly rather than through a click.
        await Call(page, "ToggleCell", "1");
        page.Render();

        // the layout rows: the source with its KD5, the mapped cell marked as updated
        Assert.Contains(page.FindAll("td[data-label='Source']"), td => td.TextContent.Trim() == "KPL.NUM");
        Assert.NotEmpty(page.FindAll("td[data-label='Updated'] svg"));

        // Add below inserts an empty row after the only row; deleting the first row then leaves
        // only that empty row.
        await page.Find("button[title='Add below']").ClickAsync(new());
        Assert.Equal(["1", ""], Rows(page).Select(r => r.Cell));
        await page.FindAll("button[aria-label='Delete']").First().ClickAsync(new());
        Assert.Equal("", Assert.Single(Rows(page)).Cell);
    }

    [Fact]
    public async Task NavigatesToTheReportPage()
    {
        var page = await OpenAsync();

        await Call(page, "NavigateToReport");

        // bUnit's fake NavigationManager records the target, so the URI shows where the page
        // navigated to.
        Assert.EndsWith("/Report", context.Services.GetRequiredService<NavigationManager>().Uri);
    }
}
