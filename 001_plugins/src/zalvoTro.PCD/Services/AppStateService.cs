/*
 * Caches an InfoDto for the current company, fetched as JSON from an API route built around
 * CompanyId. GetInfoAsync fetches once and then returns the cached value, while RefreshInfoAsync
 * always fetches again. Both run their fetch while holding one shared semaphore, so only one
 * request is in flight at a time.
 */
using Plugin.Shared;
using Resources;
using System.Net.Http.Json;

namespace zalvoTro.PCD.Services;

public class AppStateService
{
    private readonly IAppPluginService _appPluginService;
    private InfoDto? _info;
    private bool _isInitialized;
    private readonly SemaphoreSlim _infoLock = new(1, 1);

    public AppStateService(IAppPluginService appPluginService)
    {
        _appPluginService = appPluginService;
    }

    public async Task<InfoDto> GetInfoAsync()
    {
        if (_isInitialized && _info is not null)
            return _info;

        // The cache is checked again under the lock because another caller may have filled it
        // while this one waited.
        await _infoLock.WaitAsync();
        try
        {
            if (_isInitialized && _info is not null)
                return _info;

            // A null response throws before _info is assigned, so the previous value and
            // _isInitialized stay unchanged.
            _info = await _appPluginService.ApiHttpClient
                .GetFromJsonAsync<InfoDto>(StringTable.PluginInfoRoute() + _appPluginService.CompanyId + StringTable.PluginInfoCompanyRoute())
                   ?? throw new InvalidOperationException(StringTable.EmptyInfoMessage());

            _isInitialized = true;
            return _info;
        }
        finally
        {
            // Released in finally so that a failed request does not leave the lock held for later
            // callers.
            _infoLock.Release();
        }
    }

    public InfoDto? Info => _info;

    public async Task RefreshInfoAsync()
    {
        await _infoLock.WaitAsync();
        try
        {
            _info = await _appPluginService.ApiHttpClient
                .GetFromJsonAsync<InfoDto>(StringTable.PluginInfoRoute() + _appPluginService.CompanyId + StringTable.PluginInfoCompanyRoute())
                   ?? throw new InvalidOperationException(StringTable.EmptyInfoMessage());
            _isInitialized = true;
        }
        finally
        {
            _infoLock.Release();
        }
    }

    public bool IsInitialized => _isInitialized;
}
