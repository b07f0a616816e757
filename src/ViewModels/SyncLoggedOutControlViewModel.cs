using System.Windows.Input;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Settings part shown after signing out; offers a sync from scratch, which signs in again.
/// </summary>
public class SyncLoggedOutControlViewModel
{
    public SyncLoggedOutControlViewModel(ICommand syncFromScratchCommand)
    {
        SyncFromScratchCommand = syncFromScratchCommand;
    }

    public ICommand SyncFromScratchCommand { get; }
}
