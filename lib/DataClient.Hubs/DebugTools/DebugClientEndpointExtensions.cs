using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;

namespace caltevia.empower.DataClient.Hubs.DebugTools;

/// <summary>
/// Hub discovery for debug clients.
/// </summary>
public static class DebugClientEndpointExtensions
{
    /// <summary>
    /// Maps GET /DebugClient/Hubs, which answers with a JSON array of the paths of every hub
    /// mapped on <paramref name="routes"/>, e.g. ["/SettingsHub", ...]. The list is taken at
    /// request time, so hubs mapped after this call are listed too. <paramref name="app"/> is not
    /// needed for that.
    /// </summary>
    public static void PublishForDebugClient(this IEndpointRouteBuilder routes, IApplicationBuilder app)
    {
        routes.MapGet("/DebugClient/Hubs", context =>
        {
            // Each hub has a connection endpoint and a negotiate endpoint; only the first is listed.
            var hubPaths = routes.DataSources
                .SelectMany(source => source.Endpoints)
                .OfType<RouteEndpoint>()
                .Where(endpoint => endpoint.Metadata.GetMetadata<HubMetadata>() != null
                    && endpoint.Metadata.GetMetadata<NegotiateMetadata>() == null)
                .Select(endpoint => "/" + endpoint.RoutePattern.RawText.TrimStart('/'))
                .ToList();

            return context.Response.WriteAsJsonAsync(hubPaths);
        });
    }
}
