/*
 * Loads the settings page's state and installs settings files from an uploaded ZIP.
 * OnInitializedAsync sets the language, reads a global settings file and an optional per-user
 * file, and picks which one is edited. It then calls ParseColours to split the colour maps into
 * dictionaries the page can edit. InstallAsync writes each usable archive entry through
 * AppHelper.SaveFile, then calls OnInitializedAsync again so the new files are loaded.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using System.IO.Compression;
using System.Net.Http.Json;
using System.Text.Json;

namespace zalvoTro.Report.Pages
{
    public partial class Report_Settings
    {
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await AppHelper.InitializeAndSetPath();
                // The language falls back to "en" when the user DTO or its LanguageCode1 is null.
                // A failed request throws and goes to the catch below.
                Lang.languagePrefix = (await PluginService.ApiHttpClient.GetFromJsonAsync<UserDto>("api/user/settings/" + PluginService.UserId))?.LanguageCode1 ?? "en";
                await Lang.InitializeAndLoad(PluginService, AppHelper);
                var json = await LoadSettingsFileAsync(a.ho.쟓잼());
                globalSettings = json ?? new PluginSettings.Settings();
                // A user file that exists and deserializes wins over the global one and sets the
                // user scope. Otherwise the page edits a Clone of globalSettings under
                // AppHelper.ScopeSettings, or under the fallback scope when that is null.
                var userSettings = await LoadSettingsFileAsync(UserSettingsFile());
                if (userSettings != null)
                {
                    settingsScope = a.ho.쟊인();
                    settings = userSettings;
                }
                else
                {
                    settingsScope = AppHelper.ScopeSettings ?? a.ho.쟊잻();
                    settings = Clone(globalSettings);
                }

                ParseColours();

                var dir = await JSRuntime.InvokeAsync<string>(a.ho.쟓잰(), a.ho.쟊쟤());
                SetTextDirection(dir);
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟍쟬() + ex.Message);
                // Any failure still leaves both settings objects non-null so the page can render.
                // But if the exception came before ParseColours, the colour dictionaries are not
                // rebuilt.
                if (globalSettings == null) globalSettings = new PluginSettings.Settings();
                if (settings == null) settings = Clone(globalSettings);
            }
            finally
            {
                loading = false;
            }
        }
        /// <summary>
        /// Rebuilds the three colour dictionaries from the current settings on each call, so
        /// entries that were removed do not linger.
        /// </summary>
        private void ParseColours()
        {
                // PartsColor 파싱
                partColors = new Dictionary<string, string>();
                partAlphas = new Dictionary<string, double>();
                var sourceParts = settings.PartsColor;
                if (sourceParts != null)
                {
                    foreach (var kv in sourceParts)
                    {
                        // If TryParseRgba succeeds with, for example, r=255, g=0, b=0 and
                        // alpha=0.5, the key gets ToHex(255,0,0) and an alpha of 0.5. A plain hex
                        // value keeps alpha 1.0, and anything else is replaced with the fallback
                        // colour.
                        if (TryParseRgba(kv.Value, out var r, out var g, out var b, out var alpha))
                        {
                            partColors[kv.Key] = ToHex(r, g, b);
                            partAlphas[kv.Key] = alpha;
                        }
                        else if (IsHexColor(kv.Value)) { partColors[kv.Key] = kv.Value; partAlphas[kv.Key] = 1.0; }
                        else { partColors[kv.Key] = a.ho.쟍쟃(); partAlphas[kv.Key] = 1.0; }
                    }
                }

                // Source Color 파싱
                sourceColors = new Dictionary<string, string>();
                var sourceSrc = settings.SourceColor;
                if (sourceSrc != null)
                {
                    foreach (var kv in sourceSrc)
                    {
                        var val = kv.Value?.Trim() ?? a.ho.쟍쟃();
                        // A trailing ';' is stripped before the hex check, so a value ending in
                        // one is not rejected for it.
                        if (val.EndsWith(a.ho.쟫잴()))
                            val = val.TrimEnd(';').Trim();
                        sourceColors[kv.Key] = IsHexColor(val) ? val : a.ho.쟍쟃();
                    }
                }

                // Mapped Color 파싱
                tableColors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var srcMapped = settings.MappedColor;
                if (srcMapped != null)
                {
                    foreach (var kv in srcMapped)
                    {
                        var val = kv.Value?.Trim() ?? a.ho.쟍쟃();
                        if (val.EndsWith(a.ho.쟫잴()))
                            val = val.TrimEnd(';').Trim();
                        tableColors[kv.Key] = IsHexColor(val) ? val : a.ho.쟍쟃();
                    }
                }
        }
        /// <summary>
        /// Returns null for a missing or whitespace-only file and for any read or deserialization
        /// error, so callers only need to check for null. JSON property names are matched without
        /// regard to case.
        /// </summary>
        private async Task<PluginSettings.Settings?> LoadSettingsFileAsync(string fileName)
        {
            try
            {
                var json = await AppHelper.GetFile(PluginService, fileName);
                if (string.IsNullOrWhiteSpace(json))
                    return null;
                return JsonSerializer.Deserialize<PluginSettings.Settings>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch
            {
                return null;
            }
        }
        public async Task InstallAsync(InputFileChangeEventArgs e)
        {
            // The flag is set and the page re-rendered before the dialogs, so the busy state shows
            // while the upload is processed.
            installing = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                var file = e.File;
                if (file == null || !file.Name.EndsWith(a.ho.쟊잮(), StringComparison.OrdinalIgnoreCase))
                {
                    await DialogService.ShowMessageBox(Localize(a.ho.쟍임()), Localize(a.ho.쟍쟎()), Localize(a.ho.쟫쟅()));
                    return;
                }

                var confirmed = await DialogService.ShowMessageBox(Localize(a.ho.쟍쟤()), (MarkupString)Localize(a.ho.쟍쟯()), Localize(a.ho.쟫쟅()), Localize(a.ho.쟫잺()));
                if (confirmed != true)
                {
                    return;
                }

                // OpenReadStream throws when the file exceeds this byte limit, and the outer catch
                // reports that failure.
                using var input = file.OpenReadStream(10485760); // max allowed
                // The whole upload is buffered in memory and rewound to position 0 before
                // ZipArchive reads it, because the archive reader seeks to the central directory.
                using var ms = new MemoryStream();
                await input.CopyToAsync(ms);
                ms.Position = 0;

                var saved = 0;
                var skipped = 0;

                using var archive = new ZipArchive(ms, ZipArchiveMode.Read);

                foreach (var entry in archive.Entries)
                {
                    // Directory entries have an empty Name. Entries whose path contains ".." are
                    // passed over too. None of the entries skipped here are counted as skipped.
                    if (entry.FullName.EndsWith(a.ho.쟙잖()) || string.IsNullOrEmpty(entry.Name) || entry.FullName.Contains(".."))
                        continue;

                    try
                    {
                        using var entryStream = entry.Open();
                        using var reader = new StreamReader(entryStream);
                        var text = await reader.ReadToEndAsync();

                        if (string.IsNullOrWhiteSpace(text))
                        {
                            skipped++;
                            continue;
                        }

                        // The entry's full path is kept under a fixed prefix, so folders inside
                        // the archive remain part of the saved file name.
                        var fn = a.ho.쟄쟵() + entry.FullName;
                        await AppHelper.SaveFile(PluginService, text, fn);
                        saved++;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(a.ho.쟍쟑() + entry.Name + a.ho.재() + ex.Message);
                        skipped++;
                    }
                }
                // The count replaces a placeholder in the localized text. For example, 3 saved and
                // 1 skipped gives the saved message, then the separator and the skipped message
                // with 1 filled in.
                var message = Localize(a.ho.쟍읺()).Replace(a.ho.쟴쟊(), saved.ToString());
                if (skipped > 0)
                {
                    message += a.ho.쟙쟅() + Localize(a.ho.쟍읾()).Replace(a.ho.쟴쟊(), skipped.ToString());
                }

                await DialogService.ShowMessageBox(Localize(a.ho.쟍쟱()), message, Localize(a.ho.쟫쟅()));

                // Re-running initialization reloads both settings files and the colours, so
                // freshly installed files take effect. It also clears loading again.
                await OnInitializedAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟍쟋() + ex.Message);
                await DialogService.ShowMessageBox(Localize(a.ho.쟍임()), Localize(a.ho.쟍쟉()) + a.ho.장() + ex.Message, Localize(a.ho.쟫쟅()));
            }
            finally
            {
                // Runs on every path, including the early returns, so the busy state is always
                // cleared.
                installing = false;
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
