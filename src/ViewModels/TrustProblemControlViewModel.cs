using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Failure panel shown when the server's certificate is not trusted, offering a retry through the sync command.
/// </summary>
public class TrustProblemControlViewModel : HostedControlBaseViewModel
{
    public TrustProblemControlViewModel(ICommand syncCommand)
    {
        SyncCommand = syncCommand;
    }

    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
