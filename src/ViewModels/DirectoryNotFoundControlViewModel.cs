/*
 * Failure view shown when the sync directory cannot be found; it offers the injected sync command
 * again and names the configured directory.
 */
#nullable enable
using System.Windows.Input;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class DirectoryNotFoundControlViewModel : HostedControlBaseViewModel
{
    private readonly IServiceConfiguration _serviceConfiguration;

    public DirectoryNotFoundControlViewModel(ICommand syncCommand, IServiceConfiguration serviceConfiguration)
    {
        _serviceConfiguration = serviceConfiguration;
        SyncCommand = syncCommand;
    }


    public ICommand SyncCommand { get; }

    public override string Title => SyncResources.Sync_Title_Failed;

    /// <summary>
    /// The resource text receives the active sync directory as its first argument and a line break
    /// as its second.
    /// </summary>
    public string DetailText => string.Format(SyncResources.Sync_DirectoryNotFound_Detail, _serviceConfiguration.ActiveServerSyncDirectory, Environment.NewLine);
}
