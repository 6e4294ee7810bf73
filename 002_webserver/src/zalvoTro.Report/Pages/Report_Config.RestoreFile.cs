/*
 * Restores a mapping configuration from a JSON file the user picks on the report configuration
 * page. A file holding both backup properties goes to RestoreBackupAsync. Otherwise its core
 * object is deserialized and its Mapping replaces Rows. The user may then confirm one save. If the
 * file names a product and a model file listed for it, the save is an upload to that file;
 * otherwise, when a node is selected, it is a save to a newly named output file.
 */
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace zalvoTro.Report.Pages
{
    [Authorize]
    public partial class Report_Config : ComponentBase, IDisposable
    {
        private async Task OnRestoreFileSelected(InputFileChangeEventArgs e)
        {
            try
            {
                var file = e.File;
                if (file == null)
                {
                    return;
                }

                // The read is capped at 10 * 1024 * 1024 = 10,485,760 bytes; a larger file throws,
                // and the catch turns that into an error snackbar.
                await using var stream = file.OpenReadStream(maxAllowedSize: 10 * 1024 * 1024);
                using var reader = new StreamReader(stream);
                var content = await reader.ReadToEndAsync();
                // An empty or whitespace-only file only raises a warning and leaves Rows
                // unchanged.
                if (string.IsNullOrWhiteSpace(content))
                {
                    SnackbarRef.Add(GetText(a.ho.쟓쟚()), Severity.Warning);
                    return;
                }

                var jsonText = content;
                // Malformed JSON throws from Parse and is reported by the catch; a root that is an
                // array or a scalar is rejected just below.
                using var doc = JsonDocument.Parse(jsonText);
                var root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    SnackbarRef.Add(GetText(a.ho.쟓쟱()), Severity.Error);
                    return;
                }

                // Both properties must be present for the backup path; a file with only one of
                // them falls through to the single-mapping path.
                if (root.TryGetProperty(a.ho.쟓쟡(), out var mappingElem) && root.TryGetProperty(a.ho.쟓잛(), out var mappingConfigElem))
                {
                    await RestoreBackupAsync(mappingElem, mappingConfigElem);
                    return;
                }

                if (!root.TryGetProperty(a.ho.쟓읹(), out var core))
                {
                    SnackbarRef.Add(GetText(a.ho.쟓쟱()), Severity.Error);
                    return;
                }

                var coreText = core.GetRawText();
                var mappingConfig = JsonSerializer.Deserialize<MappingConfig>(coreText);
                // A null result or a null Mapping is treated the same as a missing core property.
                if (mappingConfig?.Mapping == null)
                {
                    SnackbarRef.Add(GetText(a.ho.쟓쟱()), Severity.Error);
                    return;
                }

                string? modelFileName = null;
                string? productId = null;
                // Each chain requires a string value, so a missing or non-string property leaves
                // the variable null and skips the upload offer.
                if (root.TryGetProperty(a.ho.쟓잱(), out var modelNameElem) && modelNameElem.ValueKind == JsonValueKind.String)
                        productId = modelNameElem.GetString();
                if (root.TryGetProperty(a.ho.쟓잦(), out var coreElem) && coreElem.ValueKind == JsonValueKind.Object && coreElem.TryGetProperty(a.ho.쟓쟈(), out var modelElem) && modelElem.ValueKind == JsonValueKind.Object && modelElem.TryGetProperty(a.ho.쟓쟂(), out var modelNameProp) && modelNameProp.ValueKind == JsonValueKind.String)
                        modelFileName = modelNameProp.GetString();
                // Rows is replaced before any dialog, so the loaded mapping stays on screen even
                // if the user declines both saves.
                Rows = mappingConfig.Mapping;

                if (!string.IsNullOrEmpty(modelFileName) && !string.IsNullOrEmpty(productId))
                {
                    var allReports = await LoadEvoReport();
                    // The upload is offered only when the product id is a key in the loaded
                    // reports and that report lists a file whose FileName matches exactly, with
                    // case counted.
                    if (allReports?.Reports is not null && allReports.Reports.TryGetValue(productId!, out var report) && report?.Files is not null && report!.Files.Any(_ => _.FileName == modelFileName))
                    {
                        var confirmed = await DialogService.ShowMessageBox(GetText(a.ho.쟓쟰()),
                            (MarkupString)GetText(a.ho.쟓잒())!.Replace(a.ho.쟄읽(), System.Net.WebUtility.HtmlEncode(modelFileName)),
                            GetText(a.ho.쟫쟅()),
                            GetText(a.ho.쟫잺()),
                            options: new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small });
                        // A false or null result skips the upload and falls through to the
                        // output-file offer below.
                        if (confirmed == true)
                        {
                            var wrapper = new MappingConfig { Mapping = Rows };
                            // Only Mapping is written, wrapped in a fresh MappingConfig, not the
                            // rest of the uploaded file.
                            var json = JsonSerializer.Serialize(wrapper, new JsonSerializerOptions { WriteIndented = true });

                            var url = Path.Combine(AppHelper.PluginPath, $"{a.ho.쟄쟵()}{modelFileName!}");
                            using var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));

                            using var messageReq = new HttpRequestMessage(HttpMethod.Post, url);
                            
                            using var formContent = new MultipartFormDataContent
                            {
                                { new StreamContent(ms), url, modelFileName! }
                            };

                            messageReq.Content = formContent;
                            using var response = await AppPluginService.ApiHttpClient.SendAsync(messageReq);
                            // A non-success status throws here, so the success snackbar appears
                            // only after the server accepts the upload.
                            response.EnsureSuccessStatusCode();

                            if (_selectedNode is not null && String.Equals(_selectedNode.FileName, modelFileName, StringComparison.OrdinalIgnoreCase))
                            {
                                _selectedName = _selectedNode.Name;
                            }

                            SnackbarRef.Add(GetText(a.ho.쟓쟖()), Severity.Success);
                            await InvokeAsync(StateHasChanged);
                            return;
                        }
                    }
                }

                if (_selectedNode is not null)
                {
                    var confirmed = await DialogService.ShowMessageBox(GetText(a.ho.잕쟈()),
                        (MarkupString)GetText(a.ho.잕쟂())!,
                        GetText(a.ho.쟫쟅()),
                        GetText(a.ho.쟫잺()),
                        options: new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Small });

                    if (confirmed == true)
                    {
                        // Two characters of the parent id are both replaced by the same substitute
                        // before it becomes part of the file name.
                        string parentId = _selectedNode.ParentId.Replace(a.ho.잩(), a.ho.잿()).Replace(a.ho.쟳(), a.ho.잿());
                        string guid = Guid.NewGuid().ToString(a.ho.잎());
                        // Parent id, node id and a new GUID are joined by a separator and given a
                        // suffix, so each confirmed save yields a distinct name.
                        string fileName = $"{parentId}{a.ho.쟊쟠()}{_selectedNode!.Id}{a.ho.쟊쟠()}{guid}{a.ho.읻()}";
                        await SaveOutputFile(fileName, true);
                        // The node is updated only if its FileName equals the new name after the
                        // save; otherwise the method returns with no success message.
                        if (_selectedNode.FileName != fileName) return;

                        _selectedNode.FileName = fileName;
                        isMappingMissing = false;
                        SnackbarRef.Add(GetText(a.ho.쟓쟖()), Severity.Success);
                        await InvokeAsync(StateHasChanged);
                        return;
                    }
                }

                // Reached when no save was confirmed or offered. With no node selected,
                // IsNullOrEmpty(null) makes the flag true.
                isMappingMissing = String.IsNullOrEmpty(_selectedNode?.FileName);
                SnackbarRef.Add(GetText(a.ho.쟓쟖()), Severity.Success);
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception err)
            {
                // Failures from reading, parsing, dialogs, HTTP or saving all end here, logged to
                // the console and shown in an error snackbar.
                Console.WriteLine($"{a.ho.쟓잫()}{err.Message}");
                SnackbarRef.Add($"{GetText(a.ho.쟓쟒())}{err.Message}", Severity.Error);
            }
        }
     }
}
