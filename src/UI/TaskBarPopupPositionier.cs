/*
 * Places the tray popup against the bottom-right corner of the work area and opens it, then can
 * close it with a dispatcher timer. Any exception along the way is logged, not thrown.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using caltevia.Common.Core.Logging;
using H.NotifyIcon;

namespace Caltevia.Empower.DataClient.Sync.UI;

/// <summary>
/// Opens the tray popup above the notification area (bottom right of the work area) and, for a
/// balloon time above 0, closes it again after that many milliseconds.
/// </summary>
public class TaskBarPopupPositionier
{
    private readonly TaskbarIcon _taskbarIcon;
    private readonly int _balloonTime;
    private readonly ILogWrapper _logWrapper;

    public TaskBarPopupPositionier(TaskbarIcon taskbarIcon, int balloonTime, ILogWrapper logWrapper)
    {
        _taskbarIcon = taskbarIcon;
        _balloonTime = balloonTime;
        _logWrapper = logWrapper;
    }

    public void PositionAndShowPopup()
    {
        try
        {
            var popup = _taskbarIcon.TrayPopupResolved;
            if (popup?.Child == null)
            {
                return;
            }

            // Measuring with unbounded space fills DesiredSize before layout, so the offsets below
            // use the content's natural width and height.
            popup.Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var workArea = SystemParameters.WorkArea;
            popup.Placement = PlacementMode.AbsolutePoint;
            // For a work area ending at 1920×1040 and a 300×200 child, the popup's top-left corner
            // goes to (1620, 840).
            popup.HorizontalOffset = workArea.Right - popup.Child.DesiredSize.Width;
            popup.VerticalOffset = workArea.Bottom - popup.Child.DesiredSize.Height;
            popup.IsOpen = true;

            if (_balloonTime > 0)
            {
                // A DispatcherTimer repeats, so the handler stops it before closing the popup and
                // it fires only once.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_balloonTime) };
                timer.Tick += (_, _) =>
                {
                    timer.Stop();
                    popup.IsOpen = false;
                };
                timer.Start();
            }
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
    }
}
