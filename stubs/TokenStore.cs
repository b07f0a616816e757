// Stand-in for the token store, which keeps the user's tokens between runs.
// Instead it logs, when made, that it keeps none.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.RESTAccess.Token;

namespace Caltevia.Empower.DataClient.Sync.Token;

/// <summary>
/// Keeps no tokens.
/// </summary>
public class TokenStore : ITokenStore
{
    public TokenStore(ILogWrapper logWrapper)
    {
        logWrapper.Trace("Token store stand-in: no tokens are kept.");
    }
}
