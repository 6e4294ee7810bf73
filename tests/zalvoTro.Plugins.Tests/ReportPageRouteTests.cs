using System.Net;
using Xunit;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report page answers on both its routes in the host (each declared once over the page's fragments).</summary>
[Collection(nameof(HostCollection))]
public class ReportPageRouteTests(HostFixture host)
{
    /// <summary>
    /// Each route is its own case, so dropping either route declaration fails exactly one case.
    /// </summary>
    [Theory]
    [InlineData("/Report?report=01-TRA")]
    [InlineData("/report.main")]
    public async Task TheHostServesTheReportPage(string url)
        => Assert.Equal(HttpStatusCode.OK, (await host.CreateClient().GetAsync(url)).StatusCode);
}
