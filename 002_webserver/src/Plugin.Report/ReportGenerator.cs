using System.Net.Http.Json;
using System.Text.Json;
using ZalvoTroShared;
using GarpFramework;

namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        public async Task<List<ReportGroup>> GetFolders(string rootFolder)
        {
            var folders = new List<ReportGroup>();
            var folder = new ReportGroup();
            int idx;
            var currentPath = string.Empty;
            var reportCounter = 3;

            idx = 2;
            if (rootFolder.StartsWith(Environment.Ksc()))
            {
                reportCounter = 2;
                idx = 3;
            }

            var f = new GarpDataSet();

            f = await GarpTable.InitTableAsync(dbConnectionConfig, TcContent.Ksc(), new List<string> { TcContent.Kse(), TcContent.Kcd(), TcContent.Kdh(), TcContent.KsdPub(), TcContent.Ksg(), TcContent.Kma(), TcContent.Kg2(), TcContent.Kdd(), TcContent.Knc(), TcContent.Kdi(), TcContent.Ksh(), TcContent.Kdb(), TcContent.Kdl(), TcContent.Kmr(), TcContent.Kdf(), TcContent.Krd(), TcContent.Kre(), TcContent.Krc(), TcContent.Krf(), TcContent.Kra(), TcContent.Kdg(), TcContent.Kne(), TcContent.Kcc(), TcContent.Kcb(), TcContent.Kde(), TcContent.Kd3(), TcContent.Kdj() });
            f.SetRange(rootFolder ?? Utils.zerostr, rootFolder + Utils.maxstr);

            await f.First();

            while (!f.Eof)
            {
                if (f.GetFieldByName(TcContent.Kse()).Value().EndsWith(TcContent.Mj()))
                {
                    if (folder != null)
                    {
                        if (LogStream != null)
                        {
                            LogString = $"{TcConsts.InternalGrp}" + JsonSerializer.Serialize(folder);
                            LogStream(ref LogString);
                        }
                        folders.Add(folder);
                    }

                    folder = new ReportGroup()
                    {
                        ParentId = rootFolder,
                        NodeId = f.GetFieldByName(TcContent.Kse()).Value().Replace(TcContent.Mj(), Utils.zerostr),
                        Id = f.GetFieldByName(TcContent.Kse()).Value().Replace(TcContent.KatName(), Utils.zerostr).Replace(TcContent.KatId(), Utils.zerostr).Replace(TcContent.Mj(), Utils.zerostr).Substring(idx),
                        Name = f.GetFieldByName(TcContent.Kcd()).Value(),
                    };
                }
                else
                {
                    foreach (var child in (f.GetFieldByName(TcContent.Kcd()).Value() + f.GetFieldByName(TcContent.Kdh()).Value()).Select((c, i) => new { c, i }).GroupBy(g => g.i / reportCounter).Select(group => group.Select(elem => elem.c)).Select(s => new string(s.ToArray())))
                        folder.Children.Add(child);
                }
                await f.Next();
            }

            if (folder != null)
            {
                if (LogStream != null)
                {
                    LogString = $"{TcConsts.InternalGrp}" + JsonSerializer.Serialize(folder);
                    LogStream(ref LogString);
                }
                folders.Add(folder);
            }

            return folders;
        }

        public async Task<List<ReportGroup>> GetFoldersBufferedAsync(string rootFolder, int readCounter)
        {
            var folders = new List<ReportGroup>();
            var folder = new ReportGroup();
            int idx;
            var currentPath = string.Empty;
            var reportCounter = 3;

            idx = 2;
            if (rootFolder.StartsWith(Environment.Ksc()))
            {
                reportCounter = 2;
                idx = 3;
            }

            var f = new GarpDataSet();

            f = await GarpTable.InitTableAsync(dbConnectionConfig, TcContent.Ksc(), new List<string> { TcContent.Kse(), TcContent.Kcd(), TcContent.Kdh(), TcContent.KsdPub(), TcContent.Ksg(), TcContent.Kma(), TcContent.Kg2(), TcContent.Kdd(), TcContent.Knc(), TcContent.Kdi(), TcContent.Ksh(), TcContent.Kdb(), TcContent.Kdl(), TcContent.Kmr(), TcContent.Kdf(), TcContent.Krd(), TcContent.Kre(), TcContent.Krc(), TcContent.Krf(), TcContent.Kra(), TcContent.Kdg(), TcContent.Kne(), TcContent.Kcc(), TcContent.Kcb(), TcContent.Kde(), TcContent.Kd3(), TcContent.Kdj() });
            f.SetRange(rootFolder ?? Utils.zerostr, rootFolder + Utils.maxstr);
            f.bufferRead = true;
            f.bufferReadCounter = 1;

            await f.First();

            while (!f.Eof)
            {
                foreach (Dictionary<string, string> fr in f.bufferTable)
                {
                    if (fr[TcContent.Kse()].EndsWith(TcContent.Mj()))
                    {
                        if (folder != null)
                        {
                            if (LogStream != null)
                            {
                                LogString = $"{TcConsts.InternalGrp}" + JsonSerializer.Serialize(folder);
                                LogStream(ref LogString);
                            }
                            folders.Add(folder);
                        }

                        folder = new ReportGroup()
                        {
                            ParentId = rootFolder,
                            NodeId = fr[TcContent.Kse()].Replace(TcContent.Mj(), Utils.zerostr),
                            Id = fr[TcContent.Kse()].Replace(TcContent.KatName(), Utils.zerostr).Replace(TcContent.KatId(), Utils.zerostr).Replace(TcContent.Mj(), Utils.zerostr).Substring(idx),
                            Name = fr[TcContent.Kcd()],
                        };
                    }
                    else
                    {
                        foreach (var child in (fr[TcContent.Kcd()] + fr[TcContent.Kdh()]).Select((c, i) => new { c, i }).GroupBy(g => g.i / reportCounter).Select(group => group.Select(elem => elem.c)).Select(s => new string(s.ToArray())))
                            folder.Children.Add(child);
                    }
                }
                f.bufferRead = true;
                f.bufferReadCounter = readCounter;
                await f.Next();
            }

            if (folder != null)
            {
                if (LogStream != null)
                {
                    LogString = $"{TcConsts.InternalGrp}" + JsonSerializer.Serialize(folder);
                    LogStream(ref LogString);
                }
                folders.Add(folder);
            }

            return folders;
        }

        public async Task<ReportDefinitions> GetReportDefinitionsAsync(string rootFolder)
        {
            var reports = new ReportDefinitions();
            reports.reportDefinition = new List<ReportDefinition>();
            reports.reportFont = new List<ReportFont>();
            var report = new ReportDefinition();

            var f = new GarpDataSet();

            f = await GarpTable.InitTableAsync(dbConnectionConfig, TcContent.Ksc(), new List<string> { TcContent.Kse(), TcContent.Kcd(), TcContent.Kdh(), TcContent.KsdPub(), TcContent.Ksg(), TcContent.Kma(), TcContent.Kg2(), TcContent.Kdd(), TcContent.Knc(), TcContent.Kdi(), TcContent.Ksh(), TcContent.Kdb(), TcContent.Kdl(), TcContent.Kmr(), TcContent.Kdf(), TcContent.Krd(), TcContent.Kre(), TcContent.Krc(), TcContent.Krf(), TcContent.Kra(), TcContent.Kdg(), TcContent.Kne(), TcContent.Kcc(), TcContent.Kcb(), TcContent.Kde(), TcContent.Kd3(), TcContent.Kdj() }).ConfigureAwait(false);

            try
            {
                if (await f.Find(rootFolder + TcContent.Mj()))
                {
                    reports.PageFormat = f.GetFieldByName(TcContent.Kdh()).Value().Substring(0, 4).Trim();

                    report.KD5 = f.GetFieldByName(TcContent.Kdd()).Value().Trim();
                    reports.reportDefinition.Add(report);

                    if (LogStream != null)
                    {
                        LogString = $"{TcConsts.InternalRep}" + JsonSerializer.Serialize(report.KD5);
                        LogStream(ref LogString);
                    }
                }
            }
            catch (Exception)
            {
            }

            return reports;
        }

        public async Task<ReportDefinitions> GetReportDefinitionsAsync(string rootFolder, int readCounter, string reportFormat)
        {
            var reports = new ReportDefinitions();
            reports = await GetReportDefinitionsBufferedAsync(rootFolder, readCounter, reportFormat);
            return reports;
        }
    }
}
