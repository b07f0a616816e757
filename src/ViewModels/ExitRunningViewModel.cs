/*
 * Exit prompt that exposes one injected exit command under the exit-application title. It keeps
 * the base setting, so closing the window does not collapse it.
 */
#nullable enable
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class ExitRunningViewModel : HostedControlBaseViewModel
{
    public ExitRunningViewModel(ICommand exitCommand)
    {
        ExitCommand = exitCommand;
    }
    public ICommand ExitCommand { get; }

    public override string Title => SyncResources.Sync_ExitApplication_Title;
}
