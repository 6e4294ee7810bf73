using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report page's start-up (InitializeAsync) and the grid it sets up, on a report mapped as the
/// configuration page saves it (date column D with yyMMdd values, amount N).</summary>
public partial class ReportPageTests
{
    [Fact]
    public void WithoutTheHostsTokenThePageGoesToTheLogin()
    {
        JSInterop.Setup<string>("getStoredSetting", "token").SetResult("");
        Render<MudPopoverProvider>();
        var page = Render<ReportPage>();

        var navigation = Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.EndsWith("/login?redirectTo=Report", navigation.Uri), TimeSpan.FromSeconds(5));
    }
}
