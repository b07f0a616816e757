using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.DebugTools;

/// <summary>
/// SignalR hub of the local data service, mapped at /DiagnosticsHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class DiagnosticsHub : Microsoft.AspNetCore.SignalR.Hub
{
}
