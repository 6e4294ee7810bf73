/*
 * Exports report data and saves report mappings as browser downloads, and loads the question
 * dialog for the current report model. ExportAllMappingsAsync and OnApply both read the mapping
 * wrapper through LoadMappingWrapperAsync, build one indented JSON document and pass a file name
 * plus that text to the same JavaScript function. OnNext signs in over a GarpSocket and fills two
 * collections with the questions a ReportGenerator returns: the reportDialog lookup and
 * _reportModel.Dialog. All three methods report results through SnackbarRef, and the loading flag
 * and statusText drive the progress display.
 */
using a;
using zalvoTro.Report.Models;
using AlriTec;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Plugin.Shared;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace zalvoTro.Report.Pages
{
    public partial class Report_Config : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gathers the contents of every file listed under every report into one dictionary keyed
        /// by file name. A failed download is logged and skipped, so one bad file does not stop the
        /// export. If the same name appears under two reports, the later one overwrites the earlier
        /// one.
        /// </summary>
        private async Task ExportAllMappingsAsync()
        {
            try
            {
                SetLoading(true);
                statusText = Translate(ho.쟄재());
                await InvokeAsync(StateHasChanged);

                var mappingWrapper = await LoadMappingWrapperAsync();
                var idToData = new Dictionary<string, JsonElement>();
                if (mappingWrapper?.Reports != null)
                {
                    foreach (var reportEntry in mappingWrapper.Reports)
                    {
                        var reportInfo = reportEntry.Value;
                        if (reportInfo?.Files != null)
                        {
                            foreach (var fileEntry in reportInfo.Files)
                            {
                                // The file name is both part of the request path and the
                                // dictionary key, so entries without one are skipped.
                                if (string.IsNullOrEmpty(fileEntry.FileName)) continue;
                                statusText = Translate(ho.쟄재()) + ho.잇() + fileEntry.FileName + ho.쟴자();
                                await InvokeAsync(StateHasChanged);

                                try
                                {
                                    var filePath = Path.Combine(AppHelper.PluginPath, ho.쟄쟵() + fileEntry.FileName);
                                    byte[] fileBytes = await AppPluginService.ApiHttpClient.GetByteArrayAsync(filePath);
                                    string txt = System.Text.Encoding.UTF8.GetString(fileBytes);
                                    // Empty or whitespace-only files are left out of the
                                    // dictionary completely.
                                    if (!string.IsNullOrWhiteSpace(txt))
                                        try
                                        {
                                            var obj = JsonSerializer.Deserialize<JsonElement>(txt);
                                            idToData[fileEntry.FileName] = obj;
                                        }
                                        catch
                                        {
                                            // Text that is not valid JSON is kept as a JSON
                                            // string, so for example the raw text abc is stored as
                                            // the string "abc".
                                            idToData[fileEntry.FileName] = JsonSerializer.SerializeToElement(txt);
                                        }
                                }
                                catch (Exception exF)
                                {
                                    Console.WriteLine(ho.쟄작() + fileEntry.FileName + ho.재() + exF.Message);
                                }
                            }
                        }
                    }
                }

                // The mapping wrapper is written next to the file contents, and a null wrapper is
                // written as null.
                string combined = JsonSerializer.Serialize(new
                {
                    mapping_wrapper = mappingWrapper,
                    dataById = idToData
                }, new JsonSerializerOptions { WriteIndented = true });

                var fn = ho.쟓잿() + DateTime.Now.ToString(ho.쟓쟴()) + ho.읻();
                // The loading display is turned off before the download call, so it is already
                // cleared if that call throws.
                SetLoading(false);
                await JSRuntime.InvokeVoidAsync(ho.쟓잕(), fn, combined);
                // A placeholder in the translated message is replaced with the count of stored
                // entries, so three distinct files that parsed or fell back give 3.
                SnackbarRef.Add(Translate(ho.쟓쟊()).Replace(ho.쟴쟊(), idToData.Count.ToString()), MudBlazor.Severity.Success);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ho.쟓자() + ex.Message);
                SetLoading(false);
                SnackbarRef.Add(Translate(ho.쟓쟫()) + ex.Message, MudBlazor.Severity.Error);
            }
        }

        /// <summary>
        /// Saves the edited rows and the locked dialog answers as JSON, together with the selected
        /// report's parent id and a description of its file. Nothing is downloaded when there are
        /// no rows.
        /// </summary>
        public async Task OnApply()
        {
            try
            {
                if (Rows == null || !Rows.Any())
                {
                    SnackbarRef.Add(Translate(ho.쟓쟄()), MudBlazor.Severity.Info);
                    return;
                }

                var wrapper = new MappingConfig();
                wrapper.Mapping = Rows;
                wrapper.LockedDialogAnswers = _lockedDialogAnswers;

                var mapping_wrapper = await LoadMappingWrapperAsync();
                // With no parent id, SelectedReport is written as an empty string and SelectedFile
                // as null.
                string parentId = selectedReport?.ParentId ?? string.Empty;
                object? selectedReportWithId = null;
                if (!string.IsNullOrEmpty(parentId))
                {
                    if (mapping_wrapper?.Reports != null && mapping_wrapper.Reports.TryGetValue(parentId, out var reportInfo))
                    {
                        // The file is matched by name only, and the first match within the parent
                        // report is used.
                        var matchFile = reportInfo.Files?.FirstOrDefault(f => f.FileName == selectedReport.FileName);
                        if (matchFile != null)
                        {
                            selectedReportWithId = new
                            {
                                ReportGenerator = reportInfo.Generator,
                                File = new
                                {
                                    matchFile.Id,
                                    matchFile.FileName,
                                    matchFile.Title,
                                    Created = matchFile.Created,
                                    CreatedBy = matchFile.CreatedBy
                                }
                            };
                        }
                    }
                }
                          
                var outObj = new
                {
                    ReportConfigMapping = wrapper,  
                    SelectedReport = parentId,
                    SelectedFile = selectedReportWithId
                };

                string json = JsonSerializer.Serialize(outObj, new JsonSerializerOptions { WriteIndented = true });

                // Uses the selected report's file name, or else a name built from a timestamp.
                string saveFile =
                    !string.IsNullOrEmpty(selectedReport?.FileName)
                        ? selectedReport.FileName
                        : ho.쟓쟓() + DateTime.Now.ToString(ho.쟓쟴()) + ho.읻();

                // Path.GetFileNameWithoutExtension then drops the last extension and any directory
                // part before the final suffix is added.
                if (!saveFile.EndsWith(ho.읻(), StringComparison.OrdinalIgnoreCase)) saveFile += ho.읻();
                saveFile = Path.GetFileNameWithoutExtension(saveFile) + ho.쟓쟔();

                await JSRuntime.InvokeVoidAsync(ho.쟓잕(), saveFile, json);

                SnackbarRef.Add(Translate(ho.쟓쟙()), MudBlazor.Severity.Success);
            }
            catch (Exception ex)
            {
                // This path does not reset loading, because OnApply never sets it.
                Console.WriteLine(ho.쟓쟍() + ex.Message);
                SnackbarRef.Add(Translate(ho.쟓쟫()) + ex.Message, MudBlazor.Severity.Error);
            }
        }

        /// <summary>
        /// Rebuilds the question dialog for the report model. When the request fails, questions
        /// stays empty, so both collections end up empty, but StateInit still runs and the flags
        /// are reset.
        /// </summary>
        public async Task OnNext()
        {
            CreatingDialog = true;
            SetLoading(true);
            statusText = Translate(ho.쟄잡());
            _reportModel.Dialog.Clear();
            reportDialog.Clear();
            _reportModel.Id = _reportModel.Id;
            _reportModel.Name = _reportModel.Name;
            var httpClient = AppPluginService.ApiHttpClient;
            List<KeyValuePair<string, string>> questions = new List<KeyValuePair<string, string>>();
            // The model is serialized after its Dialog was cleared, so the request carries no
            // earlier answers.
            string json = JsonSerializer.Serialize(_reportModel);
            try
            {
                // The socket is disposed when this block ends, so the login and the dialog request
                // both finish inside it.
                using (GarpSocket s = new GarpSocket(httpClient, _sessioninfo.SessionId, AppPluginService.CompanyId))
                {
                    await new GarpSystem(s).AutoLogin(AppPluginService.UserId, AppPluginService.UserId, ho.쟓잴(), AppState.Info.License.MaxUsers.ToString()).ConfigureAwait(true);
                    ReportGenerator reportGenerator = new ReportGenerator(s);
                    reportGenerator.Callback += _CallbackHandler;
                    questions = await reportGenerator.GetReportDialogAsync(json, LocalLanguageService.languagePrefix);
                }
            }
            catch (Exception ex)
            {
                SnackbarRef.Add(ex.Message, MudBlazor.Severity.Error);
            }

            // The indexer keeps the last value for a repeated question, while the loop below adds
            // every pair, duplicates included.
            foreach (var kvp in questions)
                reportDialog[kvp.Key] = kvp.Value;

            foreach (var kvp in questions)
            {
                var qa = new AlriTec.ReportGenerator.ReportDialog
                {
                    Question = kvp.Key,
                    Answer = kvp.Value
                };
                _reportModel.Dialog.Add(qa);
            }

            // Runs after both collections are filled, whether or not the request succeeded.
            StateInit();

            CreatingDialog = false;
            SetLoading(false);
            await InvokeAsync(StateHasChanged);
        }
    }
}
