/*
 * Failure view with two injected commands, one opening the configuration folder and one restarting
 * sync, under the shared failed title; it holds no other state.
 */
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class MissingConfigurationViewModel : HostedControlBaseViewModel
{
    public MissingConfigurationViewModel(ICommand openConfigurationFolderCommand, ICommand restartSyncCommand)
    {
        OpenConfigurationFolderCommand = openConfigurationFolderCommand;
        RestartSyncCommand = restartSyncCommand;
    }

    public ICommand OpenConfigurationFolderCommand { get; }
    public ICommand RestartSyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
