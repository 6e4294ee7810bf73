/*
 * Tests the plug-in's view dialogs by showing each one through the dialog service inside a
 * rendered dialog provider, clicking buttons in the rendered markup and checking the result the
 * dialog closes with. Each test first calls Open, which builds a page context, sets the helper's
 * path and loads the plug-in language, then renders the popover and dialog providers the dialogs
 * draw into. Buttons are found either by MudBlazor CSS classes or by matching an icon's path data
 * inside the button's markup.
 */
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report-view dialogs, opened through IDialogService as the Report page opens them, with the plug-in's
/// language from the host's file store.</summary>
[Collection(nameof(HostCollection))]
public class ViewDialogTests(HostFixture host)
{
    /// <summary>
    /// Builds the host setup for one test; the caller owns the returned context and disposes it.
    /// </summary>
    private async Task<(PluginPageContext Context, IRenderedComponent<MudDialogProvider> Provider)> Open()
    {
        var ctx = new PluginPageContext(host, "VIEWS");
        var helper = ctx.Services.GetRequiredService<AppHelper>();
        await helper.InitializeAndSetPath();
        // The language load runs after InitializeAndSetPath and is given that same helper.
        await ctx.Services.GetRequiredService<LocalLanguageService>().InitializeAndLoad(ctx.Plugin, helper, null);
        // MudBlazor popovers need a MudPopoverProvider, so it is rendered alongside the dialog
        // provider.
        ctx.Render<MudPopoverProvider>();
        return (ctx, ctx.Render<MudDialogProvider>());
    }

    /// <summary>
    /// Calls ShowAsync on the renderer's dispatcher with an empty title; the returned reference's
    /// Result completes when the dialog closes.
    /// </summary>
    private static Task<IDialogReference> Show<T>(IRenderedComponent<MudDialogProvider> provider, DialogParameters parameters) where T : Microsoft.AspNetCore.Components.IComponent =>
        provider.InvokeAsync(() => provider.Services.GetRequiredService<IDialogService>().ShowAsync<T>("", parameters));

    // The button whose icon is the MudBlazor icon given (its path data).
    private static AngleSharp.Dom.IElement IconButton(AngleSharp.Dom.IElement row, string icon) =>
        row.QuerySelectorAll("button").Single(b => b.InnerHtml.Contains(Regex.Matches(icon, "d=\"([^\"]+)\"").Last().Groups[1].Value));

    [Fact]
    public async Task SaveViewDialogSavesANewName()
    {
        var (ctx, provider) = await Open();
        await using var _ = ctx;
        // "Monthly" already exists and no view is current, so "Yearly" is a new name and the
        // result should carry false as its second value.
        var dialog = await Show<SaveViewDialog>(provider, new() { ["ExistingViews"] = new List<string> { "Monthly" }, ["CurrentViewName"] = "" });

        provider.Find(".mud-dialog input").Input("Yearly");
        await provider.InvokeAsync(() => provider.Find(".mud-dialog-actions .mud-button-filled").Click());

        // The timeout makes the test fail instead of hanging if the dialog never closes.
        var result = await dialog.Result.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(result!.Canceled);
        Assert.Equal(("Yearly", false), result.Data);
        Assert.Empty(provider.FindAll(".mud-dialog"));
    }

    [Fact]
    public async Task ReportViewSaveDialogOverwritesTheCurrentViewOrCancels()
    {
        var (ctx, provider) = await Open();
        await using var _ = ctx;
        var parameters = new DialogParameters { ["ExistingViews"] = new List<string> { "Monthly" }, ["CurrentViewName"] = "Monthly" };

        // The current name matches an existing view, so a warning alert is shown and the filled
        // button returns the name paired with true.
        var save = await Show<ReportViewSaveDialog>(provider, parameters);
        Assert.NotEmpty(provider.FindAll(".mud-dialog .mud-alert-text-warning"));
        await provider.InvokeAsync(() => provider.Find(".mud-dialog-actions .mud-button-filled").Click());
        Assert.Equal(("Monthly", true), (await save.Result.WaitAsync(TimeSpan.FromSeconds(5)))!.Data);

        // The same parameters are used again, but this time the text-variant button is clicked,
        // which cancels.
        var cancel = await Show<ReportViewSaveDialog>(provider, parameters);
        await provider.InvokeAsync(() => provider.Find(".mud-dialog-actions .mud-button-text").Click());
        Assert.True((await cancel.Result.WaitAsync(TimeSpan.FromSeconds(5)))!.Canceled);
    }

    /// <summary>
    /// Each case names the button to click and the view expected in the result; a null view means
    /// the actions-bar button, which cancels.
    /// </summary>
    [Theory]
    [InlineData("load", "Yearly")]
    [InlineData("delete", "Yearly")]
    [InlineData("setdefault", "Monthly")]
    [InlineData("close", null)]
    public async Task ManageViewsDialogClosesWithTheActionOfTheButton(string action, string? view)
    {
        var (ctx, provider) = await Open();
        await using var _ = ctx;
        var views = new Dictionary<string, ReportView>
        {
            ["Monthly"] = new() { Name = "Monthly", CreatedDate = new DateTime(2026, 1, 5) },
            ["Yearly"] = new() { Name = "Yearly", CreatedDate = new DateTime(2026, 2, 1), ModifiedDate = new DateTime(2026, 3, 1) },
        };
        var dialog = await Show<ManageViewsDialog>(provider, new() { ["Views"] = views, ["CurrentViewName"] = "Monthly" });

        // For "close", the lookup falls back to the "Monthly" row only so that Single finds
        // exactly one row; that row is not used.
        var row = provider.FindAll(".mud-dialog tbody tr").Single(r => r.TextContent.Contains(view ?? "Monthly"));
        var button = action switch
        {
            "load" => IconButton(row, Icons.Material.Filled.FolderOpen),
            "delete" => IconButton(row, Icons.Material.Filled.Delete),
            "setdefault" => IconButton(row, Icons.Material.Filled.Star),
            _ => provider.Find(".mud-dialog-actions button"),
        };
        await provider.InvokeAsync(() => button.Click());

        var result = await dialog.Result.WaitAsync(TimeSpan.FromSeconds(5));
        if (view is null)
            Assert.True(result!.Canceled);
        else
            Assert.Equal((action, view), ((string, string))result!.Data!);
        Assert.Empty(provider.FindAll(".mud-dialog"));
    }

    [Fact]
    public async Task ManageViewsDialogSetsOnlyTheCurrentViewAsDefault()
    {
        var (ctx, provider) = await Open();
        await using var _ = ctx;
        var views = new Dictionary<string, ReportView> { ["Monthly"] = new() { Name = "Monthly" }, ["Yearly"] = new() { Name = "Yearly" } };
        await Show<ManageViewsDialog>(provider, new() { ["Views"] = views, ["CurrentViewName"] = "Monthly" });

        var yearly = provider.FindAll(".mud-dialog tbody tr").Single(r => r.TextContent.Contains("Yearly"));
        // On the row that is not current, Star is disabled while Delete stays enabled.
        Assert.True(IconButton(yearly, Icons.Material.Filled.Star).HasAttribute("disabled"));
        Assert.False(IconButton(yearly, Icons.Material.Filled.Delete).HasAttribute("disabled"));
    }
}
