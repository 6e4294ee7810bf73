using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Plugin.Shared;
using zalvoTro.Report.Resources.Helper;

namespace zalvoTro.Plugins.Tests;

/// <summary>A bUnit context with the plug-in's own services on the in-memory host, and the plug-in's files in its store.</summary>
public sealed class PluginPageContext : BunitContext
{
    /// <summary>
    /// Each context gets its own plug-in client for this user, registered as a singleton so every
    /// page in the context sees that one instance; the plug-in's Registration adds its services
    /// after MudBlazor's.
    /// </summary>
    public PluginPageContext(HostFixture host, string userId)
    {
        Host = host;
        Plugin = host.Plugin(userId);
        Services.AddMudServices();
        Services.AddSingleton(Plugin);
        new global::Plugin.DrararoReport.Registration().RegisterServices(Services);
        // Loose mode answers JS calls that have no setup with a default value instead of throwing,
        // so pages render without a setup for each call.
        JSInterop.Mode = JSRuntimeMode.Loose;
        var helper = new AppHelper();
        // A constructor cannot await, so the initialisation is waited for here; PluginPath is only
        // set after it.
        helper.InitializeAndSetPath().GetAwaiter().GetResult();
        PluginPath = helper.PluginPath;
        // the plug-in's shipped language, as the host installs it (another test may have replaced it)
        Put("i18n/en-lang.json", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "package/i18n/en-lang.json")));
    }

    public HostFixture Host { get; }
    public IAppPluginService Plugin { get; }
    public string PluginPath { get; }

    /// <summary>A file under the plug-in path in the host's file store.</summary>
    public string StoreFile(string relative) => Path.Combine(Host.FileStore, PluginPath, relative);

    /// <summary>
    /// Creates the folder first, because File.WriteAllText throws when the directory is missing; an
    /// existing file is overwritten.
    /// </summary>
    public void Put(string relative, string content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(StoreFile(relative))!);
        File.WriteAllText(StoreFile(relative), content);
    }

    /// <summary>The page between MudBlazor's providers, as the host's layout has it.</summary>
    public IRenderedComponent<ContainerFragment> RenderWithProviders<T>(Action<ComponentParameterCollectionBuilder<T>>? parameters = null) where T : IComponent =>
        Render<ContainerFragment>(p => p.AddChildContent(b =>
        {
            // The providers come before the page so its popovers, dialogs and snackbars have a
            // host; each position keeps a constant sequence number.
            b.OpenComponent<MudPopoverProvider>(0);
            b.CloseComponent();
            b.OpenComponent<MudDialogProvider>(1);
            b.CloseComponent();
            b.OpenComponent<MudSnackbarProvider>(2);
            b.CloseComponent();
            b.OpenComponent<T>(3);
            b.CloseComponent();
        }));
}

/// <summary>A component that renders its child content (the page and its providers side by side).</summary>
public sealed class ContainerFragment : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// A null ChildContent renders nothing.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}
