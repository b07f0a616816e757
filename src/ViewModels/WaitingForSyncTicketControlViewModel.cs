using Caltevia.Empower.DataClient.RESTAccess.SyncQueuing;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Panel shown while the sync waits for its ticket from the server's queue. The ticket handler
/// offers nothing to show, so the panel carries only its texts.
/// </summary>
public class WaitingForSyncTicketControlViewModel : HostedControlBaseViewModel
{
    public WaitingForSyncTicketControlViewModel(ITicketHandler ticketHandler)
    {
    }

    public override string Title => SyncResources.Sync_WaitingForSync_Header;
}
