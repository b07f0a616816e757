namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Publishing side of the sync progress events, for the sync engine; the stand-in engine reports none.
/// </summary>
public interface IRaiseSyncProgressEvents
{
}
