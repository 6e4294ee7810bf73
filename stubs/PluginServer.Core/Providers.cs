// Stand-in for PluginServer.Core's providers and Plugins.Shared's contracts: the JS bridge to the desktop "LocalBridge",
// the toast, the dialog opener and the provider context (the open project on disk), with only the members called.
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Plugins.Contracts
{
    public static class PluginConstValues
    {
        public static class AiMessageRoles
        {
            public const string System = "system";
            public const string User = "user";
        }
    }

    public class AiPromptData
    {
        public class Message
        {
            public string Role { get; set; } = string.Empty;
            public string Content { get; set; } = string.Empty;
        }
    }
}

namespace Plugins.Shared
{
    public static class StringExtensions
    {
        /// <summary>"scenario_report" → "Scenario Report".</summary>
        public static string ToTitleCase(string text) =>
            CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.Replace('_', ' ').ToLowerInvariant());
    }
}

namespace Plugins.Shared.Contracts.Components
{
    /// <summary>Marks the host's template-file editor component.</summary>
    public interface ITemplateFileCntEditor
    {
    }
}

namespace PluginServer.Core.Providers.Toast
{
    /// <summary>Shows a message in the page's snackbar.</summary>
    public class ToastProvider(IServiceProvider services)
    {
        public void Show(string title, string? message = null) =>
            services.GetRequiredService<ISnackbar>().Add(message is null ? title : $"{title}: {message}", Severity.Info);
    }
}

namespace PluginServer.Core.Providers.Dialog
{
    public static class DialogServiceExtensions
    {
        /// <summary>Opens a dialog and hands back its reference.</summary>
        public static IDialogReference Open<TComponent>(this IDialogService dialogs, string title, DialogOptions options) where TComponent : IComponent =>
            dialogs.Show<TComponent>(title, options);
    }
}

namespace PluginServer.Core.Component
{
    /// <summary>Calls the desktop "LocalBridge" through JavaScript (window.LocalBridge; the plug-in's components.js stands in
    /// for it) and hands its answer to the caller.</summary>
    public class JsService(IServiceProvider services)
    {
        private IJSRuntime js => services.GetRequiredService<IJSRuntime>();

        /// <summary>Events the desktop pushes; the stand-in bridge pushes none.</summary>
        public event Action<string>? JsEvent;

        public async Task CallLocalBridgeApi(string Source, string Method, string ApiName, object Body, Func<string, Task> Callback)
        {
            var answer = await js.InvokeAsync<string>("LocalBridge.call", Source, Method, ApiName, Body);
            await Callback(answer);
        }

        /// <summary>Runs a local function: the request's Scope, Method, ApiName and Body go to the bridge, its answer to the
        /// request's callback.</summary>
        public async Task LocalFunctionExecute(object request)
        {
            var properties = request.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(request));
            var callback = properties.GetValueOrDefault("callback") as Action<object>;
            properties.Remove("callback");
            var answer = await js.InvokeAsync<string>("LocalBridge.execute", properties);
            callback?.Invoke(answer);
        }
    }

    /// <summary>The open project: a folder on disk (setting ProjectPath, relative to the host's content root) and its values.</summary>
    public class ProjectInfo : Dictionary<string, string>
    {
        public string FilePath { get; set; } = string.Empty;

        public string? GetValueString(string key) => TryGetValue(key, out var value) ? value : null;
    }

    public class ProviderContext
    {
        public ProviderContext(IConfiguration configuration)
        {
            var path = configuration["ProjectPath"] ?? "App_Data/projects/TestReport";
            ProjectInfo = new ProjectInfo { FilePath = Path.GetFullPath(path, configuration["contentRoot"] ?? AppContext.BaseDirectory) };
            ReportInitializerService.ProjectPath = ProjectInfo.FilePath;
            AutoStart = ReportInitializerService.GetAutostartFilesForProject(ProjectInfo.FilePath);
        }

        public ProjectInfo? ProjectInfo { get; set; }

        /// <summary>The project's files that start with it (packages.json "autostart"), full paths.</summary>
        public List<string>? AutoStart { get; set; }
    }
}
