// Stand-in for the sync ticket handler, which asks the server for a ticket when syncs are queued
// there. Instead it logs, when made, that it asks for none.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.RESTAccess.SyncQueuing;

/// <summary>
/// Requests no tickets.
/// </summary>
public class TicketHandler : ITicketHandler
{
    public TicketHandler(ILogWrapper logWrapper)
    {
        logWrapper.Info("Sync ticket handler stand-in: no tickets are requested.");
    }
}
