// Stand-in for the web endpoint checker, which asks a server for its interface version.
// Instead it asks nothing and reports no version (null), as for a server that does not answer.
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;

namespace Caltevia.Empower.DataClient.Sync;

/// <summary>
/// Reports every endpoint as not answering.
/// </summary>
public class WebEndpointChecker : IWebEndpointChecker
{
    private readonly ILogWrapper _logWrapper;

    public WebEndpointChecker(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task<Version> GetApiVersion(IServerEndpoint serverEndpoint)
    {
        _logWrapper.Info("Web endpoint checker stand-in: {0} is not asked for its version.", serverEndpoint?.ServerName);

        return Task.FromResult<Version>(null);
    }
}
