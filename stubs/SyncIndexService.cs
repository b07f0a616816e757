// Stand-in for the sync index service of one local database, which tracks what was synced.
// Instead it logs, when made, that it keeps no index.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// Keeps no index.
/// </summary>
public class SyncIndexService : ISyncIndexService
{
    public SyncIndexService(DbFileProviderType dbFileProviderType, ILogWrapper logWrapper)
    {
        logWrapper.Info("Sync index service stand-in for database {0}: no index is kept.", dbFileProviderType);
    }
}
