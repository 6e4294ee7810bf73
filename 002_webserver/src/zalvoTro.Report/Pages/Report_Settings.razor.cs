/*
 * Holds the state and helpers of a settings editor that works on one scope at a time, personal or
 * global. Edits go to a JSON clone, so globalSettings changes only after a global save. Part
 * colours are held as #RRGGBB text with separate alphas and are rebuilt as rgba strings on save.
 * Deletion reruns OnInitializedAsync to reload.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;

namespace zalvoTro.Report.Pages;

// The Settings page: the members that its pieces (Report_Settings.razor and the partial files of Report_Settings) use.
public partial class Report_Settings
{
    [Inject] private AppHelper AppHelper { get; set; } = null!;
    [Inject] private IAppPluginService PluginService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private LocalLanguageService Lang { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    private PluginSettings.Settings globalSettings = new();   // global settings as stored
    private PluginSettings.Settings settings = new();   // the copy being edited, of scope settingsScope
    private string settingsScope = a.ho.쟊잻();
    /// <summary>
    /// tableColors alone matches keys case-insensitively; the other two dictionaries compare keys
    /// exactly.
    /// </summary>
    private Dictionary<string, string> partColors = new(), sourceColors = new(), tableColors = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, double> partAlphas = new();
    private bool loading = true, installing, downloading, showTerms, rightToLeft;

    /// <summary>
    /// Falls back to the key itself when Lang.Get returns null.
    /// </summary>
    private string Localize(string key) => Lang.Get(key) ?? key;

    private string UserSettingsFile() => a.ho.잴쟥() + PluginService.UserId + a.ho.읻();

    /// <summary>
    /// Only '#' plus exactly six hex digits passes, so "#abc" and null are rejected.
    /// </summary>
    private static bool IsHexColor(string? color) => color is not null && Regex.IsMatch(color, "^#[0-9a-fA-F]{6}$");

    /// <summary>
    /// A JSON round trip gives a deep copy, so editing settings cannot change globalSettings.
    /// </summary>
    private static PluginSettings.Settings Clone(PluginSettings.Settings settings) =>
        JsonSerializer.Deserialize<PluginSettings.Settings>(JsonSerializer.Serialize(settings))!;

    // "rgba(r, g, b, a)" or "rgb(r, g, b)"
    private static bool TryParseRgba(string? color, out int r, out int g, out int b, out double alpha)
    {
        // "rgba(255, 0, 16, 0.5)" gives 255, 0, 16 and 0.5. "rgb(1,2,3);" gives alpha 1.0. A
        // failed match gives zeros and alpha 1.0.
        var m = Regex.Match(color ?? "", @"^\s*rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*([\d.]+)\s*)?\)\s*;?$");
        r = m.Success ? int.Parse(m.Groups[1].Value) : 0;
        g = m.Success ? int.Parse(m.Groups[2].Value) : 0;
        b = m.Success ? int.Parse(m.Groups[3].Value) : 0;
        // Invariant culture keeps '.' as the decimal point in any locale.
        alpha = m.Success && m.Groups[4].Success ? double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) : 1.0;
        return m.Success;
    }

    /// <summary>
    /// X2 pads and upper-cases, so (255, 0, 16) becomes "#FF0010".
    /// </summary>
    private static string ToHex(int r, int g, int b) => $"#{r:X2}{g:X2}{b:X2}";

    // The theme settings the browser keeps: the page follows their text direction.
    private void SetTextDirection(string? dir) => rightToLeft = dir?.Contains("rtl", StringComparison.OrdinalIgnoreCase) == true;

    private bool IsPersonalScope() => settingsScope == a.ho.쟊인();


    private void SetTableColor(string key, string? color)
    {
        // Invalid colours are ignored. A valid one updates both the view dictionary and the
        // settings.
        if (IsHexColor(color))
            tableColors[key] = settings.MappedColor[key] = color!;
    }

    private async Task SetScopeAsync(string scope)
    {
        // Personal scope uses the user's file, or a global clone when that load returns null.
        settings = scope == a.ho.쟊인() ? await LoadSettingsFileAsync(UserSettingsFile()) ?? Clone(globalSettings) : Clone(globalSettings);
        settingsScope = scope;
        ParseColours();
    }

    private async Task SaveAsync()
    {
        // Each value must be #RRGGBB with a matching partAlphas key, so "#FF0010" with 0.5 becomes
        // "rgba(255, 0, 16, 0.5)".
        settings.PartsColor = partColors.ToDictionary(kv => kv.Key, kv => string.Create(CultureInfo.InvariantCulture,
            $"rgba({Convert.ToInt32(kv.Value[1..3], 16)}, {Convert.ToInt32(kv.Value[3..5], 16)}, {Convert.ToInt32(kv.Value[5..7], 16)}, {partAlphas[kv.Key]})"));
        settings.SourceColor = new Dictionary<string, string>(sourceColors);
        // An empty id stands for the global scope.
        await AppHelper.SaveConfig(PluginService, settings, IsPersonalScope() ? PluginService.UserId : "");
        // Only a global save refreshes globalSettings, so later scope switches clone the saved
        // values.
        if (!IsPersonalScope())
            globalSettings = Clone(settings);
        Snackbar.Add(Localize("Message_SETTINGS_SAVED"), Severity.Success);
    }

    // Deletes the file of the scope shown: the personal one, or the global one (then the defaults apply).
    private async Task DeleteAsync()
    {
        // Only an explicit true continues; false or a dismissed dialog (null) returns.
        if (await DialogService.ShowMessageBox(Localize("削除"), Localize("Message_DELETE_SETTINGS_CONFIRM"), Localize(a.ho.쟙작()), Localize(a.ho.쟍잿())) != true)
            return;
        if (IsPersonalScope())
            await AppHelper.DeleteUserConfig(PluginService, PluginService.UserId);
        else
            await AppHelper.DeleteFile(PluginService, AppHelper.PATH_SETTINGS);
        await OnInitializedAsync();
    }
}
