namespace Caltevia.Empower.DataClient.Sync.Events;

/// <summary>
///     Interface to describe how to sync ui events
/// </summary>
public interface IRaiseSyncUiEvents
{
    /// <summary>
    ///     Send a message to close settings menu
    /// </summary>
    void RaiseSettingsMenuCloseRequested();

    /// <summary>
    ///     Sen a message that indicates that secret functions are (de)activated
    /// </summary>
    void RaiseSecretFunctionsVisibilityChanged(bool isActivated);

    /// <summary>
    ///     Send a message that the first sync finished view was dismissed
    /// </summary>
    void RaiseFirstSyncFinishedViewDismissed();

    /// <summary>
    ///     Send a message that the settings menu is opening
    /// </summary>
    void RaiseSettingsMenuOpening();

    /// <summary>
    ///     Send a message to indicates that sync window is opened/closed
    /// </summary>
    void RaiseSyncWindowVisibilityChanged(bool isVisible);
}
