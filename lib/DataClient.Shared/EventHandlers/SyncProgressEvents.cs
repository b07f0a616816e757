namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// One shared instance joins the sync engine to the running panel.
/// </summary>
public class SyncProgressEvents : IRaiseSyncProgressEvents, IRegisterSyncProgressEvents
{
}
