// Stand-in for the solution activation service, which activates the solutions configured on the
// server. Instead it logs that it activates nothing and returns.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.Sync.Shared.Activation;

/// <summary>
/// Activates nothing.
/// </summary>
public class SolutionActivationService : ISolutionActivationService
{
    private readonly ILogWrapper _logWrapper;

    public SolutionActivationService(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task Activate()
    {
        _logWrapper.Info("Solution activation stand-in: no solution is activated.");

        return Task.CompletedTask;
    }
}
