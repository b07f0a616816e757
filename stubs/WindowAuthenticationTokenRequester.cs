// Stand-in for the token requester of operating-system (integrated) sign-in, which asks the
// server for a token with the user's logon. Instead it logs, when made, that it asks for none.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.RESTAccess.Token.WindowsAuthentication;

/// <summary>
/// Requests no tokens.
/// </summary>
public class WindowAuthenticationTokenRequester : ITokenRequester
{
    public WindowAuthenticationTokenRequester(ILogWrapper logWrapper)
    {
        logWrapper.Info("Integrated sign-in token requester stand-in: no token is requested.");
    }
}
