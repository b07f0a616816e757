namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Subscription side of the sync progress events.
/// </summary>
public interface IRegisterSyncProgressEvents
{
    /// <summary>
    /// Raised with the progress of the running sync in percent (0 to 100).
    /// </summary>
    event Action<int> SyncProgressChanged;
}
