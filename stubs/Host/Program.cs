// Host stand-in: a small Blazor Server app that loads the plug-ins the way the ERP add-on host does,
// and serves the host API that they call (company info, plug-in file store, sessions, users).
using Host;
using Host.Components;
using MudBlazor.Services;
using Plugin.Shared;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();
builder.Services.AddAuthentication(HostUser.Scheme).AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, HostUser>(HostUser.Scheme, null);
builder.Services.AddAuthorization();
builder.Services.AddScoped<IAppPluginService, HostPluginService>();
builder.Services.AddSingleton(PluginLoader.Load(builder.Services));

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapHostApi();
app.MapErp();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(PluginLoader.PluginAssembly);
app.Run();

public partial class Program
{
}
