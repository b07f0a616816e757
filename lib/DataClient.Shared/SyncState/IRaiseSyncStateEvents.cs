using Caltevia.Empower.DataClient.Shared.Model.SyncState;

namespace Caltevia.Empower.DataClient.Shared.SyncState;

/// <summary>
/// Publishes sync state changes and sync requests.
/// </summary>
public interface IRaiseSyncStateEvents
{
    /// <summary>
    /// Tells every listener that the sync state changed.
    /// </summary>
    void RaiseSyncStateChanged(ISyncStateChangeNotification notification);

    /// <summary>
    /// Asks the sync scheduler to start a sync now.
    /// </summary>
    void RequestSync();
}
