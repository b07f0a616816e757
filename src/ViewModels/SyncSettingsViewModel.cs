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
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IRaiseSyncStateEvents _raiseSyncStateEvents;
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
        _serviceConfiguration = serviceConfiguration;
        _raiseSyncStateEvents = raiseSyncStateEvents;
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

    /// <summary>The configured servers; the active one is the default, and choosing another makes it the active one.</summary>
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
            var entries = serviceConfiguration.GetServerEndpoints(ConfigCacheMode.Local)
                .Select(e => new ServerEndpointViewModel(e, e.ServerName == activeServerName, webEndpointChecker, _logWrapper))
                .ToList();
            entries.ForEach(e => e.DefaultServerSet += OnDefaultServerSet);
            return entries;
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
            return new List<ServerEndpointViewModel>();
        }
    }

    /// <summary>
    /// Makes the chosen server the active one, then syncs it. When the configuration cannot be written,
    /// the failure is logged and the active server stays as it was.
    /// </summary>
    private void OnDefaultServerSet(object sender, EventArgs e)
    {
        var chosen = (ServerEndpointViewModel)sender;
        try
        {
            _serviceConfiguration.SetActiveServer(chosen.ServerEndpoint.ServerName);
        }
        catch (Exception exception)
        {
            _logWrapper.Error(exception, "The server {0} could not be made the default.", chosen.ServerEndpoint.ServerName);
            return;
        }

        foreach (var entry in ServerEndpoints)
        {
            entry.IsDefault = entry == chosen;
        }

        _raiseSyncStateEvents.RequestSync();
        RequeryCommands();
    }

    /// <summary>
    /// Kept apart because it touches WPF: IsDefault has no change notification, so the commands are requeried.
    /// </summary>
    private static void RequeryCommands() => CommandManager.InvalidateRequerySuggested();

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
