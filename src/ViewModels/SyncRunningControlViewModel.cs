/*
 * Supplies the running-sync panel's title as a hosted control, reading it from the sync resources.
 */
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.EventHandlers;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Panel shown while the first sync runs.
/// </summary>
public class SyncRunningControlViewModel : HostedControlBaseViewModel
{
    public SyncRunningControlViewModel(IRegisterSyncProgressEvents registerSyncProgressEvents, ILogWrapper logWrapper)
    {
    }

    /// <summary>
    /// Read from the resources on each get rather than stored when the panel is made.
    /// </summary>
    public override string Title => SyncResources.Sync_Title_Running;
}
