using System.Windows.Input;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.AccessContracts.Dispatchers;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Settings part shown while a user is signed in; offers to sign out. The user dispatcher offers
/// nothing to show.
/// </summary>
public class SyncLoggedInControlViewModel
{
    public SyncLoggedInControlViewModel(ICommand signOutCommand, IUserDispatcher userDispatcher, ILogWrapper logWrapper)
    {
        SignOutCommand = signOutCommand;
    }

    public ICommand SignOutCommand { get; }
}
