/*
 * Builds the report's mapping rows from the loaded report definitions and the collected raw
 * results, and later reconciles existing rows with the current template. GenerovatMapovani filters
 * the definitions by the selected report types and parts. It counts how many values, and how many
 * distinct values, each definition's CELL key received across all result groups. It uses those
 * counts to pick one interval, one key that starts a new line and a set of held keys, then fills
 * Rows sorted by Row and Column. AktualizovatMapovaniZeSablony asks for confirmation, removes or
 * updates rows in place, refreshes _reportConfigValues and reports the counts in a snackbar. Both
 * methods push status text through InvokeAsync(StateHasChanged) between steps.
 */
using System.Text.RegularExpressions;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report_Config : ComponentBase, IDisposable
{
    /// <summary>
    /// Rows is cleared before any check, so any early exit leaves it empty.
    /// </summary>
    private async Task GenerovatMapovani()
    {
        statusText = Lng(HlaseniZahajeniGenerovani);
        await InvokeAsync(StateHasChanged);
        Rows.Clear();

        // Everything below needs both definitions and at least one result group. Otherwise the
        // method ends with Rows empty, and ZobrazitProgres(false) is reached only at the end of
        // the fully successful path.
        if (_reportDefinitions?.reportDefinition != null && rawResults != null && rawResults.Count > 0)
        {
            // A definition stays only if KD1 parses as an int that is not in RequiredKd1Common and
            // KD1 contains one of the selected type strings. The match is by substring, so a KD1
            // of "12" matches a selected "1".
            var filtrovaneDefinice = _reportDefinitions.reportDefinition
                .Where(d => d.KD1 != null
                            && int.TryParse(d.KD1, out int kd1Val)
                            && !RequiredKd1Common.Contains(kd1Val)
                            && _vybraneTypyReportu.Any(typ => d.KD1.Contains(typ)))
                .ToList();

            if (filtrovaneDefinice.Any())
            {
                // CELL must be unique among the filtered definitions, since ToDictionary throws on
                // a duplicate key.
                var slovnikBunekPodleKod = filtrovaneDefinice.ToDictionary(d => d.CELL, d => d);

                // The two dictionaries are filled together. The first counts every occurrence of a
                // key, the second keeps its distinct values with ordinal comparison. For values
                // "A", "A", "B" the count is 3 and the set holds 2.
                var pocetZiskanychHodnot = new Dictionary<int, int>();
                var ziskaneHodnoty = new Dictionary<int, HashSet<string>>();

                foreach (var group in rawResults)
                {
                    // Shows progress as the group's position, from IndexOf plus one, out of the
                    // total number of groups.
                    statusText = Lng(HlaseniGeneruji).Replace(StringPouzeHlaska, (rawResults.IndexOf(group) + 1).ToString()).Replace(StringPouzeBloky, rawResults.Count.ToString());
                    await InvokeAsync(StateHasChanged);
                    if (group != null)
                    {
                        foreach (var item in group)
                        {
                            int key = item.Key;
                            // A null value becomes an empty string and, like a blank one, is
                            // skipped below.
                            string value = item.Value?.Trim() ?? "";

                            if (!string.IsNullOrEmpty(value) && slovnikBunekPodleKod.ContainsKey(key))
                            {
                                if (!pocetZiskanychHodnot.ContainsKey(key))
                                {
                                    pocetZiskanychHodnot[key] = 0;
                                    ziskaneHodnoty[key] = new HashSet<string>(StringComparer.Ordinal);
                                }

                                pocetZiskanychHodnot[key]++;
                                ziskaneHodnoty[key].Add(value);
                            }
                        }
                    }
                }

                statusText = Lng(HlaseniSeskupeniReport);
                await InvokeAsync(StateHasChanged);
                // Keys whose KD3 contains any selected part, again by substring, without
                // duplicates.
                var dostupneReportyIds = filtrovaneDefinice
                    .Where(d => d.KD3 != null && _vybraneCastiReportu.Any(cast => d.KD3.Contains(cast)))
                    .Select(d => d.CELL)
                    .Distinct()
                    .ToList();

                var candidateReports = filtrovaneDefinice;
                if (dostupneReportyIds.Any())
                {
                    // Until an interval is found, the status shows HlaseniVzdalenostSplneno in
                    // place of the number.
                    statusText = Lng(HlaseniVzdalenost).Replace(StringPouzeVzdalenost, HlaseniVzdalenostSplneno);
                    await InvokeAsync(StateHasChanged);
                    int optimalniInterval = -1;
                    // Takes the smallest d in the configured range for which some filtered
                    // definition has at most d distinct values. With a range of 1 to 10 and
                    // distinct counts of 3 and 5, d becomes 3. If no definition qualifies, it
                    // stays -1 and nothing is generated.
                    for (int d = MyCandidateStartPart; d <= MyCandidateEndPart; d++)
                    {
                        if (candidateReports.Any(def => ziskaneHodnoty.ContainsKey(def.CELL) && ziskaneHodnoty[def.CELL].Count <= d))
                        {
                            optimalniInterval = d;
                            break;
                        }
                    }

                    if (optimalniInterval != -1)
                    {
                        statusText = Lng(HlaseniVzdalenost).Replace(StringPouzeVzdalenost, optimalniInterval.ToString());
                        await InvokeAsync(StateHasChanged);
                        // Keeps only definitions with more distinct values than RequiredKd1Common
                        // has entries.
                        var bezKonstantniValues = candidateReports.Where(d => ziskaneHodnoty.ContainsKey(d.CELL) && ziskaneHodnoty[d.CELL].Count > RequiredKd1Common.Count).ToList();

                        var candidateKeysList = bezKonstantniValues.Select(d => d.CELL).Distinct().ToList();
                        // platneKlice keeps the order of dostupneReportyIds. Every key in it has
                        // entries in both dictionaries, which the Max and indexers below rely on.
                        var platneKlice = dostupneReportyIds.Where(key => candidateKeysList.Contains(key)).ToList();

                        if (platneKlice.Any())
                        {
                            statusText = Lng(HlaseniVyberKandidatu);
                            await InvokeAsync(StateHasChanged);
                            // Prefers keys with exactly the interval's distinct count. The
                            // interval was found over all filtered definitions, so this subset can
                            // be empty, and then all valid keys are used.
                            var relevantCandidates = platneKlice.Where(key => ziskaneHodnoty.ContainsKey(key) && ziskaneHodnoty[key].Count == optimalniInterval).ToList();

                            if (!relevantCandidates.Any())
                            {
                                relevantCandidates = platneKlice.ToList();
                            }

                            // relevantCandidates is never empty here, so Max does not throw.
                            int maxPocetVyskytu = relevantCandidates.Max(key => pocetZiskanychHodnot[key]);

                            statusText = Lng(HlaseniNejlepsiSloupec);
                            await InvokeAsync(StateHasChanged);
                            var finalniSkupinaKlicu = relevantCandidates.Where(key => pocetZiskanychHodnot[key] == maxPocetVyskytu).ToList();

                            // Ties on occurrence count are broken by FX4, then FX5, compared as
                            // numbers, with unparsable values sorting as 0. Only this key gets
                            // NewLine set.
                            int predchoziVybranyKlic = finalniSkupinaKlicu
                                .OrderBy(key => int.TryParse(slovnikBunekPodleKod[key].FX4, out int r) ? r : 0)
                                .ThenBy(key => int.TryParse(slovnikBunekPodleKod[key].FX5, out int c) ? c : 0)
                                .First();
                            int.TryParse(slovnikBunekPodleKod[predchoziVybranyKlic].FX4, out int pzevRow);

                            await InvokeAsync(StateHasChanged);
                            // Keys with fewer distinct values than the interval are marked Hold.
                            // With an interval of 3, a key with 2 distinct values is held.
                            var holdKeys = new HashSet<int>(platneKlice.Where(key => ziskaneHodnoty.ContainsKey(key) && ziskaneHodnoty[key].Count < optimalniInterval));

                            statusText = Lng(HlaseniVytvareniRadku);
                            await InvokeAsync(StateHasChanged);
                            foreach (var key in platneKlice)
                            {
                                var definition = slovnikBunekPodleKod[key];
                                // An unparsable FX4 or FX5 yields 0 for Row or Column.
                                int.TryParse(definition.FX4, out int row);
                                int.TryParse(definition.FX5, out int col);

                                var newRow = new MappingRow
                                {
                                    Cell = key.ToString(),
                                    Row = row,
                                    Column = col,
                                    Part = definition.KD3,
                                    Source = definition.Source,
                                    Text = definition.Description,
                                    Title = definition.TXT,
                                    Format = GetColumnFormat(definition.KD1, definition.KD5),
                                    NewLine = key == predchoziVybranyKlic,
                                    Hold = holdKeys.Contains(key),
                                    Sum = false
                                };
                                Rows.Add(newRow);
                            }

                            // Rows is replaced by a new sorted list rather than sorted in place.
                            Rows = Rows.OrderBy(k => k.Row).ThenBy(k => k.Column).ToList();

                            statusText = Lng(HlaseniUkonceniGenerovani);
                            await InvokeAsync(StateHasChanged);
                            // The short delay keeps the final status visible before the progress
                            // display is hidden.
                            await Task.Delay(400);
                            ZobrazitProgres(false);
                            await InvokeAsync(StateHasChanged);
                        }
                    }
                }
            }
        }
    }
    
    private async Task AktualizovatMapovaniZeSablony()
    {
        // Anything other than a true result leaves the rows untouched.
        bool? potvrzeni = await DialogService.ShowMessageBox(
            Lng(Loc.CiselnikText.Always_Reports_Common),
            (MarkupString)Lng(Loc.CiselnikText.Ptani_Reports_Template),
            Lng(Loc.CiselnikText.News_UpdateAll),
            Lng(Loc.CiselnikText.News_Abort),
            null!,
            new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Small }
        );

        if (potvrzeni == true)
        {
            int aktualizovano = 0;
            int celkemNalezenoVSablone = 0;
            int pocetNenalezenoVSablone = 0;
            int smazano = 0;

            var smazatPolozky = new List<MappingRow>();
            // Rows with the internal format prefix are removed when no definition's CELL, as a
            // string, equals their Cell. They are collected first and removed in a second loop.
            foreach (var polozka in Rows.Where(r => r.Format != null && r.Format.StartsWith(InterniFormatPrefix)).ToList())
            {
                if (_reportDefinitions!.reportDefinition!.FirstOrDefault(d => d.CELL.ToString() == polozka.Cell) == null)
                {
                    smazatPolozky.Add(polozka);
                }
            }

            foreach (var polozka in smazatPolozky)
            {
                Rows.Remove(polozka);
                smazano++;
            }

            var existujiciRadky = Rows
                .Where(r => r.Format != null && r.Format.StartsWith(PrefixReport))
                .ToList();

            foreach (var radek in existujiciRadky)
            {
                // The lookup is by Cell first. If that fails, it tries the digits left in Format
                // after removing every non-digit, so a Format of "X12" looks up "12".
                var definice = _reportDefinitions!.reportDefinition!.FirstOrDefault(d => d.CELL.ToString() == radek.Cell);
                if (definice == null)
                {
                    definice = _reportDefinitions.reportDefinition!.FirstOrDefault(d => d.CELL.ToString() == Regex.Replace(radek.Format!, @"\D", ""));
                }

                if (definice != null)
                {
                    string puvodniCell = radek.Cell;
                    string novyCell = definice.CELL.ToString();
                    int puvodniColumn = radek.Column;
                    // An unparsable FX5 or FX4 keeps the row's current Column or Row.
                    int novyPocetColumn = int.TryParse(definice.FX5, out int parsedColumn) ? parsedColumn : radek.Column;
                    int novyPocetRow = int.TryParse(definice.FX4, out int parsedRow) ? parsedRow : radek.Row;

                    bool radekAktualizovan = false;

                    if (puvodniCell != novyCell)
                    {
                        radek.Cell = novyCell;
                        radekAktualizovan = true;
                    }

                    if (radek.Row != novyPocetRow)
                    {
                        radek.Row = novyPocetRow;
                        radekAktualizovan = true;
                    }

                    if (puvodniColumn != novyPocetColumn)
                    {
                        radek.Column = novyPocetColumn;
                        radekAktualizovan = true;
                    }

                    // Null definition values never overwrite Part, Source or Title.
                    if (radek.Part != definice.KD3 && definice.KD3 != null)
                    {
                        radek.Part = definice.KD3;
                        radekAktualizovan = true;
                    }

                    if (radek.Source != definice.Source && definice.Source != null)
                    {
                        radek.Source = definice.Source;
                        radekAktualizovan = true;
                    }

                    if (radek.Title != definice.TXT && definice.TXT != null)
                    {
                        radek.Title = definice.TXT;
                        radekAktualizovan = true;
                    }

                    // Only rows that actually changed are counted, and they go into both counters
                    // alike. A found row with no differences counts in neither.
                    if (radekAktualizovan)
                    {
                        aktualizovano++;
                        celkemNalezenoVSablone++;
                    }
                }
                else
                {
                    pocetNenalezenoVSablone++;
                }
            }

            // Recomputed after rows were removed or changed.
            _reportConfigValues = GetReportConfigValues();

            // One message is chosen by priority: deletions first, then updated rows, then rows
            // missing from the template, and otherwise the no-change message. In that last case
            // the inserted count is always 0.
            if (smazano > 0)
            {
                SnackbarRef.Add(Lng(Loc.MessageText.Ptani_Reports_Template_Ok)
                    .Replace(StringVarSablonaZmeny, aktualizovano.ToString())
                    .Replace(StringVarSablonaNeni, pocetNenalezenoVSablone.ToString())
                    .Replace(StringVarSablonaSmazano, smazano.ToString())
                    .Replace(StringVarSablonaNalezeno, celkemNalezenoVSablone.ToString()), Severity.Info,
                    options => options.RequireInteraction = true);
            }
            else if (celkemNalezenoVSablone > 0)
            {
                SnackbarRef.Add(Lng(Loc.MessageText.Ptani_Reports_Template_Diff)
                    .Replace(StringVarSablonaZmeny, aktualizovano.ToString())
                    .Replace(StringVarSablonaNeni, pocetNenalezenoVSablone.ToString())
                    .Replace(StringVarSablonaNalezeno, celkemNalezenoVSablone.ToString()), Severity.Warning,
                    options => options.RequireInteraction = true);
            }
            else if (pocetNenalezenoVSablone > 0)
            {
                SnackbarRef.Add(Lng(Loc.MessageText.Ptani_Reports_Template_Missing)
                    .Replace(StringVarSablonaZmeny, aktualizovano.ToString())
                    .Replace(StringVarSablonaNeni, pocetNenalezenoVSablone.ToString()), Severity.Warning);
            }
            else
            {
                SnackbarRef.Add(Lng(Loc.MessageText.Ptani_Reports_Template_None)
                    .Replace(StringPouzeBloky, aktualizovano.ToString())
                    , Severity.Success);
            }
        }
    }
}
