// Stand-in for PluginServer.Core's ReportInitializerService: the report design file of a project on disk
// (T_보고서_Reports.json: node tag → nickname, json key, template, files), its files and packages.json's autostart list,
// with only the members the test-report generator and its template editor call.
using System.Text.Json;

namespace PluginServer.Core.Component
{
    /// <summary>One node of the report design file.</summary>
    public class ReportJsonRow
    {
        public string Nickname { get; set; } = string.Empty;
        public string JsonKey { get; set; } = "template";
        public string? Template { get; set; }
        public string[] Files { get; set; } = [];
    }

    /// <summary>A file or folder of a report folder.</summary>
    public class ReportEntry(string template, bool isChecked)
    {
        public string Template { get; set; } = template;
        public bool IsChecked { get; set; } = isChecked;
        public string? Title { get; set; }
    }

    /// <summary>A node with its code file and the project files that belong to it (relative paths).</summary>
    public record ReportSpec(string NodeTag, string CodeFileName, string JsonKey, string Nickname, string[] Files, bool NeedsPythonGuard);

    /// <summary>A project file that may be a code file's original: name similarity (0..1), whether it is already one, size,
    /// extension rank.</summary>
    public record FilenameCandidate(string Path, double Score, bool Exists, long SizeBytes, int Rank);

    public static class ReportInitializerService
    {
        public const string ReportsFile = "T_보고서_Reports.json";
        public const string PackagesFile = "packages.json";
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly string[] ExtensionOrder = [".py", ".js", ".jsx", ".tsx", ".json", ".md", ".txt", ".cs"];

        /// <summary>The open project's folder (set by the provider context).</summary>
        public static string ProjectPath { get; set; } = string.Empty;

        public static Dictionary<string, ReportJsonRow> ReportJson { get; private set; } = [];

        /// <summary>Reads the project's report design file (again when forced, else once).</summary>
        public static void Initialize(bool force = false)
        {
            if (ReportJson.Count > 0 && !force)
                return;
            var file = Path.Combine(ProjectPath, ReportsFile);
            ReportJson = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, ReportJsonRow>>(File.ReadAllText(file), Json) ?? [] : [];
        }

        /// <summary>The files and folders of a folder of the project, each with its title (a file's first "# " line).</summary>
        public static Task<IEnumerable<ReportEntry>> GetFolderListAsync(string folder)
        {
            var path = Path.Combine(ProjectPath, folder);
            if (!Directory.Exists(path))
                return Task.FromResult(Enumerable.Empty<ReportEntry>());
            return Task.FromResult<IEnumerable<ReportEntry>>(Directory.GetFileSystemEntries(path).Order().Select(p => new ReportEntry(Path.GetFileName(p), false)
            {
                Title = File.Exists(p) ? File.ReadLines(p).FirstOrDefault(l => l.StartsWith("# "))?[2..].Trim() : null
            }).ToList());
        }

        public static string NormalizeRelative(string path)
        {
            var p = path.Replace('\\', '/');
            while (p.StartsWith("./"))
                p = p[2..];
            return p.TrimStart('/');
        }

        /// <summary>The file a node's template names, inside the node's folder.</summary>
        public static string? HtmlPathFromTemplateSegment(string nodeTag, string template) =>
            string.IsNullOrWhiteSpace(template) ? null : NormalizeRelative($"{nodeTag}/{template}");

        /// <summary>Per node, the project files that are its file (same relative path, else same file name); the main.py
        /// node gets the project's main.py files.</summary>
        public static Dictionary<string, string[]> BuildCandidateReferenceFilePaths(string projectPath, string[] allFiles, Dictionary<string, string> nodeRelDict, ReportJsonRow? mainPyRow)
        {
            var relative = allFiles.Select(f => NormalizeRelative(Path.GetRelativePath(projectPath, f))).ToList();
            var result = nodeRelDict.ToDictionary(n => n.Key, n =>
                relative.Where(r => string.Equals(r, n.Value, StringComparison.OrdinalIgnoreCase)).DefaultIfEmpty()
                    .Concat(relative.Where(r => string.Equals(Path.GetFileName(r), Path.GetFileName(n.Value), StringComparison.OrdinalIgnoreCase)))
                    .OfType<string>().Distinct(StringComparer.OrdinalIgnoreCase).ToArray(), StringComparer.OrdinalIgnoreCase);
            var mainNode = ReportJson.FirstOrDefault(p => p.Value == mainPyRow).Key;
            if (mainPyRow != null && mainNode != null)
                result[mainNode] = relative.Where(r => Path.GetFileName(r).Equals("main.py", StringComparison.OrdinalIgnoreCase)).ToArray();
            return result;
        }

