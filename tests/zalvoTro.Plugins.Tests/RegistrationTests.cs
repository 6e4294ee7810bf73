using Host;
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

        var report = Assert.Single(menu.Items, i => i.Parent == INavMenuItem.NavParent.Tools);
        var pcd = Assert.Single(menu.Items, i => i.Parent == INavMenuItem.NavParent.Others);
        foreach (var item in new[] { report, pcd })
        {
            Assert.False(string.IsNullOrWhiteSpace(item.Label));
            Assert.StartsWith("<", item.Icon);
            Assert.False(string.IsNullOrWhiteSpace(item.Page));
        }

        using var provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        using var scope = provider.CreateScope();
        foreach (var descriptor in services.Where(d => d.ServiceType.Assembly == PluginLoader.PluginAssembly))
            Assert.NotNull(scope.ServiceProvider.GetRequiredService(descriptor.ServiceType));
    }
}
