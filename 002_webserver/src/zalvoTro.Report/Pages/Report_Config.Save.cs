/*
 * Saves the report configuration's mapping as indented JSON, posted as a multipart upload to the
 * plugin API, then updates either the in-memory report tree or the stored report metadata. AddNode
 * builds a unique file name and calls SaveOutputFile in add mode, which places a leaf node in the
 * selected folder's tree and serializes it. Otherwise the matching output file's title and notes
 * are changed in the report data and posted back through SaveReportData. The file also opens the
 * report editor, shows the mapping validation dialog and sends confirmation answers to a
 * JavaScript function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    public partial class Report_Config
    {
        private async Task SaveOutputFile(string fileName, bool addNode)
        {
            // Without a selected report there is nothing to save and no message is shown.
            if (selectedReport is null) return;

            try
            {
                var mappingConfig = new MappingConfig
                {
                    Mapping = Rows,
                    LockedDialogAnswers = _lockedDialogAnswers,
                    DateFormatQuestions = dateQuestions
                };
                // An empty notes collection is stored as null, just like a missing one.
                mappingConfig.Note = notes != null && notes.Any() ? notes : null;
                var json = JsonSerializer.Serialize(mappingConfig, new JsonSerializerOptions { WriteIndented = true });
                var xmlPath = Path.Combine(AppHelper.PluginPath, a.ho.쟄쟵() + fileName);
                var xml = new MemoryStream(Encoding.UTF8.GetBytes(json));
                using var xmlReq = new HttpRequestMessage(HttpMethod.Post, xmlPath);
                // The request path doubles as the form field name, and fileName is the uploaded
                // file's name.
                using var xmlContent = new MultipartFormDataContent
                {
                    { new StreamContent(xml), xmlPath, fileName }
                };
                xmlReq.Content = xmlContent;

                using var response = await AppPluginService.ApiHttpClient.SendAsync(xmlReq);
                // A non-success status throws here, so the outer catch shows an error and neither
                // the tree nor the report data is changed.
                response.EnsureSuccessStatusCode();

                if (addNode)
                {
                    var newNode = new ReportNode
                    {
                        NodeId = selectedReport.NodeId,
                        Id = selectedReport.Id,
                        ReportId = selectedReport.ReportId,
                        Name = !string.IsNullOrEmpty(editedName) ? editedName : selectedReport.Name,
                        Date = selectedReport.Date,
                        Sign = selectedReport.Sign,
                        FileName = fileName,
                        IsLeaf = true,
                        ParentId = selectedReport.ParentId
                    };
                    // When the folder already holds a child with the same Id and FileName, the
                    // tree is left unchanged, but the node below is still selected and serialized.
                    if (selectedFolder is not null && !selectedFolder.Children.Any(c => c.Id == newNode.Id && c.FileName == newNode.FileName))
                    {
                        // Only non-leaf children are searched, and only one level deep.
                        var tnodes = selectedFolder.Children.Where(a => !a.IsLeaf).ToList();
                        var isAdded = false;
                        if (tnodes.Any())
                        {
                            foreach (var n in tnodes)
                            {
                                // The first child with the same Id is replaced in place, so it
                                // keeps its position, and the new node is reparented to that
                                // subfolder.
                                var tnode = n.Children.FirstOrDefault(a => a.Id == newNode.Id);
                                if (tnode is not null)
                                {
                                    var index = n.Children.IndexOf(tnode);
                                    n.Children[index] = newNode;
                                    newNode.ParentId = n.NodeId;
                                    RefreshNode(n);
                                    isAdded = true;
                                    break;
                                }
                            }
                        }
                        // With no matching subfolder child, the node is appended directly to the
                        // selected folder.
                        if (!isAdded)
                        {
                            selectedFolder.Children.Add(newNode);
                            RefreshNode(selectedFolder);
                        }
                        // InvokeAsync runs the re-render on the component's dispatcher after the
                        // tree has changed.
                        await InvokeAsync(StateHasChanged);
                    }
                    selectedReport = newNode;
                    showAddNode = false;
                    await SerializeNode(newNode, fileName);
                }
                else
                {
                    try
                    {
                        var reportData = await GetReportData();
                        // The sub-report is looked up by the selected report's ParentId. If that
                        // lookup or the file match fails, nothing is written, but the success
                        // message below still appears.
                        if (reportData?.Reports is not null && reportData.Reports.TryGetValue(selectedReport.ParentId, out var subreport))
                        {
                            var outputFile = subreport.Files.FirstOrDefault(a => a.FileName == fileName);
                            if (outputFile is not null)
                            {
                                outputFile.Title = editedName;
                                outputFile.Note = notes != null && notes.Any() ? notes : null;
                                await SaveReportData(reportData);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"[EDPR.BLAZOR]: Exception {e.Message}");
                        // The exception is logged and then rethrown, so the outer catch also
                        // reports it to the user.
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"[EDPR.BLAZOR]: Exception {e.Message}");
                SnackbarRef.Add(e.Message, Severity.Error);
                // Returning here skips the success message.
                return;
            }

            SnackbarRef.Add($"{Localize("Report.Config.FileSaved")} {fileName}", Severity.Success);
        }

        private async Task AddNode()
        {
            if (selectedReport is null) return;

            // Separators and underscores in ParentId become hyphens. For example, ParentId
            // "sales/eu_north" with Id 7 gives "sales-eu-north-7-" followed by 32 hex digits and
            // ".json", so repeated adds never reuse a name.
            var fileName = $"{selectedReport.ParentId.Replace("/", "-").Replace("\\", "-").Replace("_", "-")}-{selectedReport.Id}-{Guid.NewGuid():N}.json";
            await SaveOutputFile(fileName, true);
        }

        private async Task SaveReportData(ReportWrapper reportData)
        {
            // Posts the whole ReportWrapper with a fixed upload file name, replacing the stored
            // report data as one piece.
            var xmlPath = Path.Combine(AppHelper.PluginPath, a.ho.쟓잖());
            var xmlJson = JsonSerializer.Serialize(reportData, new JsonSerializerOptions { WriteIndented = true });
            var xml = new MemoryStream(Encoding.UTF8.GetBytes(xmlJson));
            using var xmlReq = new HttpRequestMessage(HttpMethod.Post, xmlPath);
            using var xmlContent = new MultipartFormDataContent
            {
                { new StreamContent(xml), xmlPath, "report.xml" }
            };
            xmlReq.Content = xmlContent;

            using var response = await AppPluginService.ApiHttpClient.SendAsync(xmlReq);
            response.EnsureSuccessStatusCode();
        }

        private async Task OpenReportEditor(ReportNode node)
        {
            ResetState(true);
            editorTitle = Localize("Report.Config.ReportEditor.Title");
            dialogEditorOpen = true;
            // The model takes NodeId and Name from the node and stamps the current local time as
            // its date. The header below is given the same values before the dialogs are loaded.
            _reportModel = new ReportModel
            {
                Id = node.NodeId,
                Name = node.Name,
                Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Dialog = new List<ReportDialog>()
            };
            currentReportHeader.Id = node.NodeId;
            currentReportHeader.Name = node.Name;
            await LoadReportDialogs();
        }

        private async Task ShowMappingValidationDialog()
        {
            // Validation errors are copied into the dialog's own types, one for one.
            var parameters = new DialogParameters
            {
                [nameof(MappingValidationDialog.Result)] = new MappingValidationDialog.ValidationResult
                {
                    IsValid = mappingValidation.IsValid,
                    Errors = mappingValidation.Errors.Select(a => new MappingValidationDialog.ValidationError
                    {
                        MappingRow = a.MappingRow,
                        ErrorType = a.ErrorType,
                        Message = a.Message,
                        SuggestedNewCell = a.SuggestedNewCell,
                        SuggestedDefinition = a.SuggestedDefinition,
                        ApplyCorrection = a.ApplyCorrection
                    }).ToList()
                }
            };

            var options = new DialogOptions { MaxWidth = MaxWidth.Large, CloseButton = true, FullWidth = true };
            var dialog = await DialogService.ShowAsync<MappingValidationDialog>(Localize("Report.Config.MappingValidationDialog.Title"), parameters, options);
            var result = await dialog.Result;

            // Corrections are applied only when the dialog was not canceled and returned a list of
            // corrections.
            if (!result.Canceled && result.Data is List<MappingValidationDialog.Correction> parsedResult)
                OnCorrect(parsedResult);
        }

        private async Task OnAskSaveOutputFileClick()
        {
            // Sends "accept" to the page's pending confirmation, and the cancel handler below
            // sends "cancel".
            await JS.InvokeVoidAsync("EDPR.functions.confirmDialogResult", "accept");
        }

        private async Task OnAskSaveOutputFileCancelClick()
        {
            await JS.InvokeVoidAsync("EDPR.functions.confirmDialogResult", "cancel");
        }
    }
}
