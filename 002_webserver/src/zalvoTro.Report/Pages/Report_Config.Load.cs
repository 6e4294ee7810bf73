/*
 * Loads the report configuration page's data from plugin storage and parses each piece from JSON:
 * per-user plugin settings with a shared fallback, a node's mapping configuration, the report
 * wrapper and the user's dialog answers. The settings, wrapper and answer loaders catch errors and
 * return a fresh default object, so callers always receive an instance. The mapping loader returns
 * nothing and instead writes into the component's shared state (Rows, locked answers, date
 * questions, notes). SelectMappingCellAsync then fills a mapping row from the matching report
 * definition and, for most keys, asks before taking a cell away from another row that already uses
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace zalvoTro.Report.Pages
{
    public partial class Report_Config : ComponentBase, IDisposable
    {
        /// <summary>
        /// Tries the user's own file first, then the shared default file. A blank file, or JSON
        /// that deserializes to null, falls through to the next source. A new Settings is returned
        /// if both sources fail or anything throws.
        /// </summary>
        private async Task<PluginSettings.Settings> LoadSettingsAsync()
        {
            try
            {
                // The user id sits between two fixed parts, which gives each user a separate
                // settings file.
                var fileName = a.ho.쟊잚() + AppPluginService.UserId + a.ho.읻();
                var rawStr = await AppHelper.GetFile(AppPluginService, fileName);
                if (!string.IsNullOrWhiteSpace(rawStr))
                {
                    var settings = JsonSerializer.Deserialize<PluginSettings.Settings>(rawStr);
                    if (settings != null)
                    {
                        return settings;
                    }
                }

                var defaultFileName = a.ho.쟓잼();
                var defaultRawStr = await AppHelper.GetFile(AppPluginService, defaultFileName);
                if (!string.IsNullOrWhiteSpace(defaultRawStr))
                {
                    var settings = JsonSerializer.Deserialize<PluginSettings.Settings>(defaultRawStr);
                    if (settings != null)
                    {
                        return settings;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟓잞() + ex.Message);
            }

            return new PluginSettings.Settings();
        }

        private async Task LoadMappingConfigAsync(ReportNode node)
        {
            // Without a node or file name the method returns at once, and the previously loaded
            // mapping state stays as it was.
            if (node == null || string.IsNullOrEmpty(node.FileName))
                return;

            try
            {
                var fileName = System.IO.Path.Combine(AppHelper.PluginPath, a.ho.쟄쟵() + node.FileName);
                var bytes = await AppPluginService.ApiHttpClient.GetByteArrayAsync(fileName);
                var raw = Encoding.UTF8.GetString(bytes);
                // Empty content also returns early and keeps the earlier rows.
                if (string.IsNullOrEmpty(raw))
                    return;

                var config = JsonSerializer.Deserialize<MappingConfig>(raw);
                Rows = config?.Mapping ?? new List<MappingRow>();
                _lockedDialogAnswers = config?.LockedDialogAnswers ?? new Dictionary<string, LockedDialogAnswer>();
                mappingDateQuestions = config?.DateFormatQuestions ?? new HashSet<string>();
                // Both lookup sets are cleared and refilled so they match the newly loaded config
                // instead of growing across nodes.
                lockedQuestions.Clear();
                dateQuestions.Clear();
                // Locked answers whose question is blank are not added to the lookup set.
                foreach (var answer in _lockedDialogAnswers.Values.Where(a => !string.IsNullOrWhiteSpace(a.Question)))
                {
                    lockedQuestions.Add(answer.Question);
                }

                foreach (var dateField in mappingDateQuestions)
                {
                    dateQuestions.Add(dateField);
                }

                // Notes are replaced only when the config has at least one note; otherwise the
                // earlier notes remain.
                if (config?.Note != null && config.Note.Any())
                {
                    notes = config.Note;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(a.ho.쟓쟲() + ex.Message);
                // On any failure the rows and locked answers are reset to empty collections.
                Rows = new List<MappingRow>();
                _lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
                lockedQuestions.Clear();
                dateQuestions.Clear();
            }
        }
        
        private async Task<zalvoTro.Report.Models.ReportWrapper> LoadReportWrapperAsync()
        {
            var reportPath = System.IO.Path.Combine(AppHelper.PluginPath, a.ho.쟓잖());
            try
            {
                var bytes = await AppPluginService.ApiHttpClient.GetByteArrayAsync(reportPath);

                // A JSON null result is replaced with an empty wrapper, the same fallback used
                // when the request or parse fails.
                return System.Text.Json.JsonSerializer.Deserialize<zalvoTro.Report.Models.ReportWrapper>(
                        System.Text.Encoding.UTF8.GetString(bytes)
                    ) ?? new zalvoTro.Report.Models.ReportWrapper();
            }
            catch
            {
                return new zalvoTro.Report.Models.ReportWrapper();
            }
        }
        
        private async Task<zalvoTro.Report.Models.UserDialogAnswers> LoadUserDialogAnswersAsync()
        {
            // Uses the same naming pattern as the settings file, so each user has a separate
            // answer file.
            var fileName = System.IO.Path.Combine(AppHelper.PluginPath, a.ho.쟓쟗() + AppPluginService.UserId + a.ho.읻());
            try
            {
                var bytes = await AppPluginService.ApiHttpClient.GetByteArrayAsync(fileName);

                return System.Text.Json.JsonSerializer.Deserialize<zalvoTro.Report.Models.UserDialogAnswers>(
                        System.Text.Encoding.UTF8.GetString(bytes)
                    ) ?? new zalvoTro.Report.Models.UserDialogAnswers();
            }
            catch
            {
                return new zalvoTro.Report.Models.UserDialogAnswers();
            }
        }

        private async Task SelectMappingCellAsync(string mapKey, MappingRow row)
        {
            // An empty key clears both the row's cell and the current selection.
            if (string.IsNullOrEmpty(mapKey))
            {
                row.Cell = a.ho.잿();
                selectedCell = null;
                return;
            }

            // If the definitions are missing or no definition matches the key, the row is left
            // unchanged.
            if (_reportDefinitions?.reportDefinition == null)
                return;

            var reportDef = _reportDefinitions.reportDefinition.FirstOrDefault(r => r.CELL.ToString() == mapKey);
            if (reportDef == null)
                return;            
            
            // Apart from one fixed key, a cell may belong to only one row. If the user declines
            // the replacement, this row's cell is cleared; if they accept, the other row is
            // removed.
            if(mapKey != a.ho.쟄잎())  {
                var existing = Rows.FirstOrDefault(m => m.Cell == mapKey);
                if (existing != null)
                {
                    var confirm = await ConfirmReplaceCellAsync(mapKey);
                    if (!confirm)
                    {
                        row.Cell = a.ho.잿();
                        return;
                    }
                    Rows.Remove(existing);
                }
            }

            row.Cell = mapKey;
            // A failed parse sets the value to 0, so an FX4 of "abc" gives Row 0.
            _ = int.TryParse(reportDef.FX4, out var startRow);
            _ = int.TryParse(reportDef.FX5, out var startCol);
            row.Row = startRow;
            row.Column = startCol;
            row.Part = reportDef.KD3;
            // The row keeps its existing text when the definition has no description.
            row.Text = reportDef.Description ?? row.Text;
            row.Title = reportDef.TXT;
            row.Format = ResolveFormat(reportDef.KD1, reportDef.KD5);
            row.Source = reportDef.Source;
            selectedCell = mapKey;
        }
    }
}
