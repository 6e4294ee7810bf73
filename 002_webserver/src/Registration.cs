/*
 * Plugs the report module into the host by offering one navigation entry under Tools and adding
 * the module's services to the host's container. The language service and AppHelper are single
 * shared instances, and the rest are created once per scope.
 */
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Services;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Shared;
using MudBlazor;
using System.Collections.Generic;
using System.Text.Json;
using System.Runtime.CompilerServices;

namespace Plugin.DrararoReport
{
    public class Registration : IPlugin
    {
		private List<INavMenuItem> menuItems;

        public Registration()
        {
			menuItems = [
			new NavMenuItem
				{
					Parent = INavMenuItem.NavParent.Tools,
					Label = a.ho.잤(),
					Icon = a.ho.쟣(),
					Page = a.ho.잜()
				}
			];
        }

		/// <summary>
		/// Returns the list built in the constructor, not a copy, so any change a caller makes to
		/// it persists.
		/// </summary>
		public List<INavMenuItem> NavMenuItems => menuItems;

        public void RegisterServices(IServiceCollection services)
		{
            { services.AddSingleton<LocalLanguageService>(); }
            { services.AddSingleton<AppHelper>(); }
            { services.AddScoped<AppStateService>(); }
            { services.AddScoped<DrararoSASI.Shared.Extensions.ToastService>(); }
            { services.AddScoped<DrararoSASI.Shared.Extensions.ApiClient>(); }
            { services.AddScoped<PluginServer.Core.Component.JsService>(); }
            { services.AddScoped<PluginServer.Core.Component.ProviderContext>(); }
            { services.AddScoped<PluginServer.Core.Providers.Toast.ToastProvider>(); }
        }
    }
}
