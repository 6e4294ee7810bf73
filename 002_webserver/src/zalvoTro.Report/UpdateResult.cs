/*
 * Holds the outcome of an update check: version and release details when it worked, or an error
 * that marks it failed.
 */
namespace zalvoTro.Report;

public class UpdateResult
{
    public bool IsUpdateAvailable { get; set; }
    public Version? CurrentVersion { get; set; }
    public Version? LatestVersion { get; set; }
    public string? DownloadUrl { get; set; }
    public string? ReleaseNotes { get; set; }
    public bool Mandatory { get; set; }

    public string? Error { get; set; }
    /// <summary>
    /// A result with no error counts as successful, even when no update is available.
    /// </summary>
    public bool Success => Error == null;

    /// <summary>
    /// Other fields keep their defaults, so IsUpdateAvailable is false and both versions are null.
    /// </summary>
    public static UpdateResult Failed(string error)
    {
        return new UpdateResult { Error = error };
    }
}
