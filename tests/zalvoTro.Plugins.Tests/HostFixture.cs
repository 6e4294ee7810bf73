using Host;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Plugin.Shared;
using Xunit;

namespace zalvoTro.Plugins.Tests;

/// <summary>The host stand-in, in memory, with its file store in a fresh folder: the API the plug-ins call.</summary>
public sealed class HostFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// Created once per fixture, so every test in the host collection writes into this same folder;
    /// file names must not clash between tests.
    /// </summary>
    public string FileStore { get; } = Directory.CreateTempSubdirectory("plugin-store").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The host reads its store path from this setting, which lets the tests open the files the
        // plug-ins wrote.
        builder.UseSetting("FileStore", FileStore);
    }

    /// <summary>What the host hands a plug-in, with its API client on this in-memory host.</summary>
    public IAppPluginService Plugin(string userId = "ADM") => new TestPluginService(CreateClient(), "001", userId);

    private sealed record TestPluginService(HttpClient ApiHttpClient, string CompanyId, string UserId) : IAppPluginService;
}

[CollectionDefinition(nameof(HostCollection))]
public class HostCollection : ICollectionFixture<HostFixture>
{
}
