namespace Caltevia.Empower.DataClient.Shared.Model.SyncState;

/// <summary>
/// A change of the sync state, with how the tray should present it.
/// </summary>
public interface ISyncStateChangeNotification
{
    /// <summary>
    /// The new state.
    /// </summary>
    Enums.SyncState SyncState { get; }

    /// <summary>
    /// Whether the tray popup opens to show the state's panel.
    /// </summary>
    bool ShowPopup { get; }

    /// <summary>
    /// Milliseconds the opened popup stays open; 0 keeps it open until the user closes it.
    /// </summary>
    int BalloonTime { get; }
}
