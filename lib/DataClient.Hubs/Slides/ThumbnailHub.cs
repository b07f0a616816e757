using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Slides;

/// <summary>
/// SignalR hub of the local data service, mapped at /ThumbnailHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class ThumbnailHub : Microsoft.AspNetCore.SignalR.Hub
{
}
