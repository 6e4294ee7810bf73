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
                await 쟋쟣.InitializeAndSetPath();
                Lang.languagePrefix = (await 쟋잔.ApiHttpClient.GetFromJsonAsync<UserDto>("api/user/settings/" + 쟋잔.UserId))?.LanguageCode1 ?? "en";
                await Lang.InitializeAndLoad(쟋잔, 쟋쟣);
                var json = await 쟊(a.ho.쟓잼());
                쟴잢 = json ?? new PluginSettings.Settings();
                var f = await 쟊(자());
                if (f != null)
                {
                    쟴잇 = a.ho.쟊인();
                    쟴잘 = f;
                }
                else
                {
                    쟴잇 = 쟋쟣.ScopeSettings ?? a.ho.쟊잻();
                    쟴잘 = 잿(쟴잢);
                }

                ParseColours();

                var dir = await 쟋잲.InvokeAsync<string>(a.ho.쟓잰(), a.ho.쟊쟤());
                잿(dir);
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟍쟬() + ex.Message);
                if (쟴잢 == null) 쟴잢 = new PluginSettings.Settings();
                if (쟴잘 == null) 쟴잘 = 잿(쟴잢);
            }
            finally
            {
                쟴잡 = false;
            }
        }
        private void ParseColours()
        {
                // PartsColor 파싱
                쟴잾 = new Dictionary<string, string>();
                쟴쟨 = new Dictionary<string, double>();
                var sourceParts = 쟴잘.PartsColor;
                if (sourceParts != null)
                {
                    foreach (var kv in sourceParts)
                    {
                        if (잿(kv.Value, out var r, out var g, out var b, out var alpha))
                        {
                            쟴잾[kv.Key] = 잿(r, g, b);
                            쟴쟨[kv.Key] = alpha;
                        }
                        else if (자(kv.Value)) { 쟴잾[kv.Key] = kv.Value; 쟴쟨[kv.Key] = 1.0; }
                        else { 쟴잾[kv.Key] = a.ho.쟍쟃(); 쟴쟨[kv.Key] = 1.0; }
                    }
                }

                // Source Color 파싱
                쟴잩 = new Dictionary<string, string>();
                var sourceSrc = 쟴잘.SourceColor;
                if (sourceSrc != null)
                {
                    foreach (var kv in sourceSrc)
                    {
                        var val = kv.Value?.Trim() ?? a.ho.쟍쟃();
                        if (val.EndsWith(a.ho.쟫잴()))
                            val = val.TrimEnd(';').Trim();
                        쟴잩[kv.Key] = 자(val) ? val : a.ho.쟍쟃();
                    }
                }

                // Mapped Color 파싱
                쟴쟳 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var srcMapped = 쟴잘.MappedColor;
                if (srcMapped != null)
                {
                    foreach (var kv in srcMapped)
                    {
                        var val = kv.Value?.Trim() ?? a.ho.쟍쟃();
                        if (val.EndsWith(a.ho.쟫잴()))
                            val = val.TrimEnd(';').Trim();
                        쟴쟳[kv.Key] = 자(val) ? val : a.ho.쟍쟃();
                    }
                }
        }
        private async Task<PluginSettings.Settings?> 쟊(string t)
        {
            try
            {
                var json = await 쟋쟣.GetFile(쟋잔, t);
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
            쟴쟮 = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                var file = e.File;
                if (file == null || !file.Name.EndsWith(a.ho.쟊잮(), StringComparison.OrdinalIgnoreCase))
                {
                    await 쟋잤.ShowMessageBox(잕(a.ho.쟍임()), 잕(a.ho.쟍쟎()), 잕(a.ho.쟫쟅()));
                    return;
                }

                var confirmed = await 쟋잤.ShowMessageBox(잕(a.ho.쟍쟤()), (MarkupString)잕(a.ho.쟍쟯()), 잕(a.ho.쟫쟅()), 잕(a.ho.쟫잺()));
                if (confirmed != true)
                {
                    return;
                }

                using var input = file.OpenReadStream(10485760); // max allowed
                using var ms = new MemoryStream();
                await input.CopyToAsync(ms);
                ms.Position = 0;

                var saved = 0;
                var skipped = 0;

                using var archive = new ZipArchive(ms, ZipArchiveMode.Read);

                foreach (var entry in archive.Entries)
                {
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

                        var fn = a.ho.쟄쟵() + entry.FullName;
                        await 쟋쟣.SaveFile(쟋잔, text, fn);
                        saved++;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(a.ho.쟍쟑() + entry.Name + a.ho.재() + ex.Message);
                        skipped++;
                    }
                }
                var message = 잕(a.ho.쟍읺()).Replace(a.ho.쟴쟊(), saved.ToString());
                if (skipped > 0)
                {
                    message += a.ho.쟙쟅() + 잕(a.ho.쟍읾()).Replace(a.ho.쟴쟊(), skipped.ToString());
                }

                await 쟋잤.ShowMessageBox(잕(a.ho.쟍쟱()), message, 잕(a.ho.쟫쟅()));

                await OnInitializedAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟍쟋() + ex.Message);
                await 쟋잤.ShowMessageBox(잕(a.ho.쟍임()), 잕(a.ho.쟍쟉()) + a.ho.장() + ex.Message, 잕(a.ho.쟫쟅()));
            }
            finally
            {
                쟴쟮 = false;
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
