/*
 * Tests the settings page with bUnit against the host's file store, checking the files the page
 * writes as well as its markup. Each test instance uses its own user. AnsweringDialogs replaces
 * the dialog service, so confirmations are answered at once and their titles are kept for
 * assertions. Open waits until the language file and the settings have loaded, and Act retries a
 * step while MudBlazor re-renders. The Backup tab tests pass uploads straight to the page's
 * InputFile.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.Shared;
using Xunit;
using zalvoTro.Report.Pages;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;

namespace zalvoTro.Plugins.Tests;

/// <summary>The Settings page, rendered with bUnit, against the host's file store.</summary>
[Collection(nameof(HostCollection))]
public sealed class SettingsTests : IAsyncLifetime
{
    private readonly HostFixture host;
    /// <summary>
    /// One bUnit context per test instance, disposed in DisposeAsync.
    /// </summary>
    private readonly BunitContext context = new();
    /// <summary>
    /// Registered as IDialogService so that the page's message boxes go to it. Tests set Answer
    /// before each confirmation.
    /// </summary>
    private readonly AnsweringDialogs dialogs = new();
    private readonly string user;

    public SettingsTests(HostFixture host)
    {
        this.host = host;
        user = "T" + Guid.NewGuid().ToString("N")[..6];
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddMudServices();
        context.Services.AddSingleton<IDialogService>(dialogs);
        context.Services.AddSingleton<AppHelper>();
        context.Services.AddSingleton<LocalLanguageService>();
        context.Services.AddSingleton(host.Plugin(user));
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync() => await context.DisposeAsync();

    /// <summary>
    /// Builds paths inside the plugin's Configuration folder in the host's file store, where the
    /// global settings.json and users/&lt;user&gt;.json are kept.
    /// </summary>
    private string StoreFile(string name) => Path.Combine(host.FileStore, "plugins/zalvoTro.Plugins/1.0.0/Configuration", name);

    private void PutPersonalFile(string json)
    {
        // The users folder is created first because a fresh store may not have it yet.
        Directory.CreateDirectory(Path.GetDirectoryName(StoreFile($"users/{user}.json"))!);
        File.WriteAllText(StoreFile($"users/{user}.json"), json);
    }

    // The page, once its language file (the tab shows "Licence", not its key "License") and settings are loaded.
    private IRenderedComponent<Report_Settings> Open()
    {
        var page = context.Render<Report_Settings>();
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Licence", page.Find(".mud-tab").TextContent);
            // When no overlay is left, the loading has finished.
            Assert.Empty(page.FindAll(".mud-overlay"));
        }, TimeSpan.FromSeconds(10));
        return page;
    }

    /// <summary>
    /// The value of the scope radio group, which is "global" or "user" in these tests.
    /// </summary>
    private static string Scope(IRenderedComponent<Report_Settings> page) => page.FindComponent<MudRadioGroup<string>>().Instance.Value!;

    // MudBlazor components render again after their first render: an element found just before may be stale, so find it again.
    private static async Task Act(Func<Task> action)
    {
        // Makes up to 20 attempts 100 ms apart, about 2 seconds in all. Only the listed exceptions
        // are retried, which a stale or not yet rendered element throws. The failure of the 20th
        // attempt propagates.
        for (var attempt = 1; ; attempt++)
        {
            try { await action(); return; }
            catch (Exception e) when (attempt < 20 && e is UnknownEventHandlerIdException or MissingEventHandlerException or InvalidOperationException or ArgumentOutOfRangeException)
            {
                await Task.Delay(100);
            }
        }
    }

    private static Task ClickButton(IRenderedComponent<Report_Settings> page, string text) =>
        Act(() => page.FindAll("button").First(b => b.TextContent.Contains(text)).ClickAsync(new()));

    private static async Task ShowTab(IRenderedComponent<Report_Settings> page, string text)
    {
        await Act(() => page.FindAll(".mud-tab").First(t => t.TextContent.Contains(text)).ClickAsync(new()));
        page.WaitForAssertion(() => Assert.Contains(text, page.Find(".mud-tab-active").TextContent));
    }

    [Fact]
    public async Task SavedPersonalSettingsAreShownAgainWhenThePageOpensAgain()
    {
        var page = Open();
        // The second radio is the personal scope.
        await Act(() => page.FindAll("input[type=radio]")[1].ClickAsync(new()));
        page.WaitForAssertion(() => Assert.Equal("user", Scope(page)));
        await ShowTab(page, "Configuration");
        await Act(() => page.FindAll("input[type=color]")[0].ChangeAsync(new ChangeEventArgs { Value = "#102030" }));
        await ClickButton(page, "Save");

        // The page writes colours as rgba: #102030 gives 0x10, 0x20, 0x30, that is 16, 32, 48 with
        // alpha 1.
        page.WaitForAssertion(() => Assert.Contains("rgba(16, 32, 48, 1)", File.ReadAllText(StoreFile($"users/{user}.json"))));
        var again = Open();
        await ShowTab(again, "Configuration");
        Assert.Equal("user", Scope(again));
        Assert.Equal("#102030", again.FindAll("input[type=color]")[0].GetAttribute("value"));
    }

    [Fact]
    public async Task ResetDeletesThePersonalFileOnlyWhenConfirmed()
    {
        PutPersonalFile("{\"Report\":{\"RowsPerPage\":50}}");
        var page = Open();

        // Declined first: the file and the personal scope stay. Then confirmed: the file is
        // deleted, the scope falls back to global and the reset button disappears. Each question
        // adds one title.
        dialogs.Answer = false;
        await ClickButton(page, "Reset to global");
        page.WaitForAssertion(() => Assert.Single(dialogs.Titles));
        Assert.True(File.Exists(StoreFile($"users/{user}.json")));
        Assert.Equal("user", Scope(page));

        dialogs.Answer = true;
        await ClickButton(page, "Reset to global");
        page.WaitForAssertion(() => Assert.False(File.Exists(StoreFile($"users/{user}.json"))));
        page.WaitForAssertion(() => Assert.Equal("global", Scope(page)));
        Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Contains("Reset to global"));
    }

    [Fact]
    public async Task BackupHandsTheSettingsFilesToTheZipDownload()
    {
        PutPersonalFile("{}");
        var page = Open();
        await ShowTab(page, "Backup");

        await ClickButton(page, "Back up");

        // Waits until the call has happened, then reads it. Argument 0 is the zip name, and
        // argument 1 is a list of files that each have a name.
        page.WaitForAssertion(() => context.JSInterop.VerifyInvoke("downloadFilesAsZip"));
        var call = context.JSInterop.VerifyInvoke("downloadFilesAsZip");
        Assert.StartsWith($"settings_{user}_backup_", (string)call.Arguments[0]!);
        var names = JsonSerializer.SerializeToElement(call.Arguments[1]).EnumerateArray().Select(f => f.GetProperty("name").GetString());
        // The global file comes first, then this user's file under users/.
        Assert.Equal(new[] { "settings.json", $"users/{user}.json" }, names);
    }

    [Fact]
    public async Task TheHelpDrawerOpensFromTheHelpButton()
    {
        var page = Open();

        await Act(() => page.Find("button.mud-icon-button").ClickAsync(new()));

        page.WaitForAssertion(() => Assert.True(page.FindComponent<MudDrawer>().Instance.Open));
        Assert.Contains("Global settings apply to every user", page.Markup);
    }

    [Theory]
    [InlineData("settings.txt", "zip", false, "Invalid file")]
    [InlineData("big.zip", "big", false, "Restore settings|Invalid file")]
    [InlineData("broken.zip", "broken", false, "Restore settings|Invalid file")]
    [InlineData("escape.zip", "escape", false, "Restore settings|Restore done")]
    [InlineData("backup.zip", "zip", true, "Restore settings|Restore done")]
    public async Task RestoreTakesOnlyAZipFileOfAtMostTenMegabytes(string name, string content, bool saved, string messages)
    {
        var file = $"users/{user}.json";
        // For big, 8,000,000 random bytes become about 10.67 million base64 characters, and
        // NoCompression keeps the zip above 10 MB. broken is not a zip at all. escape has an entry
        // path that leaves the folder.
        var upload = content switch
        {
            "big" => Zip((file, "{}"), ("padding.txt", Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8_000_000)))),
            "broken" => Encoding.UTF8.GetBytes("not a zip"),
            "escape" => Zip(("../../escape.json", "{}")),
            _ => Zip((file, "{}")),
        };
        var page = Open();
        await ShowTab(page, "Backup");

        page.WaitForAssertion(() => page.FindComponent<InputFile>());
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(upload, name));

        // The titles joined with | show which boxes appeared and in which order. A .txt file is
        // rejected without a question. The big and broken zips are confirmed first and then
        // rejected, and the escaping entry ends in Restore done.
        page.WaitForAssertion(() => Assert.Equal(messages, string.Join("|", dialogs.Titles)));
        // Only the valid backup writes the user's file, and no case may put escape.json outside
        // the plugin's version folder.
        Assert.Equal(saved, File.Exists(StoreFile(file)));
        Assert.False(File.Exists(Path.Combine(host.FileStore, "plugins/zalvoTro.Plugins/escape.json")));
    }

    private static byte[] Zip(params (string Name, string Text)[] entries)
    {
        using var stream = new MemoryStream();
        // The archive is disposed before ToArray so that its central directory is written into the
        // stream.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            foreach (var (entryName, text) in entries)
                using (var writer = new StreamWriter(zip.CreateEntry(entryName, CompressionLevel.NoCompression).Open()))
                    writer.Write(text);
        return stream.ToArray();
    }

    /// <summary>Message boxes answered at once with <see cref="Answer"/>; their titles are kept.</summary>
    private sealed class AnsweringDialogs : DialogService, IDialogService
    {
        public bool Answer { get; set; } = true;
        public List<string> Titles { get; } = new();

        private Task<bool?> Show(string title)
        {
            Titles.Add(title);
            return Task.FromResult<bool?>(Answer);
        }

        Task<bool?> IDialogService.ShowMessageBox(string? title, string message, string yesText, string? noText, string? cancelText, DialogOptions? options) => Show(title!);

        Task<bool?> IDialogService.ShowMessageBox(string? title, Microsoft.AspNetCore.Components.MarkupString message, string yesText, string? noText, string? cancelText, DialogOptions? options) => Show(title!);
    }
}
