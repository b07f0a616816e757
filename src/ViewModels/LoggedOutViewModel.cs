#nullable enable
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Shown after signing out; its sync from scratch signs in again, hence the sign-in title.
/// </summary>
public class LoggedOutViewModel : HostedControlBaseViewModel
{
    public LoggedOutViewModel(ICommand syncFromScratchCommand)
    {
        SyncFromScratchCommand = syncFromScratchCommand;
    }
    public override string Title => SyncResources.Sync_Login_Title;
    public ICommand SyncFromScratchCommand { get; }
}
