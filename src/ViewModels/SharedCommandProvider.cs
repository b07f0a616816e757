using System.Diagnostics;
using System.IO.Abstractions;
using System.Windows;
using System.Windows.Input;
using caltevia.Common.Core.Logging;
using caltevia.Common.Wpf.Mvvm.Commands;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model.SyncState;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Events;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// The commands the tray panels share. Where a panel answers, a command raises the sync state that
/// shows it; every failure is logged and swallowed. Methods that touch WPF are kept apart from the
/// ones that only raise events.
/// </summary>
public class SharedCommandProvider
{
    private readonly IRaiseSyncStateEvents _raiseSyncStateEvents;
    private readonly IRaiseSyncUiEvents _raiseSyncUiEvents;
    private readonly ITokenHandler _tokenHandler;
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;
    private readonly ILogWrapper _logWrapper;

    public SharedCommandProvider(IRaiseSyncStateEvents raiseSyncStateEvents, IRaiseSyncUiEvents raiseSyncUiEvents,
        ITokenHandler tokenHandler, IServiceConfiguration serviceConfiguration, IApplicationInfo applicationInfo,
        IFileSystem fileSystem, ILogWrapper logWrapper)
    {
        _raiseSyncStateEvents = raiseSyncStateEvents;
        _raiseSyncUiEvents = raiseSyncUiEvents;
        _tokenHandler = tokenHandler;
        _serviceConfiguration = serviceConfiguration;
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
        _logWrapper = logWrapper;

        SyncCommand = Create(_raiseSyncStateEvents.RequestSync);
        SyncFromScratchCommand = Create(() => ClearSyncDirectory(true).DoNotAwait(_logWrapper));
        StartDiagnoseToolCommand = Create(StartDiagnoseTool);
        OpenConfigurationFolderCommand = Create(OpenConfigurationFolder);
        LogsCommand = Create(() => OpenFolder(Path.Combine(_applicationInfo.GetApplicationDataPath(global: false), "Logs", "Sync")));
        OpenFailedUploadsFolderCommand = Create(() => OpenFolder(Path.Combine(_serviceConfiguration.ActiveServerSyncDirectory, "Data", "Upload", "Failed")));
        ExitApplicationCommand = Create(() => RaiseState(SyncState.RunningConfirmExitRequest));
        ConfirmExitCommand = Create(ConfirmExit);
        ConfirmCancelCommand = Create(() => RaiseState(SyncState.NotRunningNoError));
        ExitCommand = Create(ShutdownApplication);
        FullApplicationResetRestartRequestCommand = Create(() => RaiseState(SyncState.RunningCleanupRequest));
        FullApplicationResetRestartCommand = Create(RestartWithFullReset);
        FullApplicationResetCancelCommand = Create(() => RaiseState(SyncState.NotRunningNoError));
        ClearLocalCacheRequestCommand = Create(() => RaiseState(SyncState.RunningClearRequest));
        ClearLocalCacheCommand = Create(() => ClearSyncDirectory(false).DoNotAwait(_logWrapper));
        ClearLocalCacheCancelCommand = Create(() => RaiseState(SyncState.NotRunningNoError));
        SignOutCommand = Create(SignOut);
        MinimizeSyncPopupCommand = Create(CloseTrayPopup);
        CloseMenuCommand = Create(_raiseSyncUiEvents.RaiseSettingsMenuCloseRequested);
    }

    /// <summary>Asks the sync scheduler to sync now.</summary>
    public ICommand SyncCommand { get; }

    /// <summary>Clears the active sync directory, then asks for a sync.</summary>
    public ICommand SyncFromScratchCommand { get; }

    /// <summary>Starts DiagnoseTool.exe from the program folder, when it is installed.</summary>
    public ICommand StartDiagnoseToolCommand { get; }

    /// <summary>Opens the folder of RemoteServiceConfig.xml (the local application data folder when none was found).</summary>
    public ICommand OpenConfigurationFolderCommand { get; }

    /// <summary>Opens the folder of the program's log (Logs/Sync, where no migration removes it).</summary>
    public ICommand LogsCommand { get; }

    /// <summary>Opens Data/Upload/Failed of the active sync directory.</summary>
    public ICommand OpenFailedUploadsFolderCommand { get; }

    /// <summary>Asks for confirmation to exit.</summary>
    public ICommand ExitApplicationCommand { get; }

    /// <summary>Shows the shutdown panel and shuts the program down.</summary>
    public ICommand ConfirmExitCommand { get; }

    /// <summary>Returns to the default panel.</summary>
    public ICommand ConfirmCancelCommand { get; }

