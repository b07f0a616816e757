// Stand-in for the health checker, which checks at intervals that the sync can reach its server.
// Instead it logs that it checks nothing and returns.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.Service.Contracts.Sync;

/// <summary>
/// Checks nothing.
/// </summary>
public class HealthChecker : IHealthChecker
{
    private readonly ILogWrapper _logWrapper;

    public HealthChecker(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task StartTimer()
    {
        _logWrapper.Info("Health checker stand-in: the server is not checked.");

        return Task.CompletedTask;
    }
}
