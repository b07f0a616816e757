namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Publishing side of the sync progress events, used by the sync engine.
/// </summary>
public interface IRaiseSyncProgressEvents
{
    /// <summary>
    /// Reports the progress of the running sync in percent (0 to 100).
    /// </summary>
    void RaiseSyncProgressChanged(int percent);
}
