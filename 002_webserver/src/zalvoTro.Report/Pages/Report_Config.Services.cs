using System.IO.Compression;
using System.Text.Json;

namespace zalvoTro.Report.Pages;

// What the Excel definitions import (HandleSubmitAsync) reads a browser file with.
public static class ReportConfigServiceExtensions
{
    // the browser file's stream read into memory (ClosedXML reads synchronously and seeks)
    public static async Task<MemoryStream> ReadAllBytesAsync(this Stream stream)
    {
        // CopyToAsync leaves the position at the end, so it is reset to 0 so the reader starts at
        // the first byte. The caller owns and disposes the returned stream.
        var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        memory.Position = 0;
        return memory;
    }
}

// Packages of the Excel designer the session handlers name: a Brotli/base64 payload reader; the rest do nothing here.
internal static class PackageEngine
{
    public static object Create(string name) => name;

    /// <summary>
    /// Convert.FromBase64String throws FormatException on non-base64 input, and
    /// HandleInsertVariablesAsync relies on that to return its input unchanged.
    /// </summary>
    public static Task<Stream> BrotliBase64ToStreamAsync(string data)
        => Task.FromResult<Stream>(new BrotliStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress));

    public static Task GenerationExcelTemplate(string apiUrl) => Task.CompletedTask;
}

// The title ticker of the upload progress (Start/End).
internal sealed class TitleService
{
    private List<string> titles = new();
    private bool running;

    public void Start(List<string> values) { titles = values; running = true; }

    /// <summary>
    /// Waits the given milliseconds while running and completes at once after Stop.
    /// </summary>
    public Task StartTask(int delay, object? state) => running ? Task.Delay(delay) : Task.CompletedTask;

    public void Stop() => running = false;
}
