using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Core;

/// <summary>
/// SignalR hub of the local data service, mapped at /LibraryElementHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class LibraryElementHub : Microsoft.AspNetCore.SignalR.Hub
{
}
