using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Failure screen for a network problem, offering a retry and the diagnose tool.
/// </summary>
public class NetworkProblemControlViewModel : HostedControlBaseViewModel
{
    public NetworkProblemControlViewModel(ICommand syncCommand, ICommand startDiagnoseToolCommand)
    {
        SyncCommand = syncCommand;
        StartDiagnoseToolCommand = startDiagnoseToolCommand;
    }
    
    public ICommand SyncCommand { get; }
    public ICommand StartDiagnoseToolCommand { get; }

    public override string Title => SyncResources.Sync_DefaultView_NoConnection;
}
