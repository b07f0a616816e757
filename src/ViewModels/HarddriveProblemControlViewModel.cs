/*
 * Failure view that, like the general problem view, carries the failed title and exposes only its
 * injected sync command.
 */
#nullable enable
using System.Windows.Input;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class HarddriveProblemControlViewModel : HostedControlBaseViewModel
{
    public HarddriveProblemControlViewModel(ICommand syncCommand)
    {
        SyncCommand = syncCommand;
    }
    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
