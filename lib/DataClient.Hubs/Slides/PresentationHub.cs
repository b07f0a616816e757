using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Slides;

/// <summary>
/// SignalR hub of the local data service, mapped at /PresentationHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class PresentationHub : Microsoft.AspNetCore.SignalR.Hub
{
}
