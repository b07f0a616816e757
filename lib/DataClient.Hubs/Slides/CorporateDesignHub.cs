using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Slides;

/// <summary>
/// SignalR hub of the local data service, mapped at /CorporateDesignHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class CorporateDesignHub : Microsoft.AspNetCore.SignalR.Hub
{
}
