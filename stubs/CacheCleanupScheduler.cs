// Stand-in for the cache cleanup scheduler, which clears outdated cached files at intervals.
// Instead it logs, when made, that it cleans nothing.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.Service.Sync;

/// <summary>
/// Cleans nothing.
/// </summary>
public class CacheCleanupScheduler
{
    public CacheCleanupScheduler(ILogWrapper logWrapper)
    {
        logWrapper.Info("Cache cleanup scheduler stand-in: no cache is cleaned.");
    }
}
