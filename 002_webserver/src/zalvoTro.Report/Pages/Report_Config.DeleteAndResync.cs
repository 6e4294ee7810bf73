/*
 * Deletes a report's mapping file and resynchronises the mapping rows against the loaded report
 * definitions, as part of the Report_Config component. Deleting needs a selected report with a
 * file name and a confirmed dialog; it then sends an HTTP DELETE, removes the registry entry,
 * prunes the file's node from reportTree and clears selectedReport and Rows. Resyncing, also after
 * a confirmed dialog, drops error rows that match no definition and copies coordinates and
 * metadata from matched definitions into the other rows. It then recomputes mappingState and shows
 * a snackbar with the counts.
 */
using System.Text.Json;
using System.IO;
using System.Net;
using System.Net.Http;
using AlriTec;
using static AlriTec.ReportGenerator;
using ho = a.ho;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report_Config : ComponentBase, IDisposable
{
    
    private async Task DeleteMappingFile()
    {
        // Each precondition ends with a snackbar and returns without touching the server, the
        // registry or the tree.
        if (selectedReport == null)
        {
            SnackbarRef.Add(Translate(ho.jho), Severity.Warning);
            return;
        }

        if (string.IsNullOrEmpty(selectedReport.FileName))
        {
            SnackbarRef.Add(Translate(ho.jjo), Severity.Info);
            return;
        }

        var mappingFileName = selectedReport.FileName;
        // The file name is HTML-encoded before it goes into the MarkupString, because the message
        // body is rendered as markup.
        var confirm = await DialogService.ShowMessageBox(
            Translate(ho.kgo),
            (MarkupString)Translate(ho.kho).Replace(ho.kio, WebUtility.HtmlEncode(mappingFileName)),
            Translate(ho.fbo),
            Translate(ho.gbo),
            null,
            new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small });
        // A null result (dialog dismissed) is treated the same as declining.
        if (confirm != true)
        { return; }

        try
        {
            var prefabName = ho.klo;
            // The request target is the plugin path joined with the prefix and the file name, so
            // the file name must be the bare name from selectedReport.
            var filePath = Path.Combine(AppHelper.PluginPath, string.Concat(prefabName, mappingFileName));
            var deleteRequest = new HttpRequestMessage(HttpMethod.Delete, filePath);
            using var deleteResponse = await _httpClient.SendAsync(deleteRequest);
            // A 404 is accepted, so a file already gone from the server still has its registry
            // entry and tree node removed; any other failure status throws into the catch below,
            // skipping all cleanup.
            if (deleteResponse.StatusCode != HttpStatusCode.NotFound) deleteResponse.EnsureSuccessStatusCode();
            await RemoveRegistryEntry(selectedReport, mappingFileName);

            if (reportTree != null)
            {
                // First looks one level down, in the folder nodes that have children, and stops at
                // the first case-insensitive file-name match.
                var export = reportTree.Children.Where(n => n.Children is not null).ToList();
                var nodeFound = false;
                foreach (var child in export)
                {
                    var nodeToremove = child.Children.FirstOrDefault(n => mappingFileName.Equals(n.FileName, StringComparison.OrdinalIgnoreCase));
                    if (nodeToremove != null)
                    {
                        child.Children.Remove(nodeToremove);
                        nodeFound = true;
                        break;
                    }
                }

                // Only when no folder held the file is it looked for directly under the root.
                if (!nodeFound)
                {
                    // Check root children for a file.xlsx node directly
                    var rootFileNode = reportTree.Children.FirstOrDefault(n => mappingFileName.Equals(n.FileName, StringComparison.OrdinalIgnoreCase));
                    if (rootFileNode != null)
                    {
                        reportTree.Children.Remove(rootFileNode);
                    }
                }
            }

            // Clearing the selection and rows, and setting isEditable to true, leaves the page
            // with no mapping loaded once deletion succeeds.
            selectedReport = null;    
            this.Rows = new List<MappingRow>();
            isEditable = true;
            await InvokeAsync(StateHasChanged);
            SnackbarRef.Add(string.Concat(Translate(ho.hhx), ho.lo ,mappingFileName), Severity.Success);
        }
        catch (Exception ex)
        {
            // A failed request or registry removal leaves the tree and selection as they were.
            SnackbarRef.Add(string.Concat(Translate(ho.hhy), ho.lo, ex.Message), Severity.Error);
        }
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns true only when the dialog result is true; a dismissed dialog (null) counts as false.
    /// </summary>
    private async Task<bool> ConfirmMappingFile(string fileName)
    {
        var confirm = await DialogService.ShowMessageBox(
            Translate(ho.kjo),
            (MarkupString)Translate(ho.kjo).Replace(ho.kko, WebUtility.HtmlEncode(fileName)),
            Translate(ho.fbo),
            Translate(ho.gbo),
            null,
            new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small });
        return confirm ?? false;
    }

    private async Task ResyncSheetMapping()
    {
        var confirm = await DialogService.ShowMessageBox(
            Translate(ho.iko),
            (MarkupString)Translate(ho.ilo),
            Translate(ho.fbo),
            Translate(ho.gbo),
            null,
            new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small });
        if (confirm != true)
        { return; }

        // changed counts rows whose fields were updated, unchanged counts rows with no match or a
        // blocked cell move, cleared counts removed error rows, and missing counts blocked cell
        // moves; a blocked row counts in both unchanged and missing.
        int changed = 0, unchanged = 0, cleared = 0, missing = 0;

        var fechos = new List<MappingRow>();
        // A definition matches on file, sheet and reference; if none does, the first definition
        // with the same file and sheet is used.
        foreach(var row in Rows.Where(x => x.error == true))
        {
            var source = _reportDefinitions.reportDefinition.FirstOrDefault(r =>
                IsSameFile(row.FileName, r.FileName) &&
                string.Equals(r.KD15, row.SourceSheet, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(r.REF, row.Reference, StringComparison.OrdinalIgnoreCase));

            if (source == null)
            { 
                source = _reportDefinitions.reportDefinition.FirstOrDefault(r =>
                IsSameFile(row.FileName, r.FileName) &&
                    string.Equals(r.KD15, row.SourceSheet, StringComparison.OrdinalIgnoreCase));
            }

            // Error rows with no definition even for their file and sheet are collected and
            // removed after this loop, so Rows is not changed while it is being enumerated.
            if (source == null)
            {
                fechos.Add(row);
                System.Console.WriteLine(string.Concat(ho.ojo, row.Cell, ho.ojp));
                continue;
            }
            else
            {
                System.Console.WriteLine($"Erro - Row={row.Cell}/{row.Row}/{row.Column} >> {source.CELL}/{source.FX4}/{source.FX5}");
            }
        }

        foreach (var row in fechos)
        {
            Rows.Remove(row);
            cleared++;
        }


        // ToList takes a snapshot, so the loop works over a fixed set of rows even though their
        // fields are changed inside it.
        foreach (var row in Rows.Where(x => x.error == false).ToList())
        {
            
            var source = _reportDefinitions.reportDefinition.FirstOrDefault(r =>
                IsSameFile(row.FileName, r.FileName) &&
                string.Equals(r.KD15, row.SourceSheet, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(r.REF, row.Reference, StringComparison.OrdinalIgnoreCase));

            if (source == null)
            {
                source = _reportDefinitions.reportDefinition.FirstOrDefault(r =>
                IsSameFile(row.FileName, r.FileName) &&
                string.Equals(r.KD15, row.SourceSheet, StringComparison.OrdinalIgnoreCase));
            }           

            if (source != null)
            {
                var oldCell = row.Cell;
                var newCell = source.CELL.ToString();

                var oldC = row.Column;
                // A value that parses keeps the definition's number, e.g. FX5 "7" gives column 7;
                // one that does not parse, e.g. "abc", keeps the row's current column. FX4 and the
                // row number below work the same way.
                var parsedC = int.TryParse(source.FX5, out var c);
                var newC = parsedC ? c : row.Column;

                var newR = int.TryParse(source.FX4, out var r) ? r : row.Row;

                var duplicated = false;

                // 1. Check for celula duplicada (excluindo a si mesma pelo mesmo nome de ficheiro)
                if (newCell != ho.nho && oldCell != newCell)
                {
                    // A move is blocked when another row for the same file, compared
                    // case-insensitively, already has the new cell; the row then keeps all its old
                    // values, metadata included.
                    var duplicateRow = Rows.FirstOrDefault(r => string.Equals(r.FileName, row.FileName, StringComparison.OrdinalIgnoreCase) && string.Equals(r.Cell, newCell, StringComparison.OrdinalIgnoreCase));
                    if (duplicateRow != null)
                    {
                        System.Console.WriteLine($"{ho.oiq}{oldCell}{ho.oir}{newCell}{ho.ois}{duplicateRow.Cell}");
                        missing++;
                        unchanged++;
                        duplicated = true;
                    }
                }

                if (!duplicated)
                {
                    // 2. Update coordinates and metadata
                    var hasChanges = false;
                    if (oldCell != newCell) { row.Cell = newCell; hasChanges = true; }
                    if (row.Row != newR) { row.Row = newR; hasChanges = true; }
                    if (oldC != newC) { row.Column = newC; hasChanges = true; }
                    // Part, Source and Title are overwritten only by non-null definition values,
                    // so a missing value never clears existing text.
                    if (row.Part != source.KD3 && source.KD3 != null) { row.Part = source.KD3; hasChanges = true; }
                    if (row.Source != source.Source && source.Source != null) { row.Source = source.Source; hasChanges = true; }
                    if (row.Title != source.TXT && source.TXT != null) { row.Title = source.TXT; hasChanges = true; }

                    // A row is counted as changed once, however many of its fields were updated.
                    if (hasChanges)
                    {
                        changed++;
                    }
                }
            }
            else
            {
                // Rows with no matching definition are left as they are.
                unchanged++;
            }
        }

        // The rows in fechos were already removed above, so Remove returns false here and cleared
        // is not incremented a second time.
        foreach(var row in fechos)
        {
            if (Rows.Remove(row))
                cleared++;
        }

        // mappingState is recomputed after all removals and updates so that it reflects the final
        // Rows.
        mappingState = GetMappingState();

        // The message is picked by priority: removed rows first, then blocked moves, then rows
        // left unchanged, and success only when every matched row changed and nothing was removed
        // or blocked.
        if (cleared > 0)
        {
            SnackbarRef.Add(Translate(ho.ijm)
                    .Replace(ho.nhp, changed.ToString())
                    .Replace(ho.nhr, unchanged.ToString())
                    .Replace(ho.nht, cleared.ToString())
                    .Replace(ho.nhq, missing.ToString()), Severity.Info);
        }
        else if ( missing > 0 )
        {
            SnackbarRef.Add(Translate(ho.ijo)
                    .Replace(ho.nhp, changed.ToString())
                    .Replace(ho.nhr, unchanged.ToString())
                    .Replace(ho.nhq, missing.ToString()), Severity.Warning);
        }
        else if (unchanged > 0)
        {
            SnackbarRef.Add(Translate(ho.ijk)
                    .Replace(ho.nhp, changed.ToString())
                    .Replace(ho.nhr, unchanged.ToString()), Severity.Warning);
        }
        else
        {
            SnackbarRef.Add(Translate(ho.hho)
                    .Replace(ho.nge, changed.ToString()), Severity.Success);
        }
    }
    
    /// <summary>
    /// Navigation uses a fixed URL, and false means no forced full page reload.
    /// </summary>
    private async Task NavigateToReport()
    {
        var configUrl = ho.hlr;
        Navigation.NavigateTo(configUrl, false);
    }
}
