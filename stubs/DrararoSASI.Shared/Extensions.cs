// Stand-in for DrararoSASI.Shared.Extensions: the toast, the JSON API client and the query builder that the picking export calls.
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Plugin.Shared;
using Plugin.Shared.Models;

namespace DrararoSASI.Shared.Extensions
{
    /// <summary>Shows a message in the page's snackbar.</summary>
    public class ToastService(IServiceProvider services)
    {
        public void ShowToast(string message, Severity severity = Severity.Normal) =>
            services.GetRequiredService<ISnackbar>().Add(message, severity);
    }

    /// <summary>JSON over the host's API client: the answer's body is the response's Data; a failed call answers with its
    /// status and body instead of throwing.</summary>
    public class ApiClient(IAppPluginService plugin)
    {
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        public Task<TResponse> GetAsync<TResponse>(string url) where TResponse : ApiResponse, new() =>
            SendAsync<TResponse>(() => plugin.ApiHttpClient.GetAsync(url));

        public Task<TResponse> PostAsync<TResponse, TPayload>(string url, TPayload payload) where TResponse : ApiResponse, new() =>
            SendAsync<TResponse>(() => plugin.ApiHttpClient.PostAsJsonAsync(url, payload, Json));

        private static async Task<TResponse> SendAsync<TResponse>(Func<Task<HttpResponseMessage>> send) where TResponse : ApiResponse, new()
        {
            try
            {
                using var response = await send();
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    return new() { ErrorMessage = $"{(int)response.StatusCode} {response.ReasonPhrase}: {body}" };
                return JsonSerializer.Deserialize<TResponse>($"{{\"isSuccess\":true,\"data\":{(body.Length > 0 ? body : "null")}}}", Json)!;
            }
            catch (Exception ex) when (ex is HttpRequestException or JsonException or TaskCanceledException)
            {
                return new() { ErrorMessage = ex.Message };
            }
        }
    }

    /// <summary>Builds the query string of a query API address from its parts.</summary>
    public class FilterService
    {
        public Task<string> FlattenPaginatedQuery(List<string> parts) =>
            Task.FromResult(string.Join("&", parts.Where(p => !string.IsNullOrWhiteSpace(p))));

        public Task<string> BuildApiUrl(string api, string query, List<string> sortedParts, string prefix)
        {
            var parts = sortedParts.Prepend(query).Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
            return Task.FromResult(parts.Count == 0 ? $"{prefix}{api}" : $"{prefix}{api}?{string.Join("&", parts)}");
        }
    }
}