        /// <summary>Each node of the design file with its code file (the template's, else its first file's name) and files.</summary>
        public static IEnumerable<ReportSpec> GetSpecsFromReportsJson(string projectPath, Dictionary<string, string[]> referenceFiles) =>
            ReportJson.Select(n =>
            {
                var files = referenceFiles.TryGetValue(n.Key, out var found) && found.Length > 0 ? found : n.Value.Files.Select(NormalizeRelative).ToArray();
                var code = Path.GetFileName(n.Value.Template ?? files.FirstOrDefault() ?? n.Value.Nickname);
                return new ReportSpec(n.Key, code, n.Value.JsonKey, n.Value.Nickname, files, code.EndsWith(".py", StringComparison.OrdinalIgnoreCase));
            }).ToList();

        public static int DefaultReportJsonKeyPriority(string jsonKey) => jsonKey.ToLowerInvariant() switch { "template" => 0, "content" => 1, _ => 2 };

        /// <summary>The given project files that exist, and the project's main.py, as full paths.</summary>
        public static IEnumerable<string> OriginalFilePathsWithDefaultMainPy(string projectPath, IEnumerable<string> relativeFiles) =>
            relativeFiles.Append("main.py").Select(f => Path.GetFullPath(Path.Combine(projectPath, NormalizeRelative(f))))
                .Where(File.Exists).Distinct(StringComparer.OrdinalIgnoreCase);

        /// <summary>No hidden folder or build output on the way.</summary>
        public static bool RelativePathHasNoBlockedReportFilterSegment(string relative) =>
            !NormalizeRelative(relative).Split('/').SkipLast(1).Any(s => s.StartsWith('.') || s is "bin" or "obj" or "dist");

        public static int FilenameCandidatePriority(string? path) =>
            Array.IndexOf(ExtensionOrder, Path.GetExtension(path ?? "").ToLowerInvariant()) is var i and >= 0 ? i : ExtensionOrder.Length;

        /// <summary>Candidates whose name (without extension) matches at least half of the name to match, best first.</summary>
        public static IEnumerable<FilenameCandidate> RankFilenameCandidates(string nodeTag, string filenameToMatch, IEnumerable<string> candidates, HashSet<string?> current, Dictionary<string, long> entries) =>
            candidates.Select(c => new FilenameCandidate(c, Similarity(filenameToMatch, c), current.Contains(c), entries.GetValueOrDefault(c), FilenameCandidatePriority(c)))
                .Where(c => c.Score >= 0.5).OrderByDescending(c => c.Score);

        /// <summary>As RankFilenameCandidates, the score weighed by the extension's rank (py before js before jsx …).</summary>
        public static IEnumerable<FilenameCandidate> RankFilenameCandidatesByExtensionPriority(string nodeTag, string filenameToMatch, IEnumerable<string> candidates, HashSet<string?> current, Dictionary<string, long> entries) =>
            candidates.Select(c => new FilenameCandidate(c, Similarity(filenameToMatch, c) * (1 - FilenameCandidatePriority(c) / (2.0 * ExtensionOrder.Length)), current.Contains(c), entries.GetValueOrDefault(c), FilenameCandidatePriority(c)))
                .Where(c => c.Score >= 0.5).OrderByDescending(c => c.Score);

        // The share of the longer name that the common prefix covers, names without folder and extension.
        private static double Similarity(string a, string b)
        {
            var x = Path.GetFileNameWithoutExtension(a).ToLowerInvariant();
            var y = Path.GetFileNameWithoutExtension(b).ToLowerInvariant();
            var common = x.Zip(y).TakeWhile(p => p.First == p.Second).Count();
            return Math.Max(x.Length, y.Length) == 0 ? 0 : (double)common / Math.Max(x.Length, y.Length);
        }

