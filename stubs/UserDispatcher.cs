// Stand-in for the user dispatcher, which asks the server about the signed-in user.
// Instead it logs, when made, that it asks nothing.
using caltevia.Common.Core.Logging;

namespace caltevia.empower.DataClient.AccessContracts.Dispatchers;

/// <summary>
/// Asks the server nothing.
/// </summary>
public class UserDispatcher : IUserDispatcher
{
    public UserDispatcher(ILogWrapper logWrapper)
    {
        logWrapper.Info("User dispatcher stand-in: no user data is requested.");
    }
}
