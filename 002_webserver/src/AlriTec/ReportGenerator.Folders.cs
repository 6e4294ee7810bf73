/*
 * Builds report folders for a root key by reading a remote table over `_socket` with GarpTable,
 * scanning only the key range that starts with `rootFolder`. Rows whose key field ends with the
 * `a.ho.쟄쟉()` marker open a new ReportGroup. The other rows have two text fields joined and cut
 * into fixed-width chunks, which become children of the group opened most recently. Each finished
 * group is sent to `Callback` as `"NGR$:"` plus its JSON and then added to the result. The
 * report-definition methods instead look up one marker row and report its `KD5` value with an
 * `"IND$:"` prefix.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        public async Task<List<ReportGroup>> GetFolders(string rootFolder)
        {
            var folders = new List<ReportGroup>();
            ReportGroup? folder = null;
            int idx;
            var currentPath = string.Empty;
            var reportCounter = 3;

            // Chunk width and Id prefix length depend on the root: width 3 with 2 leading Id
            // characters by default, or width 2 with 3 when `rootFolder` starts with `a.ho.잂()`.
            // `rootFolder` must not be null, because `StartsWith` is called on it here.
            idx = 2;
            if (rootFolder.StartsWith(a.ho.잂()))
            {
                reportCounter = 2;
                idx = 3;
            }

            var dataSet = new GarpDataSet();

            dataSet = await GarpTable.InitTableAsync(_socket, a.ho.쟓읺(), new List<string> { a.ho.쟄잴(), a.ho.쟄쟔(), a.ho.쟄쟙(), a.ho.쟍잰(), a.ho.쟍쟛(), a.ho.쟍잹(), a.ho.쟍쟐(), a.ho.쟍잃(), a.ho.쟍잠(), a.ho.쟍잷(), a.ho.쟍쟇(), a.ho.쟍쟷(), a.ho.쟍장(), a.ho.쟙쟶(), a.ho.쟍쟆(), a.ho.쟫잳(), a.ho.쟫잻(), a.ho.쟫잊(), a.ho.쟫인(), a.ho.쟫잌(), a.ho.쟍쟞(), a.ho.쟍잺(), a.ho.쟍쟅(), a.ho.쟍쟘(), a.ho.쟍일(), a.ho.쟍잂(), a.ho.쟍잙() });
            // The range runs from `rootFolder` up to `rootFolder` followed by `Utils.maxstr`, so
            // only keys with that prefix are visited.
            dataSet.SetRange(rootFolder ?? Utils.zerostr, rootFolder + Utils.maxstr);

            await dataSet.First();

            while (!dataSet.Eof)
            {
                if (dataSet.GetFieldByName(a.ho.쟄잴()).Value().EndsWith(a.ho.쟄쟉()))
                {
                    // A new group row closes the previous group, so each group is reported and
                    // stored only once its children are complete.
                    if (folder != null)
                    {
                        if (Callback != null)
                        {
                            _message = "NGR$:" + JsonSerializer.Serialize(folder);
                            Callback(ref _message);
                        }
                        folders.Add(folder);
                    }

                    // `Id` has three markers replaced with `Utils.zerostr` and then skips its
                    // first `idx` characters. A key shorter than `idx` after replacement makes
                    // `Substring` throw.
                    folder = new ReportGroup()
                    {
                        ParentId = rootFolder,
                        NodeId = dataSet.GetFieldByName(a.ho.쟄잴()).Value().Replace(a.ho.쟄쟉(), Utils.zerostr),
                        Id = dataSet.GetFieldByName(a.ho.쟄잴()).Value().Replace(a.ho.쟓쟤(), Utils.zerostr).Replace(a.ho.쟓쟑(), Utils.zerostr).Replace(a.ho.쟄쟉(), Utils.zerostr).Substring(idx),
                        Name = dataSet.GetFieldByName(a.ho.쟄쟔()).Value(),
                    };
                }
                else
                {
                    // The joined text is split into runs of `reportCounter` characters, where the
                    // last run may be shorter. For example, with width 3, "ABCDEFGH" yields "ABC",
                    // "DEF" and "GH". Rows seen before any group row are dropped, because `folder`
                    // is still null.
                    foreach (var child in (dataSet.GetFieldByName(a.ho.쟄쟔()).Value() + dataSet.GetFieldByName(a.ho.쟄쟙()).Value()).Select((c, i) => new { c, i }).GroupBy(g => g.i / reportCounter).Select(group => group.Select(elem => elem.c)).Select(s => new string(s.ToArray())))
                        folder?.Children.Add(child);
                }
                await dataSet.Next();
            }

            // The loop only flushes a group when the next one starts, so the final group is
            // flushed here.
            if (folder != null)
            {
                if (Callback != null)
                {
                    _message = "NGR$:" + JsonSerializer.Serialize(folder);
                    Callback(ref _message);
                }
                folders.Add(folder);
            }

            return folders;
        }

        /// <summary>
        /// Does the same work as `GetFolders`, but reads rows in batches from
        /// `dataSet.bufferTable`, with each row being a dictionary keyed by field name.
        /// </summary>
        public async Task<List<ReportGroup>> GetFoldersBufferedAsync(string rootFolder, int readCounter)
        {
            var folders = new List<ReportGroup>();
            ReportGroup? folder = null;
            int idx;
            var currentPath = string.Empty;
            var reportCounter = 3;

            idx = 2;
            if (rootFolder.StartsWith(a.ho.잂()))
            {
                reportCounter = 2;
                idx = 3;
            }

            var dataSet = new GarpDataSet();

            dataSet = await GarpTable.InitTableAsync(_socket, a.ho.쟓읺(), new List<string> { a.ho.쟄잴(), a.ho.쟄쟔(), a.ho.쟄쟙(), a.ho.쟍잰(), a.ho.쟍쟛(), a.ho.쟍잹(), a.ho.쟍쟐(), a.ho.쟍잃(), a.ho.쟍잠(), a.ho.쟍잷(), a.ho.쟍쟇(), a.ho.쟍쟷(), a.ho.쟍장(), a.ho.쟙쟶(), a.ho.쟍쟆(), a.ho.쟫잳(), a.ho.쟫잻(), a.ho.쟫잊(), a.ho.쟫인(), a.ho.쟫잌(), a.ho.쟍쟞(), a.ho.쟍잺(), a.ho.쟍쟅(), a.ho.쟍쟘(), a.ho.쟍일(), a.ho.쟍잂(), a.ho.쟍잙() });
            dataSet.SetRange(rootFolder ?? Utils.zerostr, rootFolder + Utils.maxstr);
            // The first read fetches a batch of one row. Later reads use `readCounter`.
            dataSet.bufferRead = true;
            dataSet.bufferReadCounter = 1;

            await dataSet.First();

            while (!dataSet.Eof)
            {
                foreach (Dictionary<string, string> row in dataSet.bufferTable)
                {
                    if (row[a.ho.쟄잴()].EndsWith(a.ho.쟄쟉()))
                    {
                        if (folder != null)
                        {
                            if (Callback != null)
                            {
                                _message = "NGR$:" + JsonSerializer.Serialize(folder);
                                Callback(ref _message);
                            }
                            folders.Add(folder);
                        }

                        folder = new ReportGroup()
                        {
                            ParentId = rootFolder,
                            NodeId = row[a.ho.쟄잴()].Replace(a.ho.쟄쟉(), Utils.zerostr),
                            Id = row[a.ho.쟄잴()].Replace(a.ho.쟓쟤(), Utils.zerostr).Replace(a.ho.쟓쟑(), Utils.zerostr).Replace(a.ho.쟄쟉(), Utils.zerostr).Substring(idx),
                            Name = row[a.ho.쟄쟔()],
                        };
                    }
                    else
                    {
                        foreach (var child in (row[a.ho.쟄쟔()] + row[a.ho.쟄쟙()]).Select((c, i) => new { c, i }).GroupBy(g => g.i / reportCounter).Select(group => group.Select(elem => elem.c)).Select(s => new string(s.ToArray())))
                            folder?.Children.Add(child);
                    }
                }
                // The buffering flags are set again before every `Next`, so each following batch
                // uses `readCounter` rows.
                dataSet.bufferRead = true;
                dataSet.bufferReadCounter = readCounter;
                await dataSet.Next();
            }

            if (folder != null)
            {
                if (Callback != null)
                {
                    _message = "NGR$:" + JsonSerializer.Serialize(folder);
                    Callback(ref _message);
                }
                folders.Add(folder);
            }

            return folders;
        }

        /// <summary>
        /// Returns a ReportDefinitions holding at most one definition, taken from the row whose key
        /// is `rootFolder` followed by the marker.
        /// </summary>
        public async Task<ReportDefinitions> GetReportDefinitionsAsync(string rootFolder)
        {
            var reports = new ReportDefinitions();
            reports.reportDefinition = new List<ReportDefinition>();
            reports.reportFont = new List<ReportFont>();
            var report = new ReportDefinition();

            var dataSet = new GarpDataSet();

            dataSet = await GarpTable.InitTableAsync(_socket, a.ho.쟓읺(), new List<string> { a.ho.쟄잴(), a.ho.쟄쟔(), a.ho.쟄쟙(), a.ho.쟍잰(), a.ho.쟍쟛(), a.ho.쟍잹(), a.ho.쟍쟐(), a.ho.쟍잃(), a.ho.쟍잠(), a.ho.쟍잷(), a.ho.쟍쟇(), a.ho.쟍쟷(), a.ho.쟍장(), a.ho.쟙쟶(), a.ho.쟍쟆(), a.ho.쟫잳(), a.ho.쟫잻(), a.ho.쟫잊(), a.ho.쟫인(), a.ho.쟫잌(), a.ho.쟍쟞(), a.ho.쟍잺(), a.ho.쟍쟅(), a.ho.쟍쟘(), a.ho.쟍일(), a.ho.쟍잂(), a.ho.쟍잙() }).ConfigureAwait(false);

            try
            {
                // When no row has that key, the lists stay empty and `PageFormat` is left unset.
                if (await dataSet.Find(rootFolder + a.ho.쟄쟉()))
                {
                    // The page format is the first four characters of the `a.ho.쟄쟙()` field,
                    // trimmed. A shorter value throws and is swallowed by the empty catch, so
                    // nothing is added.
                    reports.PageFormat = dataSet.GetFieldByName(a.ho.쟄쟙()).Value().Substring(0, 4).Trim();

                    report.KD5 = dataSet.GetFieldByName(a.ho.쟍잃()).Value().Trim();
                    reports.reportDefinition.Add(report);

                    if (Callback != null)
                    {
                        // Only the `KD5` string is serialized, not the whole definition.
                        _message = "IND$:" + JsonSerializer.Serialize(report.KD5);
                        Callback(ref _message);
                    }
                }
            }
            catch (Exception)
            {
            }

            return reports;
        }

        /// <summary>
        /// Passes every argument on to `GetReportDefinitionsBufferedAsync` and returns its result
        /// unchanged.
        /// </summary>
        public async Task<ReportDefinitions> GetReportDefinitionsAsync(string rootFolder, int readCounter, string reportFormat)
        {
            var reports = new ReportDefinitions();
            reports = await GetReportDefinitionsBufferedAsync(rootFolder, readCounter, reportFormat);
            return reports;
        }
    }
}