        /// <summary>Gives every node of the node's code file the new nickname.</summary>
        public static List<(string NodeTag, ReportJsonRow Json)> ReplaceNicknameForNodeGroup(string nodeTag, string newNickname, string codeFileName)
        {
            var rows = ReportJson.Where(n => n.Key == nodeTag || string.Equals(Path.GetFileName(n.Value.Template ?? ""), codeFileName, StringComparison.OrdinalIgnoreCase))
                .Select(n => (n.Key, n.Value)).ToList();
            foreach (var (_, row) in rows)
                row.Nickname = newNickname;
            return rows;
        }

        /// <summary>Renames the files named after the old nickname to the new one (extension kept).</summary>
        public static void RenameMatchingFiles(string[] files, string oldNickname, string newNickname, string codeFileName)
        {
            for (var i = 0; i < files.Length; i++)
            {
                if (!File.Exists(files[i]) || !string.Equals(Path.GetFileNameWithoutExtension(files[i]), oldNickname, StringComparison.OrdinalIgnoreCase))
                    continue;
                var target = Path.Combine(Path.GetDirectoryName(files[i])!, newNickname + Path.GetExtension(files[i]));
                if (File.Exists(target))
                    continue;
                File.Move(files[i], target);
                files[i] = target;
            }
        }

        /// <summary>Writes the design file: the given nodes, the updated ones over them.</summary>
        public static void UpsertToProject(string projectPath, Dictionary<string, ReportJsonRow> reportJson, List<(string NodeTag, ReportJsonRow Json)>? updated)
        {
            foreach (var (nodeTag, json) in updated ?? [])
                reportJson[nodeTag] = json;
            File.WriteAllText(Path.Combine(projectPath, ReportsFile), JsonSerializer.Serialize(reportJson, Json));
        }

        /// <summary>packages.json's autostart: the given project files that exist and are not template files.</summary>
        public static void UpdateAutoStartFromReportsJson(string projectPath, IEnumerable<string> relativeFiles, Func<string, bool> isTemplateFile)
        {
            var files = relativeFiles.Select(NormalizeRelative).Where(f => File.Exists(Path.Combine(projectPath, f)) && !isTemplateFile(f))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            File.WriteAllText(Path.Combine(projectPath, PackagesFile), JsonSerializer.Serialize(new { autostart = files }, Json));
        }

        public static List<string> GetAutostartFilesForProject(string projectPath)
        {
            var file = Path.Combine(projectPath, PackagesFile);
            if (!File.Exists(file))
                return [];
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            return doc.RootElement.TryGetProperty("autostart", out var list)
                ? list.EnumerateArray().Select(f => Path.GetFullPath(Path.Combine(projectPath, f.GetString() ?? ""))).Where(File.Exists).ToList() : [];
        }

        /// <summary>Renames one file and puts its new path into the design file's nodes and the autostart list.</summary>
        public static void RenameSingleFileAndUpdateReports(string projectPath, string oldPath, string newFileName, List<string>? autoStart)
        {
            var oldFull = Path.GetFullPath(Path.Combine(projectPath, oldPath));
            var newFull = Path.Combine(Path.GetDirectoryName(oldFull)!, Path.GetFileName(newFileName));
            if (!File.Exists(oldFull) || File.Exists(newFull))
                return;
            File.Move(oldFull, newFull);
            var oldRelative = NormalizeRelative(Path.GetRelativePath(projectPath, oldFull));
            var newRelative = NormalizeRelative(Path.GetRelativePath(projectPath, newFull));
            foreach (var row in ReportJson.Values)
                row.Files = row.Files.Select(f => string.Equals(NormalizeRelative(f), oldRelative, StringComparison.OrdinalIgnoreCase) ? newRelative : f).ToArray();
            if (autoStart?.FindIndex(f => string.Equals(f, oldFull, StringComparison.OrdinalIgnoreCase)) is >= 0 and var i)
                autoStart[i] = newFull;
            UpsertToProject(projectPath, ReportJson, null);
        }
    }
}
