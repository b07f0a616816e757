#nullable enable
using System.Windows.Input;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Title has no setter and is never assigned, so it stays null.
/// </summary>
public class LoggedOutViewModel : HostedControlBaseViewModel
{
    public LoggedOutViewModel(ICommand syncFromScratchCommand)
    {
        SyncFromScratchCommand = syncFromScratchCommand;
    }
    public override string Title { get; }
    public ICommand SyncFromScratchCommand { get; }
}
