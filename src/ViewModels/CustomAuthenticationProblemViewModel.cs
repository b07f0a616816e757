/*
 * Hosted control view model that only supplies the caption for a custom authentication problem.
 */
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels
{
    public class CustomAuthenticationProblemViewModel : HostedControlBaseViewModel
    {
        public override string Title => SyncResources.Sync_CustomAuthenticationControl_Caption;
    }
}
