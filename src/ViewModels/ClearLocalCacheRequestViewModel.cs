/*
 * Backs the hosted control that warns before the local cache is cleared. It exposes
 * caller-supplied confirm and cancel commands and asks to be collapsed when the window closes.
 */
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels
{
    public class ClearLocalCacheRequestViewModel : HostedControlBaseViewModel
    {
        public override string Title => SyncResources.Sync_ClearLocalCache_Warning;

        public override bool ShouldBeCollapsedOnWindowClosed => true;

        public ICommand ClearLocalCacheCommand { get; }
        public ICommand ClearLocalCacheCancelCommand { get; }

        public ClearLocalCacheRequestViewModel(ICommand clearLocalCacheCommand, ICommand clearLocalCacheCancelCommand)
        {
            ClearLocalCacheCommand = clearLocalCacheCommand;
            ClearLocalCacheCancelCommand = clearLocalCacheCancelCommand;
        }
    }
}
