using System.Windows.Input;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Panel shown before the first sync ever ran, offering to start it. The registry accessor is
/// taken but nothing of it is shown.
/// </summary>
public class SyncNotStartedViewModel : HostedControlBaseViewModel
{
    public SyncNotStartedViewModel(ICommand syncCommand, IRegistryAccessor registryAccessor)
    {
        SyncCommand = syncCommand;
    }

    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_SyncNotStarted_Header;
}
