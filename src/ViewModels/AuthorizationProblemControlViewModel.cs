/*
 * Supplies the hosted control shown after a failed sync. It carries the failure title and two
 * caller-supplied commands, one to retry sync and one to open the configuration folder.
 */
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels
{
    public class AuthorizationProblemControlViewModel : HostedControlBaseViewModel
    {
        public override string Title => SyncResources.Sync_Title_Failed;
	
        public ICommand SyncCommand { get; }
        public ICommand OpenConfigurationFolderCommand { get; }
        
	    public AuthorizationProblemControlViewModel(ICommand syncCommand, ICommand openConfigurationFolderCommand)
        {
            SyncCommand = syncCommand;
            OpenConfigurationFolderCommand = openConfigurationFolderCommand;
        }
    }
}
