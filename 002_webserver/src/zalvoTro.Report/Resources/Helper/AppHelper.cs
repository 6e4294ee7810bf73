/*
 * Reads, writes and deletes JSON Settings files for the plugin through the host's API HTTP client,
 * addressing each file by a path under PluginPath. InitializeAndSetPath builds PluginPath from the
 * assembly's title and informational version; until it runs, PluginPath keeps its field
 * initializer value. LoadConfig tries a per-user file first, falls back to a global one, and
 * records which scope it used in ScopeSettings. Failed reads come back as empty text or null,
 * while failed saves and deletes throw.
 */
using Microsoft.AspNetCore.Components;
using Plugin.Shared;
using PluginSettings;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace zalvoTro.Report.Resources.Helper;
    public class AppHelper
    {
        public static readonly string PATH_SETTINGS = a.ho.쟓잼();
        public static readonly string FILE_DATA = a.ho.쟓잖();
        public const string DEFAULT_DATE = "#";
        private string basePath = a.ho.쟄잔();
        public string PluginPath = a.ho.잿();
        public string ScopeSettings = a.ho.쟊잻();
        public bool ScopeSettingsNewUser = false;
        public PackageInfo packageInfo = new PackageInfo();
        /// <summary>
        /// Returns a Settings instance even when neither file loads, falling back to a new default
        /// Settings. It also overwrites ScopeSettings, so callers can read that field afterwards to
        /// see which scope was used.
        /// </summary>
        public async Task<Settings?> LoadConfig(IAppPluginService appPluginService, string userId)
        {
            Settings settingsToReturn = new Settings();
            // The per-user file name is built the same way in SaveConfig and DeleteUserConfig. All
            // three must stay in step, or saved user settings won't be found or deleted.
            Settings? specificSettings = await LoadSettingsFile(appPluginService, a.ho.잴쟥() + userId + a.ho.읻());
            if (specificSettings is not null)
            {
                settingsToReturn = specificSettings;
                ScopeSettings = a.ho.쟊인();
            }
            else
            {
                // This uses the same call that initializes PATH_SETTINGS, which SaveConfig uses
                // for global saves.
                Settings? globalSettings = await LoadSettingsFile(appPluginService, a.ho.쟓잼());
                settingsToReturn = globalSettings ?? new Settings();
                ScopeSettings = a.ho.쟊잻();
            }
            return settingsToReturn;
        }
        /// <summary>
        /// Any failure (empty or whitespace body, unreadable JSON, any exception) becomes null, so
        /// LoadConfig simply moves on to its next source.
        /// </summary>
        private async Task<Settings?> LoadSettingsFile(IAppPluginService appPluginService, string fileName)
        {
            try
            {
                string json = await GetFile(appPluginService, fileName);
                if (string.IsNullOrWhiteSpace(json))
                    return null;
                return JsonSerializer.Deserialize<Settings>(json);
            }
            catch { return null; }
        }
        public async Task SaveConfig(IAppPluginService appPluginService, Settings settings, string userId = "")
        {
            string json = JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true });
            // An empty userId saves the global file, and any other value saves that user's file.
            string fileName = string.IsNullOrEmpty(userId) ? PATH_SETTINGS : a.ho.잴쟥() + userId + a.ho.읻();
            await SaveFile(appPluginService, json, fileName);
        }
        public async Task DeleteUserConfig(IAppPluginService appPluginService, string userId)
        {
            string fileName = a.ho.잴쟥() + userId + a.ho.읻();
            await DeleteFile(appPluginService, fileName);
        }
        public async Task InitializeAndSetPath()
        {
            var exec = Assembly.GetExecutingAssembly();
            var titleAttribute = exec.GetCustomAttributes<AssemblyTitleAttribute>().FirstOrDefault();
            var infoProductVersion = exec.GetCustomAttributes<AssemblyInformationalVersionAttribute>().FirstOrDefault();
            var rawName = titleAttribute?.Title ?? a.ho.잿();
            var rawVersion = infoProductVersion?.InformationalVersion ?? a.ho.잿();
            packageInfo = new PackageInfo() { AssemblyName = rawName, PackageVersion = rawVersion };
            // The plugin folder is basePath joined with the assembly name, a separator string and
            // the version.
            PluginPath = Path.Combine(basePath, packageInfo.AssemblyName + a.ho.쟙잖() + packageInfo.PackageVersion);
            // The work above is synchronous; this await only keeps the async signature.
            await Task.CompletedTask;
        }
        public async Task<string> GetFile(IAppPluginService appPluginService, string fileName = "Configuration/settings.json")
        {
            // Each read first passes this instance and the service to SettingsManager.Use.
            SettingsManager.Use(this, appPluginService);
            try
            {
                string _path = Path.Combine(PluginPath, fileName);
                // A missing file, a network error or a failed status all end in the catch and
                // return an empty string. Callers can't tell these apart from an empty file.
                var data = await appPluginService.ApiHttpClient.GetByteArrayAsync(_path).ConfigureAwait(true);
                return Encoding.UTF8.GetString(data);
            }
            catch { return string.Empty; }
        }
        public async Task SaveFile(IAppPluginService appPluginService, string value, string fileName = "Configuration/settings.json")
        {
            string _path = Path.Combine(PluginPath, fileName);
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(value));
            using var request = new HttpRequestMessage(HttpMethod.Post, _path);
            using var content = new MultipartFormDataContent();
            // The payload goes as one multipart part named with the full path, with the last path
            // segment as its file name.
            content.Add(new StreamContent(ms), _path, Path.GetFileName(_path));
            request.Content = content;
            (await appPluginService.ApiHttpClient.SendAsync(request)).EnsureSuccessStatusCode();
        }
        public async Task DeleteFile(IAppPluginService appPluginService, string fileName)
        {
            var response = await appPluginService.ApiHttpClient.DeleteAsync(Path.Combine(PluginPath, fileName));
            // A 404 counts as success, so deleting a file that isn't there is not an error. Any
            // other non-success status throws.
            if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                response.EnsureSuccessStatusCode();
        }
        /// <summary>
        /// Holds the name and version that InitializeAndSetPath reads from the assembly and uses to
        /// build PluginPath.
        /// </summary>
        public class PackageInfo
        {
            private string assemblyName = a.ho.잿();
            public string AssemblyName { get => assemblyName; set => assemblyName = value; }
            private string packageVersion = a.ho.잿();
            public string PackageVersion { get => packageVersion; set => packageVersion = value; }
        }
    }
