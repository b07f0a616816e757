using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Constructor parameter shares the property's name, so "this." is required to assign the property.
/// </summary>
public class NetworkProblemControlViewModel : HostedControlBaseViewModel
{
    public NetworkProblemControlViewModel(ICommand syncCommand, ICommand StartDiagnoseToolCommand)
    {
        SyncCommand = syncCommand;
        this.StartDiagnoseToolCommand = StartDiagnoseToolCommand;
    }
    
    public ICommand SyncCommand { get; }
    public ICommand StartDiagnoseToolCommand { get; }

    public override string Title => SyncResources.Sync_DefaultView_NoConnection;
}
