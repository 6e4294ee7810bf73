/*
 * Reads report data from a Garp server through the API client and tracks which report columns are
 * selected or grouped. Each server method opens its own GarpSocket with the current session and
 * company, and disposes it when done. Server errors are written to the console and the method
 * returns a fallback value instead of throwing. The column toggles update the matching entry in
 * _columnOptions, report the full selected or grouped label list, re-render the page, then reload
 * the options grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using AlriTec;
using zalvoTro.Report.Models;


namespace zalvoTro.Report.Pages
{
    public partial class ReportBuilder : ComponentBase, IDisposable
    {
        public async Task<byte[]?> GetReportFormatFileFromServer(string codename)
        {
            if (string.IsNullOrWhiteSpace(codename))
                return null;
            // Extensions are tried in this order, and the first file that opens is the one
            // returned.
            var extensions = new[] { ".txt", ".frm", ".grf", ".grp" };
            byte[]? result = null;
            var client = _clientService.ApiHttpClient;
            try
            {
                using GarpSocket socket = new(client!, _session!.SessionId!, _clientService.CompanyId);
                GarpSystem garpSystem = new(socket);
                garpSystem.path = serverPath;
                foreach (var ext in extensions)
                {
                    var fullPath = $"{serverPath}{socket.OSGarpDirectorySeparator}{companyFolderName}{codename}{ext}";
                    var fhandle = await garpSystem.OpenServerFile(fullPath, true).ConfigureAwait(true);
                    // A handle of -1 means the file could not be opened under this extension, so
                    // the next one is tried.
                    if (fhandle == -1) continue;
                    result = await garpSystem.ReadServerFileAsync(fhandle, fullPath).ConfigureAwait(true);
                    await garpSystem.CloseServerFile(fhandle).ConfigureAwait(true);
                    break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Result stays null if no extension matched, the codename was blank, or an exception
            // was caught.
            return result!;
        }

        public async Task<string?> FindValidReportCategoryKey(string categoryCode)
        {
            // Starts empty, so callers get an empty string rather than null when the category is
            // not found or the lookup fails.
            var code = string.Empty;
            var sessionId = _session?.SessionId;
            var client = _clientService.ApiHttpClient;
            try
            {
                using var socket = new GarpSocket(client, sessionId!, _clientService.CompanyId);
                var result = await GarpTable.InitTableAsync(socket, "garp", ["CATH_NO", "CATH_CODE", "CATH_DESC"]).ConfigureAwait(true);
                if (await result.Find("CATH_CODE = " + categoryCode).ConfigureAwait(true))
                {
                    // Takes the single character at index 29 of the description. A shorter
                    // description throws, which the catch turns into an empty result.
                    code = result.GetFieldByName("CATH_DESC").Value().Substring(29, 1).Trim();
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("Error initializing GarpTable: " + ex.Message);
            }
            return code;
        }

        public async Task SelectedOption(string name, bool value)
        {
            var item = _columnOptions.FirstOrDefault(c => c.GarpLabel == name);
            if (item != null)
                item.IsSelected = value;
            // Sends the labels of every selected column, not just the one changed. If no column
            // matches the name, the current list is still sent.
            OnSelectedOptions(_columnOptions.Where(c => c.IsSelected == true).Select(s => s.GarpLabel).ToList());
            await InvokeAsync(StateHasChanged);
            if (_optionsGrid != null)
                await _optionsGrid.ReloadServerData();
        }

        public async Task GroupedOption(string name, bool value)
        {
            var item = _columnOptions.FirstOrDefault(c => c.GarpLabel == name);
            if (item != null)
                item.IsGrouped = value;
            OnGroupedOptions(_columnOptions.Where(c => c.IsGrouped == true).Select(s => s.GarpLabel).ToList());
            await InvokeAsync(StateHasChanged);
            if (_optionsGrid != null)
                await _optionsGrid.ReloadServerData();
        }

        private async Task<GlobalLockedDialogAnswers> LoadGlobalLockedDialogAnswers()
        {
            var path = Path.Combine(_pluginFiles.PluginPath, "GlobalLockedDialogAnswers.json");
            try
            {
                var bytes = await _clientService.ApiHttpClient.GetByteArrayAsync(path);
                // A JSON null, a failed download or unreadable JSON all fall back to a default
                // instance.
                return JsonSerializer.Deserialize<GlobalLockedDialogAnswers>(Encoding.UTF8.GetString(bytes)) ?? new GlobalLockedDialogAnswers();
            }
            catch
            {
                return new GlobalLockedDialogAnswers();
            }
        }
    }
}
