// Stand-in for the ERP add-on host's contract library (namespace Plugin.Shared).
// Holds only the types and members that the plug-ins call; the real host ships its own.
using Microsoft.Extensions.DependencyInjection;

namespace Plugin.Shared
{
    /// <summary>A plug-in: the host creates it, asks for its menu entries and lets it register services.</summary>
    public interface IPlugin
    {
        List<INavMenuItem> NavMenuItems { get; }

        void RegisterServices(IServiceCollection services);
    }

    /// <summary>One entry of the host's navigation menu.</summary>
    public interface INavMenuItem
    {
        public enum NavParent
        {
            Others,
            Tools
        }

        NavParent Parent { get; set; }
        string Label { get; set; }
        string Icon { get; set; }
        string Page { get; set; }
    }

    public class NavMenuItem : INavMenuItem
    {
        public INavMenuItem.NavParent Parent { get; set; }
        public string Label { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string Page { get; set; } = string.Empty;
    }

    /// <summary>What the host hands a plug-in: its API client and the signed-in user's company and id.</summary>
    public interface IAppPluginService
    {
        HttpClient ApiHttpClient { get; }
        string CompanyId { get; }
        string UserId { get; }
    }

    public class SessionDto
    {
        public string SessionId { get; set; } = string.Empty;
        public string? NasMapping { get; set; }
        public string? EndPoint { get; set; }
        public string? TargetLanguage { get; set; }
    }

    public class InfoDto
    {
        public LicenseDto License { get; set; } = new();
    }

    public class LicenseDto
    {
        public string Number { get; set; } = string.Empty;
        public int MaxUsers { get; set; }
    }

    public class UserDto
    {
        public string LanguageCode1 { get; set; } = string.Empty;
        public bool? IsAdmin { get; set; }
    }
}
