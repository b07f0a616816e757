namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// One shared instance carries the sync progress from the sync engine to the running panel.
/// </summary>
public class SyncProgressEvents : IRaiseSyncProgressEvents, IRegisterSyncProgressEvents
{
    public event Action<int> SyncProgressChanged;

    public void RaiseSyncProgressChanged(int percent) => SyncProgressChanged?.Invoke(percent);
}
