using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Failure panel shown when the user has no invitation, offering a retry through the sync command.
/// </summary>
public class UserNotValidProblemControlViewModel : HostedControlBaseViewModel
{
    public UserNotValidProblemControlViewModel(ICommand syncCommand)
    {
        SyncCommand = syncCommand;
    }

    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