    /// <summary>Shuts the program down.</summary>
    public ICommand ExitCommand { get; }

    /// <summary>Asks for confirmation of a full reset.</summary>
    public ICommand FullApplicationResetRestartRequestCommand { get; }

    /// <summary>Starts the program again with --FullReset and shuts this instance down.</summary>
    public ICommand FullApplicationResetRestartCommand { get; }

    /// <summary>Returns to the default panel.</summary>
    public ICommand FullApplicationResetCancelCommand { get; }

    /// <summary>Asks for confirmation to clear the local cache.</summary>
    public ICommand ClearLocalCacheRequestCommand { get; }

    /// <summary>Clears the active sync directory, then returns to the default panel.</summary>
    public ICommand ClearLocalCacheCommand { get; }

    /// <summary>Returns to the default panel.</summary>
    public ICommand ClearLocalCacheCancelCommand { get; }

    /// <summary>Deletes the stored token and shows the logged-out panel.</summary>
    public ICommand SignOutCommand { get; }

    /// <summary>Closes the tray popup.</summary>
    public ICommand MinimizeSyncPopupCommand { get; }

    /// <summary>Closes the settings menu.</summary>
    public ICommand CloseMenuCommand { get; }

    private ICommand Create(Action action)
    {
        return new RelayCommand(_ =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _logWrapper.Error(e);
            }
        });
    }

    private void RaiseState(SyncState syncState)
    {
        _raiseSyncStateEvents.RaiseSyncStateChanged(new SyncStateChangeNotification(syncState, false, 0));
    }

    private void SignOut()
    {
        _tokenHandler.DeleteToken();
        RaiseState(SyncState.NotRunningLoggedOut);
    }

    /// <summary>
    /// Deletes everything inside the active sync directory on a worker thread while the clearing
    /// panel shows; afterwards the default panel returns (and a sync is asked for when requested).
    /// </summary>
    private async Task ClearSyncDirectory(bool requestSync)
    {
        RaiseState(SyncState.RunningClearProcessing);
        try
        {
            await Task.Run(() =>
            {
                var directory = _serviceConfiguration.ActiveServerSyncDirectory;
                if (string.IsNullOrEmpty(directory) || !_fileSystem.Directory.Exists(directory))
                {
                    return;
                }

                foreach (var subdirectory in _fileSystem.Directory.GetDirectories(directory))
                {
                    _fileSystem.Directory.Delete(subdirectory, true);
                }

                foreach (var file in _fileSystem.Directory.GetFiles(directory))
                {
                    _fileSystem.File.Delete(file);
                }
            });
        }
        catch (Exception e)
        {
            _logWrapper.Error(e, "Clearing the local cache failed.");
            RaiseState(SyncState.NotRunningHarddriveError);
            return;
        }

        RaiseState(SyncState.NotRunningNoError);
        if (requestSync)
        {
            _raiseSyncStateEvents.RequestSync();
        }
    }

    private void OpenConfigurationFolder()
    {
        var configurationFile = _serviceConfiguration.ConfigurationFileDirectory;
        var folder = string.IsNullOrEmpty(configurationFile)
            ? _applicationInfo.GetApplicationDataPath(global: false)
            : Path.GetDirectoryName(configurationFile);
        // The folder is made when missing, so a missing configuration can be put there.
        _fileSystem.Directory.CreateDirectory(folder);
        OpenFolder(folder);
    }

    private void OpenFolder(string folder)
    {
        if (!_fileSystem.Directory.Exists(folder))
        {
            _logWrapper.Warn("The folder {0} does not exist.", folder);
            return;
        }

        Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
    }

    private void StartDiagnoseTool()
    {
        var tool = Path.Combine(AppContext.BaseDirectory, "DiagnoseTool.exe");
        if (!_fileSystem.File.Exists(tool))
        {
            _logWrapper.Warn("No diagnose tool is installed at {0}.", tool);
            return;
        }

        Process.Start(new ProcessStartInfo(tool) { UseShellExecute = true });
    }

    private void ConfirmExit()
    {
        RaiseState(SyncState.Shutdown);
        ShutdownApplication();
    }

    private void RestartWithFullReset()
    {
        // The new instance waits for this one to release the single-instance lock (Loader).
        Process.Start(Environment.ProcessPath, "--FullReset");
        ShutdownApplication();
    }

    private static void ShutdownApplication()
    {
        Application.Current.Shutdown();
    }

    private static void CloseTrayPopup()
    {
        var popup = App.CurrentApp?.NotifyIcon?.TrayPopupResolved;
        if (popup != null)
        {
            popup.IsOpen = false;
        }
    }
}
