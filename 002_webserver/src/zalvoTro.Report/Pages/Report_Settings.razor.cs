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
    [Inject] private AppHelper 쟋쟣 { get; set; } = null!;
    [Inject] private IAppPluginService 쟋잔 { get; set; } = null!;
    [Inject] private IJSRuntime 쟋잲 { get; set; } = null!;
    [Inject] private IDialogService 쟋잤 { get; set; } = null!;
    [Inject] private NavigationManager 쟋쟥 { get; set; } = null!;
    [Inject] private LocalLanguageService Lang { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    private PluginSettings.Settings 쟴잢 = new();   // global settings as stored
    private PluginSettings.Settings 쟴잘 = new();   // the copy being edited, of scope 쟴잇
    private string 쟴잇 = a.ho.쟊잻();
    private Dictionary<string, string> 쟴잾 = new(), 쟴잩 = new(), 쟴쟳 = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, double> 쟴쟨 = new();
    private bool 쟴잡 = true, 쟴쟮, 쟴쟦, 쟴쟠, 쟴쟧;

    private string 잕(string key) => Lang.Get(key) ?? key;

    private string 자() => a.ho.잴쟥() + 쟋잔.UserId + a.ho.읻();

    private static bool 자(string? color) => color is not null && Regex.IsMatch(color, "^#[0-9a-fA-F]{6}$");

    private static PluginSettings.Settings 잿(PluginSettings.Settings settings) =>
        JsonSerializer.Deserialize<PluginSettings.Settings>(JsonSerializer.Serialize(settings))!;

    // "rgba(r, g, b, a)" or "rgb(r, g, b)"
    private static bool 잿(string? color, out int r, out int g, out int b, out double alpha)
    {
        var m = Regex.Match(color ?? "", @"^\s*rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*([\d.]+)\s*)?\)\s*;?$");
        r = m.Success ? int.Parse(m.Groups[1].Value) : 0;
        g = m.Success ? int.Parse(m.Groups[2].Value) : 0;
        b = m.Success ? int.Parse(m.Groups[3].Value) : 0;
        alpha = m.Success && m.Groups[4].Success ? double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) : 1.0;
        return m.Success;
    }

    private static string 잿(int r, int g, int b) => $"#{r:X2}{g:X2}{b:X2}";

    // The theme settings the browser keeps: the page follows their text direction.
    private void 잿(string? dir) => 쟴쟧 = dir?.Contains("rtl", StringComparison.OrdinalIgnoreCase) == true;

    private bool CanReset() => 쟴잇 == a.ho.쟊인();


    private void SetTableColor(string key, string? color)
    {
        if (자(color))
            쟴쟳[key] = 쟴잘.MappedColor[key] = color!;
    }

    private async Task SetScopeAsync(string scope)
    {
        쟴잘 = scope == a.ho.쟊인() ? await 쟊(자()) ?? 잿(쟴잢) : 잿(쟴잢);
        쟴잇 = scope;
        ParseColours();
    }

    private async Task SaveAsync()
    {
        쟴잘.PartsColor = 쟴잾.ToDictionary(kv => kv.Key, kv => string.Create(CultureInfo.InvariantCulture,
            $"rgba({Convert.ToInt32(kv.Value[1..3], 16)}, {Convert.ToInt32(kv.Value[3..5], 16)}, {Convert.ToInt32(kv.Value[5..7], 16)}, {쟴쟨[kv.Key]})"));
        쟴잘.SourceColor = new Dictionary<string, string>(쟴잩);
        await 쟋쟣.SaveConfig(쟋잔, 쟴잘, CanReset() ? 쟋잔.UserId : "");
        if (!CanReset())
            쟴잢 = 잿(쟴잘);
        Snackbar.Add(잕("Message_SETTINGS_SAVED"), Severity.Success);
    }

    // Deletes the file of the scope shown: the personal one, or the global one (then the defaults apply).
    private async Task DeleteAsync()
    {
        if (await 쟋잤.ShowMessageBox(잕("削除"), 잕("Message_DELETE_SETTINGS_CONFIRM"), 잕(a.ho.쟙작()), 잕(a.ho.쟍잿())) != true)
            return;
        if (CanReset())
            await 쟋쟣.DeleteUserConfig(쟋잔, 쟋잔.UserId);
        else
            await 쟋쟣.DeleteFile(쟋잔, AppHelper.PATH_SETTINGS);
        await OnInitializedAsync();
    }
}
