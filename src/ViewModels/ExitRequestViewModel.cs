#nullable enable
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Asks the user to confirm quitting, and collapses when the window is closed.
/// </summary>
public class ExitRequestViewModel : HostedControlBaseViewModel
{

    
    public ExitRequestViewModel(ICommand confirmExitCommand, ICommand cancelCommand)
    {
        ConfirmExitCommand = confirmExitCommand; 
        ConfirmCancelCommand = cancelCommand;
    }
    public override string Title => SyncResources.Sync_ExitApplication_Title;
    /// <summary>
    /// Dismissing the popup counts as cancelling the exit request.
    /// </summary>
    public override bool ShouldBeCollapsedOnWindowClosed => true;

    public ICommand ConfirmExitCommand { get; }
    public ICommand ConfirmCancelCommand { get; }
}
