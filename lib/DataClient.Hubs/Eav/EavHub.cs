using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Eav;

/// <summary>
/// SignalR hub of the local data service, mapped at /EavHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class EavHub : Microsoft.AspNetCore.SignalR.Hub
{
}
