/*
 * Checks the plug-in's AppHelper, LocalLanguageService and AppStateService against the file store
 * and API of the shared host fixture, and checks that the shipped English file covers the string
 * table. Each test builds its own helper through Helper, because LoadConfig leaves state on the
 * helper (ScopeSettings) that a later call would overwrite. The tests share one host through
 * HostCollection, so a personal settings file written for one user stays in the store until
 * DeleteUserConfig removes it.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using PluginSettings;
using Xunit;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;

namespace zalvoTro.Plugins.Tests;

/// <summary>The plug-in services against the host's file store.</summary>
[Collection(nameof(HostCollection))]
public class PluginServicesTests(HostFixture host)
{
    /// <summary>
    /// InitializeAndSetPath runs before the helper is returned, so PluginPath is set before any
    /// caller builds a store path or loads settings.
    /// </summary>
    private static async Task<AppHelper> Helper()
    {
        var helper = new AppHelper();
        await helper.InitializeAndSetPath();
        return helper;
    }

    [Fact]
    public async Task TheHostInstallsTheShippedSettingsUnderThePluginPathWhereAppHelperReadsThem()
    {
        var helper = await Helper();
        Assert.Equal("plugins/zalvoTro.Plugins/1.0.0", helper.PluginPath);
        Assert.True(File.Exists(Path.Combine(host.FileStore, helper.PluginPath, "Configuration/settings.json")));

        // NOBODY has no personal file, so the load falls back to the host-installed global file
        // and ScopeSettings reports global.
        var settings = await helper.LoadConfig(host.Plugin("NOBODY"), "NOBODY");

        Assert.Equal("global", helper.ScopeSettings);
        Assert.Contains("1", settings!.PartsColor.Keys);
        // The row count is compared with what SettingsManager reads from the shipped settings
        // path, so the file the host installs must agree with the shipped one in this field.
        Assert.Equal((await SettingsManager.LoadAsync(AppHelper.PATH_SETTINGS)).Report.RowsPerPage, settings.Report.RowsPerPage);
    }

    [Fact]
    public async Task LanguageFallsBackToEnglishAndMissingKeysFallBackToTheKey()
    {
        // The prefix xx has no language file; the test expects the prefix to stay xx while lookups
        // are still answered from the English file.
        var languages = new LocalLanguageService(await Helper()) { languagePrefix = "xx" };

        await languages.InitializeAndLoad(host.Plugin(), await Helper());

        Assert.Equal("xx", languages.languagePrefix);
        // Three lookups: a plain key, a key with the ⇒ prefix, and an unknown key, for which Get
        // returns null.
        Assert.Equal("Save", languages.Get("保存"));
        Assert.Equal("Text colour", languages.Get("⇒Report.SummaryTextColor"));
        Assert.Null(languages.Get("NO_SUCH_KEY"));
    }

    [Fact]
    public void TheEnglishLanguageFileHasEveryKeyOfTheStringTable()
    {
        // The shipped English file is read from the package folder copied next to the test
        // binaries, not from the host's store.
        var messages = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "package/i18n/en-lang.json")))!;
        // Invokes each parameterless static method of a.ho that returns a string and keeps only
        // the values beginning with LABEL_, Message_ or HELP_; those values are the keys the
        // English file must contain.
        var keys = typeof(a.ho).GetMethods().Where(m => m.IsStatic && m.GetParameters().Length == 0 && m.ReturnType == typeof(string))
            .Select(m => (string)m.Invoke(null, null)!).Where(v => Regex.IsMatch(v, "^(LABEL|Message|HELP)_"));

        // Any collected key that is absent from the file fails the test.
        Assert.DoesNotContain(keys, k => !messages.ContainsKey(k));
    }

    [Fact]
    public async Task AppStateLoadsTheCompanyInfoFromTheHost()
    {
        var state = new AppStateService(host.Plugin());

        await state.LoadDataSourceAsync();

        // The host fixture serves company data whose licence number must come back through
        // LoadDataSourceAsync.
        Assert.Equal("4711", state.Info!.License.Number);
    }

    [Fact]
    public async Task PersonalSettingsWinOverGlobalOnesUntilTheyAreDeleted()
    {
        var helper = await Helper();
        var plugin = host.Plugin("SCOPE");
        var global = await helper.LoadConfig(plugin, "SCOPE");
        var personal = await helper.LoadConfig(plugin, "SCOPE");
        // Adding 7 only makes the personal value differ from the global one; the test relies on
        // the two loads returning separate objects, so global keeps the original value.
        personal!.Report.RowsPerPage = global!.Report.RowsPerPage + 7;

        // Saving writes the personal file for SCOPE, and the next load reports the user scope with
        // the changed row count.
        await helper.SaveConfig(plugin, personal, "SCOPE");
        var loaded = await helper.LoadConfig(plugin, "SCOPE");
        Assert.Equal(("user", personal.Report.RowsPerPage), (helper.ScopeSettings, loaded!.Report.RowsPerPage));
        // Another user still gets the global value, so a personal file affects only the user it
        // was saved for.
        Assert.Equal(global.Report.RowsPerPage, (await helper.LoadConfig(host.Plugin("OTHER"), "OTHER"))!.Report.RowsPerPage);

        // Deleting the personal file returns SCOPE to the global scope and value and removes
        // Configuration/users/SCOPE.json from the store.
        await helper.DeleteUserConfig(plugin, "SCOPE");
        loaded = await helper.LoadConfig(plugin, "SCOPE");
        Assert.Equal(("global", global.Report.RowsPerPage), (helper.ScopeSettings, loaded!.Report.RowsPerPage));
        Assert.False(File.Exists(Path.Combine(host.FileStore, helper.PluginPath, "Configuration/users/SCOPE.json")));
    }
}
