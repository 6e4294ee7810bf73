/*
 * Restores report settings from a JSON export and posts each named backup to the plugin's backup
 * path, while keeping a loading flag, status text and snackbar messages up to date for the page;
 * it also reads one character from a stored field as a prompt. RestoreBackupAsync saves the
 * reports first, then sends backups one by one, so a failed backup is logged and skipped without
 * undoing the reports already saved.
 */
namespace zalvoTro.Report.Pages;

using zalvoTro.Report.Models;
using AlriTec;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

public partial class Report_Config: ComponentBase, IDisposable {
    /// <summary>
    /// Returns an empty string when no matching row is found; the socket is disposed even if a
    /// lookup throws.
    /// </summary>
    private async Task<string> GetPromptAsync(string fileName) {
        var prompt   = string.Empty;
        var garpSock = new GarpSocket(AppPluginService.ApiHttpClient, _sessioninfo?.SessionId, AppPluginService.CompanyId);
        try {
            var p04      = new GarpDataSet();
            p04          = await GarpTable.InitTableAsync(garpSock, I18n.P04, [I18n.P04_01, I18n.P04_22, I18n.P04_28]);
            var findFile = await p04.Find(I18n.P04_29 + fileName);
            if (findFile) {
                var promptField = p04.GetFieldByName(I18n.P04_28);
                // Takes only the character at index 29 of the field value, so the value must be at
                // least 30 characters long or Substring throws.
                prompt          = promptField.Value().Substring(29, 1).Trim();
            }
            p04 = null;
        } finally {
            garpSock.Dispose();
        }

        return prompt;
    }

    private async Task RestoreBackupAsync(JsonElement reportsJson, JsonElement backupsJson) {
        try {
            loading = true;
            statusText  = getTextTranslate(I18n.RestoreStep);

            await InvokeAsync(StateHasChanged);

            var reportData = JsonSerializer.Deserialize<ReportWrapper>(reportsJson.GetRawText());

            // When the JSON has no reports, nothing is saved and no backups are sent.
            if (reportData?.Reports == null) {
                SnackbarRef.Add(getTextTranslate(I18n.RestoreNoReports), Severity.Error);
                loading = false;
                return;
            }
            await SaveReportsAsync(reportData);
            var totalSave = 0;

            if (backupsJson.ValueKind == JsonValueKind.Object) {
                // Each property name is a backup name, and its value is the backup's JSON content.
                foreach (var backupItem in backupsJson.EnumerateObject()) {
                    var source = backupItem.Name;
                    statusText = getTextTranslate(I18n.RestoreStep) + $" '{source}'";

                    await InvokeAsync(StateHasChanged);

                    try {
                        var jsonBackup = backupItem.Value.GetRawText();
                        var path       = Path.Combine(AppHelper.PluginPath, I18n.BackupPath + source);
                        var backupBase = Path.GetFullPath(Path.Combine(AppHelper.PluginPath, I18n.BackupPath));
                        // Skips any name that resolves outside the backup folder, for example
                        // "../x".
                        if (!Path.GetFullPath(path).StartsWith(backupBase, StringComparison.Ordinal)) {
                            Console.WriteLine($@"Error sending {source} backup: invalid backup name.");
                            continue;
                        }
                        var fileStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonBackup));

                        using var request      = new HttpRequestMessage(HttpMethod.Post, path);
                        using var multiContent = new MultipartFormDataContent();
                        // The form part uses the full path as its field name and the backup name
                        // as its file name.
                        multiContent.Add(new StreamContent(fileStream), path, source);
                        request.Content = multiContent;
                        using var response     = await AppPluginService.ApiHttpClient.SendAsync(request);
                        response.EnsureSuccessStatusCode();
                        totalSave++;
                    } catch (Exception ex) {
                        Console.WriteLine($@"Error sending {source} backup: {ex.Message}");
                    }
                }
            }

            // The list shows every restored report, sorted by name, however many backups failed.
            _reports  = reportData.Reports.Values.OrderBy(r => r.Name).ToList();
            loading = false;
            // The count covers only backups whose response had a success status.
            SnackbarRef.Add(getTextTranslate(I18n.RestoreDone).Replace("{0}", totalSave.ToString()), Severity.Success);
            await InvokeAsync(StateHasChanged);
            reportData = null;
        } catch (Exception ex) {
            loading = false;
            Console.WriteLine($@"Process file error. {ex.Message}");
            SnackbarRef.Add(getTextTranslate(I18n.RestoreError) + ex.Message, Severity.Error);
            await InvokeAsync(StateHasChanged);
        }
    }
}
