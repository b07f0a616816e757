namespace Caltevia.Empower.DataClient.RESTAccess.SyncQueuing;

/// <summary>
/// Asks the server for a ticket when syncs are queued there.
/// </summary>
public interface ITicketHandler
{
}
