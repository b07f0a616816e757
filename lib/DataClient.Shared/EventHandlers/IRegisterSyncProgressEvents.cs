namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Subscription side of the sync progress events.
/// </summary>
public interface IRegisterSyncProgressEvents
{
}
