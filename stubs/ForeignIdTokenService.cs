// Stand-in for the token service of custom (foreign id) sign-in, which gets a token for an
// identity from another system. Instead it logs, when made, that it gets none.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.RESTAccess.Token;

namespace Caltevia.Empower.DataClient.Sync.Token;

/// <summary>
/// Gets no tokens.
/// </summary>
public class ForeignIdTokenService : ITokenService
{
    public ForeignIdTokenService(ILogWrapper logWrapper)
    {
        logWrapper.Info("Foreign id token service stand-in: no token is requested.");
    }
}
