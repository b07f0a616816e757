using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;

namespace caltevia.empower.DataClient.Hubs.Mails;

/// <summary>
/// SignalR hub of the local data service, mapped at /MailsCustomizingHub. Only callers authenticated by the
/// JWT bearer scheme connect.
/// </summary>
[Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
public class MailsCustomizingHub : Microsoft.AspNetCore.SignalR.Hub
{
}
