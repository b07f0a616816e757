using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Core;

/// <summary>
/// SignalR hub of the local data service, mapped at /LockingHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class LockingHub : Microsoft.AspNetCore.SignalR.Hub
{
}
