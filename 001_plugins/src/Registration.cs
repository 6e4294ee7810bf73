/*
 * Adds this plugin to the host by supplying one navigation entry under Others and registering the
 * services that the plugin's pages and state class use.
 */
using zalvoTro.PCD.Resources.Helper;
using zalvoTro.PCD.Resources.Language;
using zalvoTro.PCD.Services;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Shared;
using Resources;

namespace Plugin.DrararoPCD
{
    public class Registration : IPlugin
    {
        private readonly List<INavMenuItem> _navMenuItems = new()
        {
            new NavMenuItem
            {
                Parent = INavMenuItem.NavParent.Others,
                Label = StringTable.MenuLabel(),
                Icon = StringTable.MenuIcon(),
                Page = StringTable.MenuPage()
            }
        };

        public List<INavMenuItem> NavMenuItems => _navMenuItems;

        public void RegisterServices(IServiceCollection services)
        {
            services.AddSingleton<LocalLanguageService>();
            services.AddSingleton<AppHelper>();
            // Scoped, so each DI scope gets its own AppStateService, with its own cached info and
            // lock, unlike the two singletons above.
            services.AddScoped<AppStateService>();
        }
    }
}
