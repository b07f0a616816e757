using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Failure panel shown when the server refused the user, offering a retry through the sync command.
/// </summary>
public class UnauthorizedControlViewModel : HostedControlBaseViewModel
{
    public UnauthorizedControlViewModel(ICommand syncCommand)
    {
        SyncCommand = syncCommand;
    }

    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
