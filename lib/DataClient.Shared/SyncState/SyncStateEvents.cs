using Caltevia.Empower.DataClient.Shared.Model.SyncState;

namespace Caltevia.Empower.DataClient.Shared.SyncState;

/// <summary>
/// One shared instance carries the sync state events from the raisers to the listeners; handlers
/// run on the raiser's thread.
/// </summary>
public class SyncStateEvents : IRaiseSyncStateEvents, IRegisterSyncStateEvents
{
    public event EventHandler<ISyncStateChangeNotification> SyncStateChanged;

    public event Action SyncRequested;

    public void RaiseSyncStateChanged(ISyncStateChangeNotification notification)
    {
        SyncStateChanged?.Invoke(this, notification);
    }

    public void RequestSync()
    {
        SyncRequested?.Invoke();
    }
}
