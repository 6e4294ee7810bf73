// Host stand-in: the host API that the plug-ins call through IAppPluginService.ApiHttpClient.
using System.Collections.Concurrent;
using System.Reflection;
using Plugin.Shared;

namespace Host;

public static class HostApi
{
    private static readonly ConcurrentDictionary<string, SessionDto> Sessions = new();

    public static void MapHostApi(this WebApplication app)
    {
        var config = app.Configuration;
        var store = Path.GetFullPath(config["FileStore"] ?? "App_Data/files", app.Environment.ContentRootPath);

        // Unpack the plug-in package: its shipped files (package/ in the plug-in's output) go under its plug-in path, where missing.
        var plugin = PluginLoader.PluginAssembly;
        var version = plugin.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0.0";
        var package = Path.Combine(AppContext.BaseDirectory, "package");
        foreach (var file in Directory.Exists(package) ? Directory.GetFiles(package, "*", SearchOption.AllDirectories) : [])
        {
            var target = Path.Combine(store, "plugins", plugin.GetName().Name!, version, Path.GetRelativePath(package, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            if (!File.Exists(target))
                File.Copy(file, target);
        }

        app.MapGet("/api/v1/info/{companyId}", (string companyId) => new InfoDto
        {
            License = new LicenseDto { Number = config["LicenseNumber"] ?? "", MaxUsers = config.GetValue("MaxUsers", 1) }
        });

        // Sessions: the pages start one under several names and end it again.
        foreach (var route in new[] { "/api/session/start", "/api/session/create", "/api/user/session", "/api/Authentication/CreateSession" })
        {
            app.MapPost(route, () =>
            {
                var session = new SessionDto { SessionId = Guid.NewGuid().ToString("N") };
                Sessions[session.SessionId] = session;
                return session;
            }).DisableAntiforgery();
        }
        app.MapGet("/api/Session", () => Sessions.Values.ToList());
        app.MapDelete("/api/Session/{id}", (string id) => Sessions.TryRemove(id, out _) ? Results.Ok() : Results.NotFound());
        app.MapDelete("/api/session/end/{id}", (string id) => Sessions.TryRemove(id, out _) ? Results.Ok() : Results.NotFound());

        // The signed-in user: language and rights.
        app.MapGet("/api/user/{userId}", (string userId) => GetUser(config, userId));
        app.MapGet("/api/user/settings/{userId}", (string userId) => GetUser(config, userId));

        // The plug-in file store: files kept on disk under the plug-in path.
        app.MapGet("/plugins/{**path}", (string path) =>
        {
            var file = StorePath(store, "plugins/" + path);
            return file is not null && File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
        });
        app.MapPost("/plugins/{**path}", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            foreach (var upload in form.Files)
            {
                var file = StorePath(store, upload.Name);
                if (file is null)
                    return Results.BadRequest();
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                await using var stream = File.Create(file);
                await upload.CopyToAsync(stream);
            }
            return Results.Ok();
        }).DisableAntiforgery();
        app.MapDelete("/plugins/{**path}", (string path) =>
        {
            var file = StorePath(store, "plugins/" + path);
            if (file is null || !File.Exists(file))
                return Results.NotFound();
            File.Delete(file);
            return Results.Ok();
        });
    }

    private static UserDto GetUser(IConfiguration config, string userId) => new()
    {
        LanguageCode1 = config[$"Users:{userId}:Language"] ?? "en",
        IsAdmin = config.GetValue($"Users:{userId}:IsAdmin", true)
    };

    // A relative plug-in path inside the store, or null where it would leave it.
    private static string? StorePath(string store, string path)
    {
        var file = Path.GetFullPath(Path.Combine(store, path.TrimStart('/')));
        return file.StartsWith(store + Path.DirectorySeparatorChar) ? file : null;
    }
}
