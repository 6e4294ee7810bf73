// Host stand-in: finds each IPlugin in the plug-in assembly, creates it and lets it register its services.
using System.Reflection;
using Plugin.Shared;

namespace Host;

public record PluginMenu(List<INavMenuItem> Items);

public static class PluginLoader
{
    public static readonly Assembly PluginAssembly = typeof(Plugin.DrararoReport.Registration).Assembly;

    public static PluginMenu Load(IServiceCollection services)
    {
        var items = new List<INavMenuItem>();
        foreach (var type in PluginAssembly.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract))
        {
            var plugin = (IPlugin)Activator.CreateInstance(type)!;
            plugin.RegisterServices(services);
            items.AddRange(plugin.NavMenuItems);
        }
        return new PluginMenu(items);
    }
}

/// <summary>What the host hands each plug-in: a client of the host API and the signed-in user.</summary>
public class HostPluginService(IConfiguration configuration) : IAppPluginService
{
    public HttpClient ApiHttpClient { get; } = new() { BaseAddress = new Uri(configuration["ApiBaseUrl"] ?? "http://127.0.0.1:5080/") };
    public string CompanyId => configuration["CompanyId"] ?? "001";
    public string UserId => configuration["UserId"] ?? "ADM";
}
