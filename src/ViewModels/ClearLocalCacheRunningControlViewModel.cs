/*
 * Hosted control view model that only supplies the title shown while the local cache is cleared.
 */
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels
{
    public class ClearLocalCacheRunningControlViewModel : HostedControlBaseViewModel
    {
        public override string Title => SyncResources.Sync_ClearLocalCache_Running;
    }
}
