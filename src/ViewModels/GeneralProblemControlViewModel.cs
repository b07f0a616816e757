/*
 * Failure view with the generic failed title that exposes only the sync command passed in by its
 * creator.
 */
#nullable enable
using System.Windows.Input;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class GeneralProblemControlViewModel : HostedControlBaseViewModel
{
    public GeneralProblemControlViewModel(ICommand syncCommand)
    {
        SyncCommand = syncCommand;
    }
    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;
}
