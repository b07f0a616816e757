/*
 * Notification whose values are fixed at construction and stored as given; BalloonTime gets no
 * range check.
 */
namespace Caltevia.Empower.DataClient.Shared.Model.SyncState;

/// <summary>
/// Immutable sync state change notification.
/// </summary>
public class SyncStateChangeNotification : ISyncStateChangeNotification
{
    public SyncStateChangeNotification(Enums.SyncState syncState, bool showPopup, int balloonTime)
    {
        SyncState = syncState;
        ShowPopup = showPopup;
        BalloonTime = balloonTime;
    }

    public Enums.SyncState SyncState { get; }

    public bool ShowPopup { get; }

    public int BalloonTime { get; }
}
