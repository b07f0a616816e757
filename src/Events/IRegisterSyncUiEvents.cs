using System;

namespace Caltevia.Empower.DataClient.Sync.Events;

/// <summary>
///     Interface to describe how to register at sync ui events
/// </summary>
public interface IRegisterSyncUiEvents
{
    /// <summary>
    ///     Event that is fired when the progress ui should close the settings menu
    /// </summary>
    event Action SettingsMenuCloseRequested;

    /// <summary>
    ///     Fired when secret functions are shown or hide
    /// </summary>
    event Action<bool> SecretFunctionsVisibilityChanged;

    /// <summary>
    ///     Fired when first sync finished view is closed
    /// </summary>
    event Action FirstSyncFinishedViewDismissed;

    /// <summary>
    ///     Fired when settings menu is opened
    /// </summary>
    event Action SettingsMenuOpening;

    /// <summary>
    /// Fired when sync window is opened / closed
    /// </summary>
    event Action<bool> SyncWindowVisibilityChanged;
}
