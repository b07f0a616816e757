using System;

namespace Caltevia.Empower.DataClient.Sync.Events;

/// <summary>
///     Event implementation for publishing sync ui events
/// </summary>
public class SyncUiEvents : IRaiseSyncUiEvents, IRegisterSyncUiEvents
{
    /// <summary>
    ///     Raised when user asks to close the settings menu
    /// </summary>
    public event Action SettingsMenuCloseRequested;

    /// <summary>
    ///     Raised when user activates secret functions
    /// </summary>
    public event Action<bool> SecretFunctionsVisibilityChanged;

    /// <summary>
    ///     Raised when the first sync finished view is dismissed
    /// </summary>
    public event Action FirstSyncFinishedViewDismissed;

    /// <summary>
    ///     Fired when settings menu is opening
    /// </summary>
    public event Action SettingsMenuOpening;

    /// <summary>
    ///     Fired when sync window is opened / closed
    /// </summary>
    public event Action<bool> SyncWindowVisibilityChanged;

    /// <inheritdoc />
    public void RaiseSettingsMenuCloseRequested()
    {
        // Each Raise method does nothing when no one subscribes, and runs handlers on the caller's
        // thread.
        SettingsMenuCloseRequested?.Invoke();
    }

    /// <inheritdoc />
    public void RaiseSecretFunctionsVisibilityChanged(bool isActivated)
    {
        SecretFunctionsVisibilityChanged?.Invoke(isActivated);
    }

    /// <inheritdoc />
    public void RaiseFirstSyncFinishedViewDismissed()
    {
        FirstSyncFinishedViewDismissed?.Invoke();
    }

    /// <inheritdoc />
    public void RaiseSettingsMenuOpening()
    {
        SettingsMenuOpening?.Invoke();
    }

    /// <inheritdoc />
    public void RaiseSyncWindowVisibilityChanged(bool isVisible)
    {
        SyncWindowVisibilityChanged?.Invoke(isVisible);
    }
}
