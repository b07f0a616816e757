using System.Windows.Input;
using caltevia.Common.Core.Logging;
using caltevia.Common.Wpf.Mvvm.ViewModels.Base;
using caltevia.empower.DataClient.AccessContracts.Service;
using Caltevia.Empower.DataClient.RESTAccess.AutoDiscovery;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model.SyncState;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Events;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// The settings menu of the tray popup: exit, logs, sync from scratch, full reset and clear cache;
/// with the secret functions, the configured servers and their online state.
/// </summary>
public class SyncSettingsViewModel : ViewModelBase
{
    private readonly ILogWrapper _logWrapper;
    private bool _areSecretFunctionsVisible;
    private bool _isLoggedOut;

    public SyncSettingsViewModel(ICommand exitApplicationCommand, ICommand logsCommand, ICommand syncFromScratchCommand,
        ICommand fullApplicationResetRestartRequestCommand, ICommand clearLocalCacheRequestCommand,
        IServiceConfiguration serviceConfiguration, IWebEndpointChecker webEndpointChecker,
        Func<DbFileProviderType, ISyncIndexService> createSyncIndexService, ILogWrapper logWrapper,
        IRaiseSyncStateEvents raiseSyncStateEvents, IRegisterSyncStateEvents registerSyncStateEvents,
        IRegisterSyncUiEvents registerSyncUiEvents, IAutoDiscovery autoDiscovery, bool isOnlineMode)
    {
        _logWrapper = logWrapper;
        ExitApplicationCommand = exitApplicationCommand;
        LogsCommand = logsCommand;
        SyncFromScratchCommand = syncFromScratchCommand;
        FullApplicationResetRestartRequestCommand = fullApplicationResetRestartRequestCommand;
        ClearLocalCacheRequestCommand = clearLocalCacheRequestCommand;
        HasLocalCache = !isOnlineMode;
        ServerEndpoints = CreateServerEndpoints(serviceConfiguration, webEndpointChecker);
        registerSyncStateEvents.SyncStateChanged += OnSyncStateChanged;
    }

    public ICommand ExitApplicationCommand { get; }
    public ICommand LogsCommand { get; }
    public ICommand SyncFromScratchCommand { get; }
    public ICommand FullApplicationResetRestartRequestCommand { get; }
    public ICommand ClearLocalCacheRequestCommand { get; }

    /// <summary>False in online mode, where there is no local cache to clear.</summary>
    public bool HasLocalCache { get; }

    /// <summary>The configured servers; the active one is the default.</summary>
    public IReadOnlyList<ServerEndpointViewModel> ServerEndpoints { get; }

    public bool AreSecretFunctionsVisible
    {
        get => _areSecretFunctionsVisible;
        set
        {
            _areSecretFunctionsVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>True after signing out, until a sync runs again.</summary>
    public bool IsLoggedOut
    {
        get => _isLoggedOut;
        private set
        {
            _isLoggedOut = value;
            RaisePropertyChanged();
        }
    }

    private IReadOnlyList<ServerEndpointViewModel> CreateServerEndpoints(IServiceConfiguration serviceConfiguration, IWebEndpointChecker webEndpointChecker)
    {
        try
        {
            var activeServerName = serviceConfiguration.GetActiveServerEndpoint()?.ServerName;
            return serviceConfiguration.GetServerEndpoints(ConfigCacheMode.Local)
                .Select(e => new ServerEndpointViewModel(e, e.ServerName == activeServerName, webEndpointChecker, _logWrapper))
                .ToList();
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
            return new List<ServerEndpointViewModel>();
        }
    }

    private void OnSyncStateChanged(object sender, ISyncStateChangeNotification notification)
    {
        if (notification.SyncState == SyncState.NotRunningLoggedOut)
        {
            IsLoggedOut = true;
        }
        else if (notification.SyncState is SyncState.Running or SyncState.RunningSyncFirstRun)
        {
            IsLoggedOut = false;
        }
    }
}
