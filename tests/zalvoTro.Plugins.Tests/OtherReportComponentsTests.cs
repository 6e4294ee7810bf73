/*
 * Renders two report components with bUnit. The first test shows the toolbar on its own and checks
 * that the view name appears and that its first two buttons reach the parent's callbacks. The
 * second walks the report builder's dialogs against the shared in-memory host, from typed columns
 * to a saved file. Each test builds a fresh context with loose JS interop and MudBlazor's
 * services.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.Shared;
using Xunit;
using zalvoTro.Report.Models;
using zalvoTro.Report.Pages;

namespace zalvoTro.Plugins.Tests;

/// <summary>The components that shared the class name Report (issue 9), each under its own name.</summary>
[Collection(nameof(HostCollection))]
public class OtherReportComponentsTests(HostFixture host)
{
    /// <summary>
    /// Loose mode gives unconfigured JS calls default results instead of throwing, so no interop
    /// has to be set up per test.
    /// </summary>
    private static BunitContext NewContext()
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        return ctx;
    }

    [Fact]
    public async Task ToolbarShowsTheViewAndReportsItsButtonsToTheParent()
    {
        await using var ctx = NewContext();
        var headerClicks = 0;
        bool? panel = null;
        var toolbar = ctx.Render<ReportToolbar>(p => p
            .Add(t => t.CurrentView, new ReportView { Name = "Stock by item" })
            .Add(t => t.OnHeaderButtonClick, () => headerClicks++)
            .Add(t => t.PanelOpenChanged, open => panel = open));

        Assert.Contains("Stock by item", toolbar.Find("h5").TextContent);
        // The first button is taken as the header button and the second as the panel toggle, so
        // reordering the toolbar's buttons breaks these clicks.
        toolbar.FindAll("button")[0].Click();
        toolbar.FindAll("button")[1].Click();
        Assert.Equal(1, headerClicks);
        Assert.True(panel);
    }

    [Fact]
    public async Task ReportBuilderTurnsTypedColumnsIntoOptionsAndSavesTheReportInTheFileStore()
    {
        await using var ctx = NewContext();
        ctx.Services.AddSingleton(host.Plugin());
        // The builder's inputs are looked up through the dialog provider, and the popover provider
        // is rendered for MudBlazor's popups.
        var dialogs = ctx.Render<MudDialogProvider>();
        ctx.Render<MudPopoverProvider>();
        ctx.Render<ReportBuilder>();
        // The dialog renders asynchronously; the first two inputs are then taken as report name
        // and column list.
        dialogs.WaitForAssertion(() => Assert.True(dialogs.FindAll("input").Count > 2), TimeSpan.FromSeconds(5));

        dialogs.FindAll("input")[0].Change("Stock");
        // The columns go in as one comma-separated string, and the saved JSON is later expected to
        // hold Qty without its leading space.
        dialogs.FindAll("input")[1].Change("Item, Qty");
        await dialogs.InvokeAsync(() => dialogs.FindAll("button").Single(b => b.TextContent.Contains("Generate Report")).Click());
        await dialogs.InvokeAsync(() => dialogs.FindAll("button").Single(b => b.TextContent.Contains("Export Report")).Click());
        dialogs.WaitForElement(".mud-message-box");
        await dialogs.InvokeAsync(() => dialogs.FindAll(".mud-message-box button").Single(b => b.TextContent.Contains("Save")).Click());

        // The file sits under the store's plugins/Report/ReportBuilder folder and is named after
        // the report typed above.
        var file = Path.Combine(host.FileStore, "plugins/Report/ReportBuilder/Stock.json");
        dialogs.WaitForAssertion(() => Assert.True(File.Exists(file)), TimeSpan.FromSeconds(5));
        var saved = await File.ReadAllTextAsync(file);
        Assert.Contains("\"GarpLabel\":\"Qty\"", saved);
    }
}
