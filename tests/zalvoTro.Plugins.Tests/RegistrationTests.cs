/*
 * Loads every plug-in through the host's PluginLoader into a fresh service collection, then checks
 * the returned menu against the route templates declared in the plug-in assembly. It adds an empty
 * IConfiguration and the host's IAppPluginService next to the loader's registrations, builds a
 * provider with validation on build, and resolves every service whose type comes from the plug-in
 * assembly inside a scope.
 */
using Host;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Shared;
using Xunit;

namespace zalvoTro.Plugins.Tests;

public class RegistrationTests
{
    [Fact]
    public void EachPluginGivesItsMenuEntryAndRegistersServicesThatResolve()
    {
        var services = new ServiceCollection();
        var menu = PluginLoader.Load(services);
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        services.AddScoped<IAppPluginService, HostPluginService>();

        // Collects each RouteAttribute template in the plug-in assembly without its leading slash
        // into a case-insensitive set, so a menu page given as /Report matches a route declared as
        // report.
        var routes = PluginLoader.PluginAssembly.GetTypes()
            .SelectMany(t => t.GetCustomAttributes(typeof(RouteAttribute), false).Cast<RouteAttribute>())
            .Select(r => r.Template.TrimStart('/'))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Exactly one entry sits under Tools and exactly one under Others; Assert.Single fails on
        // zero or on two or more.
        var report = Assert.Single(menu.Items, i => i.Parent == INavMenuItem.NavParent.Tools);
        var pcd = Assert.Single(menu.Items, i => i.Parent == INavMenuItem.NavParent.Others);
        foreach (var item in new[] { report, pcd })
        {
            Assert.False(string.IsNullOrWhiteSpace(item.Label));
            // An icon must begin with <, so it is inline markup rather than an icon name.
            Assert.StartsWith("<", item.Icon);
            Assert.Contains(item.Page.TrimStart('/'), routes);
        }

        // ValidateOnBuild makes a registration whose dependencies cannot be satisfied throw here,
        // before any service is requested.
        using var provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        using var scope = provider.CreateScope();
        // Only service types declared in the plug-in assembly are resolved; the host types added
        // above are left out of the loop.
        foreach (var descriptor in services.Where(d => d.ServiceType.Assembly == PluginLoader.PluginAssembly))
            Assert.NotNull(scope.ServiceProvider.GetRequiredService(descriptor.ServiceType));
    }
}
