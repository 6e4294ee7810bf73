/*
 * Caches the company info record, fetched from /api/v1/info/{CompanyId} through the plugin's HTTP
 * client, so callers share one InfoDto. GetInfoAsync returns the cache without waiting once it is
 * loaded. Otherwise it waits on a one-slot semaphore and checks again, so concurrent first callers
 * trigger one request. RefreshInfoAsync always refetches under the same gate. OnChange lets
 * subscribers react when NotifyStateChanged is called.
 */
using Plugin.Shared;
using System.Net.Http.Json;

namespace zalvoTro.Report.Services
{
    public class AppStateService
    {
        private readonly IAppPluginService _appPluginService;
        private InfoDto? _info;
        /// <summary>
        /// Set only after a fetch returns a non-null body.
        /// </summary>
        private bool _initialized;

        // protects the first fetch
        private readonly SemaphoreSlim _gate = new(1, 1);

        public AppStateService(IAppPluginService appPluginService)
        {
            _appPluginService = appPluginService;
        }

        public async Task<InfoDto> GetInfoAsync()
        {
            // super-fast path after init
            if (_initialized && _info is not null)
                return _info;

            await _gate.WaitAsync();
            try
            {
                // double-check inside the lock
                if (_initialized && _info is not null)
                    return _info;

                // A null response throws before the assignment, leaving _info and _initialized
                // unchanged so a later call retries. The finally block still releases the gate.
                _info = await _appPluginService.ApiHttpClient
                    .GetFromJsonAsync<InfoDto>($"/api/v1/info/{_appPluginService.CompanyId}")
                    ?? throw new InvalidOperationException("Failed to load app info");

                _initialized = true;
                return _info;
            }
            finally
            {
                _gate.Release();
            }
        }

        // optional: allow others to read the cached reference
        public InfoDto? Info => _info;

        // optional: if you *want* to allow manual refresh
        public async Task RefreshInfoAsync()
        {
            await _gate.WaitAsync();
            try
            {
                _info = await _appPluginService.ApiHttpClient
                    .GetFromJsonAsync<InfoDto>($"/api/v1/info/{_appPluginService.CompanyId}")
                    ?? throw new InvalidOperationException("Failed to load app info");

                _initialized = true;
            }
            finally
            {
                _gate.Release();
            }
        }

        public bool IsInitialized => _initialized;

        public HttpClient ApiHttpClient => _appPluginService.ApiHttpClient;

        /// <summary>
        /// Trims a trailing slash, so a base address ending in "/api/" yields one ending in "/api".
        /// Returns empty when no base address is set.
        /// </summary>
        public string ApiUrl => ApiHttpClient.BaseAddress?.ToString().TrimEnd('/') ?? string.Empty;

        // The company info is the data source of the pages that call this.
        public Task LoadDataSourceAsync() => GetInfoAsync();

        public event Action? OnChange;

        /// <summary>
        /// Calls each subscriber synchronously. It does nothing when there are none.
        /// </summary>
        public void NotifyStateChanged() => OnChange?.Invoke();
    }
}
