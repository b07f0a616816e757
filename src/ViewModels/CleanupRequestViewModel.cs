/*
 * Backs the hosted control that asks for a full application reset. It shows the cleanup message as
 * its title and exposes caller-supplied restart and cancel commands. Its
 * ShouldBeCollapsedOnWindowClosed override returns true, unlike a view model that keeps the base
 * value.
 */
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels
{
    public class CleanupRequestViewModel : HostedControlBaseViewModel
    {
        public override string Title => SyncResources.Cleanup_Message1;

        public override bool ShouldBeCollapsedOnWindowClosed => true;
        
        public ICommand FullApplicationResetRestartCommand { get; }
        
        public ICommand FullApplicationResetCancelCommand { get; }

        public CleanupRequestViewModel(ICommand fullApplicationResetRestartCommand, ICommand fullApplicationResetCancelCommand)
        {
            FullApplicationResetRestartCommand = fullApplicationResetRestartCommand;
            FullApplicationResetCancelCommand = fullApplicationResetCancelCommand;
        }
    }
}
