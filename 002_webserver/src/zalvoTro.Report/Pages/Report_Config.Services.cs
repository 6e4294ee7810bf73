using System.IO.Compression;
using System.Text.Json;
using Plugin.Shared;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;

namespace zalvoTro.Report.Pages;

// Members of the plug-in services that the config page's fragments use and the services do not have (yet):
// extension members, so that members the services gain later take their place without a clash.
public static class ReportConfigServiceExtensions
{
    extension(AppStateService state)
    {
        public string ApiUrl => string.Empty;
        public Task LoadDataSourceAsync() => state.GetInfoAsync();
        public void NotifyStateChanged() { }
    }

    extension(AppHelper)
    {
        public static string PATH_SETTINGS => a.ho.쟓잼();
        public static string FILE_DATA => a.ho.쟓잖();
        public static string DEFAULT_DATE => "#";
    }

    extension(LocalLanguageService language)
    {
        public Task<IEnumerable<string>> TranslateAsync(IEnumerable<string> keys, string? targetLanguage = null)
            => Task.FromResult(keys.Select(key => language.Get(key) ?? key).ToList().AsEnumerable());
    }

    extension(PluginSettings.ConfigSettings config)
    {
        public string? LastModification => null;
        public List<string> DefaultWorkSheets => new();
        public HashSet<string> SelectedWorkSheet => new();
    }

    // the browser file's stream read into memory (ClosedXML reads synchronously and seeks)
    public static async Task<MemoryStream> ReadAllBytesAsync(this Stream stream)
    {
        var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        memory.Position = 0;
        return memory;
    }
}

// Packages of the Excel designer the F1 fragment names: a Brotli/base64 payload reader; the rest do nothing here.
internal static class PackageEngine
{
    public static object Create(string name) => name;

    public static Task<Stream> BrotliBase64ToStreamAsync(string data)
        => Task.FromResult<Stream>(new BrotliStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress));

    public static Task GenerationExcelTemplate(string apiUrl) => Task.CompletedTask;
}

// The title ticker of the upload progress (F1 Start/End).
internal sealed class TitleService
{
    private List<string> titles = new();
    private bool running;

    public void Start(List<string> values) { titles = values; running = true; }

    public Task StartTask(int delay, object? state) => running ? Task.Delay(delay) : Task.CompletedTask;

    public void Stop() => running = false;
}
