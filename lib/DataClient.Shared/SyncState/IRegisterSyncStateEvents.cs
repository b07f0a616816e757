using Caltevia.Empower.DataClient.Shared.Model.SyncState;

namespace Caltevia.Empower.DataClient.Shared.SyncState;

/// <summary>
/// Subscription side of the sync state events.
/// </summary>
public interface IRegisterSyncStateEvents
{
    /// <summary>
    /// Raised when the sync state changed.
    /// </summary>
    event EventHandler<ISyncStateChangeNotification> SyncStateChanged;

    /// <summary>
    /// Raised when a sync is asked for now; the sync scheduler listens.
    /// </summary>
    event Action SyncRequested;
}
