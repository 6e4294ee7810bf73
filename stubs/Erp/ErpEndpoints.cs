// ERP stand-in: the HTTP endpoint of the ERP gateway, PATCH/GET api/garp/{sessionId}. In the namespace of
// WebApplication so that the host needs no using for it.
using Erp;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Microsoft.AspNetCore.Builder;

public static class ErpEndpoints
{
    /// <summary>Maps the ERP gateway: the body of a PATCH is a packet, the answer body is the answer packet;
    /// a GET asks for the next packet of a report run.</summary>
    public static void MapErp(this IEndpointRouteBuilder app)
    {
        var server = new ErpServer(ErpData.Load(Path.Combine(AppContext.BaseDirectory, "Data")));
        app.MapMethods("/api/garp/{sessionId}", ["PATCH", "GET"], async (string sessionId, HttpRequest request) =>
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            return Results.Bytes(server.Handle(sessionId, body.ToArray()), "application/octet-stream");
        });
    }
}
