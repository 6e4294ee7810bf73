// Stand-in for the host contract library's models (namespace Plugin.Shared.Models): what the picking export sends and reads.
namespace Plugin.Shared.Models
{
    /// <summary>The answer of an API call: its data, or why it failed.</summary>
    public class ApiResponse
    {
        public bool IsSuccess { get; set; }
        public string? ErrorMessage { get; set; }
    }

    public class ApiResponse<T> : ApiResponse
    {
        public T? Data { get; set; }
    }

    /// <summary>One picking job: an order for one sold-to customer with the quantity of each item.</summary>
    public class PickingRequestModel
    {
        public string ReferenceNumber { get; set; } = string.Empty;
        public dynamic? SoldToAddress { get; set; }
        public string OrderType { get; set; } = string.Empty;
        public string OrderNumber { get; set; } = string.Empty;
        public Dictionary<string, int> QuantityList { get; set; } = [];
    }
}
