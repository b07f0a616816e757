using System.Windows.Input;
using caltevia.Common.Core.Logging;
using caltevia.Common.Wpf.Mvvm.Commands;
using caltevia.Common.Wpf.Mvvm.ViewModels.Base;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.EventHandlers;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Events;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// The frame of the tray popup: exit, minimize and the settings menu, the failed-uploads hint,
/// and the popup's visibility passed on as a sync UI event.
/// </summary>
public class SyncControlViewModel : ViewModelBase
{
    private readonly ILogWrapper _logWrapper;
    private readonly IRaiseSyncUiEvents _raiseSyncUiEvents;
    private bool _isMenuOpen;
    private bool _hasFailedUploads;
    private bool _areSecretFunctionsVisible;

    public SyncControlViewModel(ICommand exitApplicationCommand, ICommand minimizeSyncPopupCommand, ICommand closeMenuCommand,
        ILogWrapper logWrapper, IRegisterUploadEvents registerUploadEvents, IRegisterSyncUiEvents registerSyncUiEvents,
        IRaiseSyncUiEvents raiseSyncUiEvents, IRegisterSyncStateEvents registerSyncStateEvents,
        IServiceConfiguration serviceConfiguration)
    {
        _logWrapper = logWrapper;
        _raiseSyncUiEvents = raiseSyncUiEvents;
        ExitApplicationCommand = exitApplicationCommand;
        MinimizeSyncPopupCommand = minimizeSyncPopupCommand;
        CloseMenuCommand = closeMenuCommand;
        ToggleSecretFunctionsCommand = new RelayCommand(_ => ToggleSecretFunctions());

        registerSyncUiEvents.SettingsMenuCloseRequested += () => IsMenuOpen = false;
        // A new panel is hidden behind an open menu, so any state change closes the menu.
        registerSyncStateEvents.SyncStateChanged += (_, _) => IsMenuOpen = false;
        registerUploadEvents.UploadFailed += _ => HasFailedUploads = true;
        HasFailedUploads = AnyFailedUpload(serviceConfiguration);
        ObserveTrayPopup();
    }

    public ICommand ExitApplicationCommand { get; }
    public ICommand MinimizeSyncPopupCommand { get; }
    public ICommand CloseMenuCommand { get; }

    /// <summary>Shows or hides the secret functions of the settings menu.</summary>
    public ICommand ToggleSecretFunctionsCommand { get; }

    /// <summary>Whether the settings menu is open; opening it raises SettingsMenuOpening.</summary>
    public bool IsMenuOpen
    {
        get => _isMenuOpen;
        set
        {
            if (value == _isMenuOpen)
            {
                return;
            }

            _isMenuOpen = value;
            RaisePropertyChanged();
            if (value)
            {
                _raiseSyncUiEvents.RaiseSettingsMenuOpening();
            }
        }
    }

    /// <summary>True when an upload failed, now or in an earlier run (Data/Upload/Failed holds folders).</summary>
    public bool HasFailedUploads
    {
        get => _hasFailedUploads;
        private set
        {
            _hasFailedUploads = value;
            RaisePropertyChanged();
        }
    }

    private void ToggleSecretFunctions()
    {
        _areSecretFunctionsVisible = !_areSecretFunctionsVisible;
        _raiseSyncUiEvents.RaiseSecretFunctionsVisibilityChanged(_areSecretFunctionsVisible);
    }

    private bool AnyFailedUpload(IServiceConfiguration serviceConfiguration)
    {
        try
        {
            var failedFolder = Path.Combine(serviceConfiguration.ActiveServerSyncDirectory, "Data", "Upload", "Failed");
            return Directory.Exists(failedFolder) && Directory.EnumerateDirectories(failedFolder).Any();
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
            return false;
        }
    }

    private void ObserveTrayPopup()
    {
        var popup = App.CurrentApp?.NotifyIcon?.TrayPopupResolved;
        if (popup == null)
        {
            return;
        }

        popup.Opened += (_, _) => _raiseSyncUiEvents.RaiseSyncWindowVisibilityChanged(true);
        popup.Closed += (_, _) => _raiseSyncUiEvents.RaiseSyncWindowVisibilityChanged(false);
    }
}
