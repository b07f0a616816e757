using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Core;

/// <summary>
/// SignalR hub of the local data service, mapped at /ElementLanguageHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class ElementLanguageHub : Microsoft.AspNetCore.SignalR.Hub
{
}
