// Stand-in for the server auto-discovery, which finds the servers this client may sync with.
// Instead it logs, when made, that it finds none.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.RESTAccess.AutoDiscovery;

/// <summary>
/// Discovers nothing.
/// </summary>
public class ServerAutoDiscovery : IAutoDiscovery
{
    public ServerAutoDiscovery(ILogWrapper logWrapper)
    {
        logWrapper.Info("Auto-discovery stand-in: no servers are discovered.");
    }
}
