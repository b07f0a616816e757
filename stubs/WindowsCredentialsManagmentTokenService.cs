// Stand-in for the token service that keeps tokens in the operating system's credential manager.
// Instead it logs, when made, that it keeps none.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.RESTAccess.Token.WindowsAuthentication;

/// <summary>
/// Keeps no tokens.
/// </summary>
public class WindowsCredentialsManagmentTokenService : ITokenService
{
    public WindowsCredentialsManagmentTokenService(ILogWrapper logWrapper)
    {
        logWrapper.Info("Credential manager token service stand-in: no token is kept.");
    }
}
