using Microsoft.AspNetCore.Components;
using PluginServer.Core.Component;

namespace zalvoTro.Report.Components;

// The template editor's services and helpers.
public partial class TemplateFileCntEditor
{
    [Inject] private ProviderContext ProviderContext { get; set; } = default!;
    [Inject] private JsService JsService { get; set; } = default!;

    /// <summary>
    /// Empty string when no project is loaded. The Directory.Exists checks on this path then find
    /// nothing to scan.
    /// </summary>
    private string CurrentProjectPath => ProviderContext.ProjectInfo?.FilePath ?? string.Empty;

    // A path inside the root as a relative path with '/', any other as it is.
    private static string MakeRelativeOrAbsolute(string root, string path)
    {
        // With root C:/p, the path C:/p/a/b.md gives "a/b.md". C:/q/x.md gives "../q/x.md", which
        // starts with "..", so the path is returned unchanged. A different drive gives a rooted
        // result and is also kept unchanged.
        var relative = Path.GetRelativePath(root, path);
        return relative.StartsWith("..") || Path.IsPathRooted(relative) ? path : ReportInitializerService.NormalizeRelative(relative);
    }

    // Files of the template folder are templates, not files the project starts with.
    private static bool isTemplateFile(string relativePath) =>
        ReportInitializerService.NormalizeRelative(relativePath).StartsWith(AppStrings.TemplateFolder + "/", StringComparison.OrdinalIgnoreCase);
}
