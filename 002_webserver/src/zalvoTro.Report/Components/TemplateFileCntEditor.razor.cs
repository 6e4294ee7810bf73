using System.Text.Json;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Plugins.Contracts;
using Plugins.Shared;
using Plugins.Shared.Contracts.Components;
using PluginServer.Core.Component;
using PluginServer.Core.Providers.Toast;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Components;

/// <summary>
/// Reports.json 파일 내용을 보고 편집하는 컴포넌트의 코드 비하인드입니다.
/// json, md, jsx(TSX혼합), cs, mjs, py 파일을 하나의 표로 병합해 파일별 '파일 목록(상대 경로)'을 nickname 그룹으로 묶어 보여주고,
/// 설계서(`T_보고서_Reports.json`)에 없는 파일은 autostart 설계서를 참고해 자동으로 보완/생성합니다.
/// - nickname / jsonKey / jsonValues 변경 시: 설계서 + 코드 파일명(`main` → nickname)에 일괄 반영
/// - 파일 옆 rename 아이콘: 실제 개별 파일명 변경
/// - '실행/보류' 표시 OFF: '파일 보기/숨기기(숨김 불가 건은 업다운 비활성화)' 수행 후 설계서에 저장
/// - 'Labels' 행: is_visible true인 Label 좌표에 등록된 원본 파일 중 설계서에 없는 것을 자동 등록
/// - 'Rows' 행 '+' 버튼: 해당 행의 첫 Label을 '연관 원본 파일(original_file)'로 하는 새 행을 설계서에 추가 + 재시작
/// - 저장 시 'TS(TypeScript)' Desc 삭제(삭제 파일 제외) 및 'py' → 'PY' 변환
/// - 'main.md' 자동 보완은 reports.main_md_auto_create_enabled / reports.main_md_auto_create_force_overwrite 로 on/off
/// </summary>
// Structural types for the merged report table
internal sealed record ReportRow(string NodeTag, string CodeFileName, string JsonKey, string Nickname, string[] Files, string? OriginalFile = null);
/// <summary>
/// Rows that share one code file name. CodeFileName is taken from the first row and is empty when
/// there are no rows.
/// </summary>
internal sealed record NicknameGroup(string Nickname, string? OriginalFile, List<ReportRow> Rows)
{
    public string CodeFileName => Rows.FirstOrDefault()?.CodeFileName ?? "";
    /// <summary>
    /// Files ["b.md","A.md"] and ["a.md",""] give "A.md, b.md". Blanks are dropped, the first case
    /// variant seen is kept, and the list is sorted ignoring case.
    /// </summary>
    public string DisplayFiles => string.Join(", ", Rows.SelectMany(r => r.Files).Where(f => !string.IsNullOrWhiteSpace(f)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
}

public partial class TemplateFileCntEditor : ComponentBase, Plugins.Shared.Contracts.Components.ITemplateFileCntEditor
{
    [Inject] public IDialogService DialogService { get; set; } = default!;
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = default!;

    protected Dictionary<string, ReportJsonRow> ReportJson => ReportInitializerService.ReportJson;
    internal List<NicknameGroup> NicknameGroups { get; set; } = [];

    #region 편집 UI용 요소 정의
    // 'Files' (Desc) 값 편집을 위한 추가 상태 변수
    protected List<string> autoStartFiles = new();
    #endregion

    /// <summary>
    /// Initialize runs on every parameter set, not only once. OnInitialized runs before the first
    /// call.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        ReportInitializerService.Initialize();
    }

    /// <summary>
    /// Files with the Hidden attribute are left out. File.GetAttributes throws for a path that does
    /// not exist, so every AutoStart entry must exist on disk.
    /// </summary>
    protected override void OnInitialized()
    {
        // Files 관련 변수 초기화 (packages.json의 숨김 필드 제거로 일부 이월)
        autoStartFiles = ProviderContext.AutoStart?.Where(f => !File.GetAttributes(f).HasFlag(FileAttributes.Hidden)).ToList() ?? new();
    }

    #region 반영 가능 파일 + Files 기반 노드 병합 (json / md / txt / cs / pdf) (jsx 는 혼합(TSX)이면 TSX, 아니면 js 코드 파일명으로 매칭)
    /// <summary>
    /// 편집 가능한 파일(.json, .md, .txt, .cs, .pdf, jsx를 반보고서 내용만 담고 있으면 메인 js 코드 그대로, TSX(React) 혼합이면 TSX 코드)를
    /// nickname 단위로 묶인 표([NicknameGroup])로 병합합니다.
    /// - 파일 후보: Files(파일 목록 상대 경로), Files 비었으면 아직 없는 파일 후보는 template(경로)에서 한 번만 추가
    /// - main.py는 원본 자체를 변경하지 않으며 설계서 키값만 편집 (임시로 .py 변환 시도하지 않음)
    /// - 제외: .pdf(빌트인), .tsh, pagination.jsx(main.js), cs, 가족 js, 보고서가 아닌 기존 js(기본보고서.js 등)
    /// - .jsx 처리 규칙: 보고서 base 내용(main.js / 양식(json) 내용)만 담겨 있고 TSX(React) 소스가 포함되지 않았다면 코드 파일명을 main.js 로 취급,
    ///   TSX 소스가 혼합되어 있다면 코드 파일명을 파일명 그대로의 .jsx 로 취급
    /// - 코드 파일명(jsx → main.js / TSX, py → main.py, json → 양식)으로 nickname별 그룹화, 각 그룹은 JSON 사전 순
    /// - nickname: 경로/파일명에서 T_보고서_N 접두사를 제외한 쉬운 이름(확장자 포함) (Plugins.Shared.Components.StringExtensions)
    /// - main.py가 T_보고서_N/src/main.py(폴더명 prefix)라면 T_보고서_N/main.py로 보정해 저장(원본 파일은 물리적으로 이동)
    /// </summary>
    private static string[] GetCandidatePathsForExistingRow(string nodeTag, ReportJsonRow? row)
    {
        // Blank entries are dropped and paths normalized. The template adds at most one path, and
        // only when Files yields nothing. Duplicates that differ only in case keep their first
        // occurrence.
        var files = (row?.Files ?? Array.Empty<string>())
            .Where(f => !string.IsNullOrWhiteSpace(f))
            .Select(ReportInitializerService.NormalizeRelative)
            .ToList();

        if (files.Count == 0 && row?.Template != null)
        {
            var rel = ReportInitializerService.HtmlPathFromTemplateSegment(nodeTag, row.Template);
            if (!string.IsNullOrWhiteSpace(rel))
            {
                files.Add(ReportInitializerService.NormalizeRelative(rel));
            }
        }

        return files.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
    }

    /// <summary>
    /// 대표 경로용: 기존 노드도 Files가 비었을 때만 template을 한 번 읽어 경로 후보를 만든다.
    /// </summary>
    /// <returns>코드 파일명을 키로 하는 그룹 목록 (대표 행은 각 그룹의 같은 (nickname, jsonKey) 행 중 Files가 가장 많은 행)</returns>
    private List<NicknameGroup> BuildNicknameGroups()
    {
        var nodeRelDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // nodeRelDict ignores case, so for node tags that differ only in case, the one later in
        // nickname order wins. Only each node's first candidate is stored.
        foreach (var (nodeTag, row) in ReportJson.OrderBy(l => l.Value.Nickname, StringComparer.OrdinalIgnoreCase))
        {
            var candidates = GetCandidatePathsForExistingRow(nodeTag, row);
            if (candidates.Length > 0)
            {
                nodeRelDict[nodeTag] = candidates[0];
            }
        }

        // With no project folder nothing is scanned. Otherwise every file below it is listed
        // recursively.
        var allFiles = Directory.Exists(CurrentProjectPath) ? Directory.GetFiles(CurrentProjectPath, "*.*", SearchOption.AllDirectories) : Array.Empty<string>();
        ReportJsonRow? GetMainPyRow() => ReportJson.FirstOrDefault(p => string.Equals(p.Value.Nickname, AppStrings.CodeMainPy, StringComparison.OrdinalIgnoreCase)
            && string.Equals(p.Value.JsonKey, "template", StringComparison.OrdinalIgnoreCase)).Value;
        var refFiles = ReportInitializerService.BuildCandidateReferenceFilePaths(CurrentProjectPath, allFiles, nodeRelDict, GetMainPyRow());
        // Per "nickname|jsonKey" key (for example "main|template"), the spec with the most files
        // wins, and ties go to NeedsPythonGuard. The winners are then grouped by code file name,
        // groups are sorted by name, and rows by JsonKey.
        var rows = ReportInitializerService.GetSpecsFromReportsJson(CurrentProjectPath, refFiles)
            .GroupBy(spec => spec.Nickname + "|" + spec.JsonKey, StringComparer.OrdinalIgnoreCase)
            .Select(g => g.OrderByDescending(spec => spec.Files.Length).ThenByDescending(spec => spec.NeedsPythonGuard ? 1 : 0).First())
            .GroupBy(spec => spec.CodeFileName, StringComparer.OrdinalIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g => new NicknameGroup(g.First().Nickname, null,
                [.. g.Select(spec => new ReportRow(spec.NodeTag, spec.CodeFileName, spec.JsonKey, spec.Nickname, spec.Files))
                     .OrderBy(r => r.JsonKey, StringComparer.OrdinalIgnoreCase)]))
            .ToList();
        // Each code file name is already unique among rows, so g.First() is its only group. Its
        // representative row is chosen by DefaultReportJsonKeyPriority, then by key. For example,
        // code "main.py" with tag "T_보고서_1" and Files[0] "x/sales.py" gives "sales". With no
        // files, or a tag without that prefix, it gives "main".
        var codeNicknameMap = rows.GroupBy(g => g.CodeFileName, StringComparer.OrdinalIgnoreCase)
            .Select(g => new
            {
                CodeFileName = g.Key,
                Row = g.First().Rows.OrderBy(r => ReportInitializerService.DefaultReportJsonKeyPriority(r.JsonKey)).ThenBy(r => r.JsonKey, StringComparer.OrdinalIgnoreCase).First()
            })
            .Select(x => new
            {
                x.CodeFileName,
                Nickname = (x.Row.Files.Length == 0 || !x.Row.NodeTag.StartsWith("T_보고서_")) ? System.IO.Path.GetFileNameWithoutExtension(x.CodeFileName)
                    : Path.GetFileNameWithoutExtension(Path.GetFileName(x.Row.Files[0]))
            })
            .ToDictionary(x => x.CodeFileName, x => x.Nickname, StringComparer.OrdinalIgnoreCase);
        // ToDictionary throws when two files share a relative path ignoring case. That is why
        // every path is normalized to '/' form first.
        var originalFiles = ReportInitializerService.OriginalFilePathsWithDefaultMainPy(CurrentProjectPath, rows.SelectMany(g => g.Rows).SelectMany(r => r.Files)).ToArray();
        var entries = originalFiles.Select(p => (Relative: ReportInitializerService.NormalizeRelative(Path.GetRelativePath(CurrentProjectPath, p)), Size: new FileInfo(p).Length))
            .ToDictionary(x => x.Relative, x => x.Size, StringComparer.OrdinalIgnoreCase);
        // Returns at most 20 relative paths for one code file. Paths whose first folder is one of
        // the listed tool or cache folders are skipped, as are paths with a blocked filter
        // segment.
        IReadOnlyList<string> candidatesFor(string codeFileName, string currentNickname)
        {
            var simple = System.IO.Path.GetFileName(codeFileName);
            // codeFileName is always a key, since each group adds its first row's code file name.
            // A nickname may be missing, hence GetValueOrDefault below.
            var currentById = BuildOriginalFileCandidatesById(rows);

            var candidates = entries.Select(x => x.Key)
                .Where(relative => relative.Split('/')[0] is not (".git" or ".github" or "logs" or "node_modules" or "temp" or "__pycache__") && ReportInitializerService.RelativePathHasNoBlockedReportFilterSegment(relative))
                .Where(relative =>
                {
                    // 기존 원본 파일 기준: 절대 다른 코드 파일명에 매핑되지 않아야 함
                    var firstSegment = relative.Split('/')[0];
                    var segmentIdx = originalFiles.Select((path, idx) => new { Relative = ReportInitializerService.NormalizeRelative(Path.GetRelativePath(CurrentProjectPath, path)), Index = idx })
                        .FirstOrDefault(x => string.Equals(x.Relative, relative, StringComparison.OrdinalIgnoreCase))?.Index ?? -1;
                    if (segmentIdx < 0 || segmentIdx >= rows.SelectMany(x => x.Rows).SelectMany(r => r.Files).Count()) return false;
                    var segment = rows.SelectMany(x => x.Rows).SelectMany(r => r.Files).ToArray()[segmentIdx];
                    var matchedCode = rows.FirstOrDefault(g => g.Rows.Any(r => string.Equals(r.CodeFileName, segment, StringComparison.OrdinalIgnoreCase)))?.CodeFileName;
                    return matchedCode == null || string.Equals(matchedCode, codeFileName, StringComparison.OrdinalIgnoreCase);
                })
                .Where(relative => codeFileName switch
                {
                    AppStrings.CodeMainMd => relative.EndsWith(".md", StringComparison.OrdinalIgnoreCase),
                    _ => string.Equals(Path.GetFileName(relative), simple, StringComparison.OrdinalIgnoreCase)
                });
            // Candidates are ranked twice, by code file name and by nickname, and both result
            // lists are merged.
            var scored = ReportInitializerService.RankFilenameCandidates(nodeTag: "", filenameToMatch: codeFileName, candidates, currentById[codeFileName].OrderBy(ReportInitializerService.FilenameCandidatePriority).ToHashSet(StringComparer.OrdinalIgnoreCase), entries)
                .Concat(ReportInitializerService.RankFilenameCandidates(nodeTag: "", filenameToMatch: currentNickname, candidates, currentById.GetValueOrDefault(currentNickname, new HashSet<string?>()).OrderBy(ReportInitializerService.FilenameCandidatePriority).ToHashSet(StringComparer.OrdinalIgnoreCase), entries))
                .ToList();

            // 하위 확장자 우선 OR 기반 매칭: 확장자 우선순위별 파일명 유사도 최대 + 최소 50% 일치.
            // 예: py 20%, js 40%, jsx 45%, tsx 10% (존재하는 것 전부 합치면 100%) → jsx 45%는 js에 못 미쳐 제외하고 js + py 조합.
            if (scored.Count == 0)
            {
                scored = ReportInitializerService.RankFilenameCandidatesByExtensionPriority(nodeTag: "", filenameToMatch: codeFileName, candidates, currentById[codeFileName].OrderBy(ReportInitializerService.FilenameCandidatePriority).ToHashSet(StringComparer.OrdinalIgnoreCase), entries)
                    .Concat(ReportInitializerService.RankFilenameCandidatesByExtensionPriority(nodeTag: "", filenameToMatch: currentNickname, candidates, currentById.GetValueOrDefault(currentNickname, new HashSet<string?>()).OrderBy(ReportInitializerService.FilenameCandidatePriority).ToHashSet(StringComparer.OrdinalIgnoreCase), entries))
                    .ToList();
            }
            // Sorted by score, then existing files, larger size, lower rank and path. Distinct
            // keeps the best-placed copy of each path.
            return scored.OrderByDescending(x => x.Score).ThenByDescending(x => x.Exists).ThenByDescending(x => x.SizeBytes).ThenBy(x => x.Rank).ThenBy(x => x.Path, StringComparer.OrdinalIgnoreCase).Select(x => x.Path).Distinct(StringComparer.OrdinalIgnoreCase).Take(20).ToList();
        };
        var originalGroups = rows.GroupBy(g => g.CodeFileName, StringComparer.OrdinalIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g =>
            {
                var nickname = codeNicknameMap[g.Key];
                // A group whose nickname is "main" never gets an original file. Any other group
                // takes its best candidate, or null when there is none.
                var originalFile = string.Equals(nickname, "main", StringComparison.OrdinalIgnoreCase) ? null : candidatesFor(g.Key, nickname).FirstOrDefault();
                return new NicknameGroup(nickname, originalFile, g.SelectMany(x => x.Rows).ToList());
            })
            .ToList();

        return originalGroups;

        // Each group adds two keys, its code file name and its nickname, both pointing to the same
        // OriginalFile. Null values are dropped, so a key can map to an empty set.
        static Dictionary<string, HashSet<string?>> BuildOriginalFileCandidatesById(List<NicknameGroup> groups)
            => groups.SelectMany(g => new[] { new { Key = g.Rows.First().CodeFileName, Value = g.OriginalFile }, new { Key = g.Nickname, Value = g.OriginalFile } })
            .GroupBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.Select(x => x.Value).Where(x => x is not null).ToHashSet(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
    }
    #endregion

    #region 수정시 의도
    /// <summary>
    /// User 또는 자동 보완에 의해 변경된 그룹 대표(Rows[0])가 수정되면 쌍인 nickname 그룹의 모든 행까지 일괄 변경됩니다.
    /// (nickname / jsonKey / jsonValues)
    /// - nickname 변경: 설계서 + 쌍인 코드 파일 모두 새 nickname과 맞춰 파일 개별 Rename
    /// - jsonKey / jsonValues 변경: 설계서 내용만 변경
    /// 이후 "실행/보류" 바뀐 건은 "하위 파일 보기/숨기기" 수행 후 설계서에 저장
    /// </summary>
    private async Task OnNicknameChanged(ReportRow row, string newNickname)
    {
        var oldNickname = row.Nickname;
        // A change in case only, such as "Sales" to "sales", is ignored: no rename and no save.
        if (string.Equals(oldNickname, newNickname, StringComparison.OrdinalIgnoreCase)) return;

        var updatedRows = ReportInitializerService.ReplaceNicknameForNodeGroup(row.NodeTag, newNickname, row.CodeFileName);

        // Files 실제 이름 일괄 변경 (paths fix + query fallback/add fallback)
        var codeFiles = row.Files.Select(f => Path.Combine(CurrentProjectPath, f.Replace('/', System.IO.Path.DirectorySeparatorChar))).ToArray();
        ReportInitializerService.RenameMatchingFiles(codeFiles, oldNickname, newNickname, row.CodeFileName);

        // The project is saved twice: first with the rows touched by the nickname change, then
        // after Files has been rewritten below.
        await UpdateProjectAsync(updatedRows);

        NicknameGroups = BuildNicknameGroups();
        StateHasChanged();

        // 변경 이후 존재하는 파일들 상대 경로로 Files 를 갱신하여 재저장
        foreach (var (nodeTag, _) in updatedRows)
        {
            if (ReportJson.TryGetValue(nodeTag, out var json))
            {
                // Files keeps only those codeFiles that exist at this point. Paths inside the
                // project become '/'-relative; others stay absolute.
                json.Files = codeFiles.Where(File.Exists).Select(p => MakeRelativeOrAbsolute(CurrentProjectPath, p)).ToArray();
            }
        }

        await UpdateProjectAsync();
    }

    /// <summary>
    /// User 또는 자동 보완에 의해 변경된 파일을 참조하는 설계서 행이 jsonKey / jsonValues가 수정되면 쌍인 nickname 그룹의 모든 행까지 일괄 변경됩니다.
    /// "실행/보류" 바뀐 상태를 "하위 파일 보기/숨기기" 수행 후 설계서에 저장합니다.
    /// </summary>
    private async Task OnReportJsonChanged(ReportRow row)
    {
        // Nothing here is specific to the row: all of ReportJson is normalized and saved.
        await UpdateProjectAsync();
    }

    /// <summary>
    /// 저장 시 'TS(TypeScript)' Desc 삭제(삭제 파일 제외) 및 'py' → 'PY' 변환 후 설계서와 packages.json 을 저장합니다.
    /// </summary>
    private async Task UpdateProjectAsync(List<(string NodeTag, ReportJsonRow Json)>? updatedReports = null)
    {
        // 'TS(TypeScript)' Desc 삭제(삭제 파일 제외)
        foreach (var (nodeTag, json) in ReportJson)
        {
            // Only .ts and .tsx entries are checked. Entries with other extensions stay even when
            // their file is gone.
            var full = json.Files.Select(ReportInitializerService.NormalizeRelative)
                .Where(p => p.EndsWith(".ts", StringComparison.OrdinalIgnoreCase) || p.EndsWith(".tsx", StringComparison.OrdinalIgnoreCase))
                .Select(f => Path.Combine(CurrentProjectPath, f.Replace('/', Path.DirectorySeparatorChar)))
                .Select(p => new { Full = p, Exists = File.Exists(p) }).ToList();

            // When every .ts/.tsx file exists, Files is left untouched.
            if (full.All(x => x.Exists)) continue;
            json.Files = json.Files.Where(f => !full.Any(x => !x.Exists
                && x.Full == Path.Combine(CurrentProjectPath, ReportInitializerService.NormalizeRelative(f).Replace('/', Path.DirectorySeparatorChar)))).ToArray();
        }

        // 'PY(Python)' Desc를 'Files' 기반 데이터로 변경(초기 입력시 'main.py' 기본파일명은 추가하지 않음)
        foreach (var (nodeTag, json) in ReportJson)
        {
            // Path.Combine returns an absolute entry unchanged. Entries inside the project come
            // back '/'-relative, and "a/B.md" and "A/b.md" collapse into the first one.
            json.Files = json.Files
                .Select(f => Path.Combine(CurrentProjectPath, f.Replace('/', Path.DirectorySeparatorChar)))
                .Select(p => MakeRelativeOrAbsolute(CurrentProjectPath, p))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        // Files must be normalized before the upsert. AutoStart is then rebuilt from the saved
        // Files with isTemplateFile passed in, and ProviderContext is reloaded from the project.
        ReportInitializerService.UpsertToProject(CurrentProjectPath, ReportJson, updatedReports);

        // 보고서 설계서(`reports`)에 등록된 파일들(Files) 기반으로 packages.json 의 보고서 항목 연관 파일(AutoStart) 갱신
        ReportInitializerService.UpdateAutoStartFromReportsJson(CurrentProjectPath, ReportJson.Values.SelectMany(v => v.Files), isTemplateFile);
        ProviderContext.AutoStart = ReportInitializerService.GetAutostartFilesForProject(CurrentProjectPath);
    }
    #endregion

    #region 돋보기/디렉토리(폴더)/파일 아이콘들 제어
    /// <summary>
    /// rename 아이콘: 개별 파일의 물리적 이름을 변경하고 설계서 '연관 파일' 및 Files(파일 목록)를 즉시 반영합니다.
    /// - Nickname 변경과 달리 파일 한 개만 영향을 미치며 nickname(별칭)은 바꾸지 않습니다.
    /// - 폴더는 이동/이름변경을 X (파일만 대상)
    /// </summary>
    protected async Task RenameFile(string oldPath, string newFileName)
    {
        // A blank new name is ignored without any change.
        if (string.IsNullOrWhiteSpace(newFileName)) return;

        ReportInitializerService.RenameSingleFileAndUpdateReports(CurrentProjectPath, oldPath, newFileName, ProviderContext.AutoStart);
        await UpdateProjectAsync();
    }

    /// <summary>
    /// 디렉토리(폴더)를 open (폴더 아이콘)
    /// </summary>
    protected async Task OpenFolder(string dirPath)
    {
        // 경로가 올바르지 않으면 상위 폴더 찾아서 열기
        var directoryPath = Path.GetDirectoryName(dirPath);

        // 폴더
        if (Directory.Exists(dirPath))
        {
            // An existing folder opens itself. Otherwise its parent opens if that exists;
            // otherwise nothing happens. The response is only written to the console.
            await JsService.LocalFunctionExecute(new
            {
                Scope = "File",
                Method = "get",
                ApiName = "openFolder",
                Body = new { isSelect = true, path = dirPath },
                callback = new Action<object>(response => Console.WriteLine($"{response.ToString()}"))
            });
        }
        else if (!string.IsNullOrWhiteSpace(directoryPath) && Directory.Exists(directoryPath))
        {
            await JsService.LocalFunctionExecute(new
            {
                Scope = "File",
                Method = "get",
                ApiName = "openFolder",
                Body = new { isSelect = true, path = directoryPath },
                callback = new Action<object>(response => Console.WriteLine($"{response.ToString()}"))
            });
        }
    }
    #endregion
}
