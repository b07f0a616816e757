using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using H.NotifyIcon;

namespace Caltevia.Empower.DataClient.Sync.Balloons.Views;

/// <summary>
///     Interaction logic for SimpleMessageBalloon.xaml
/// </summary>
[SuppressMessage("FxCop", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
public partial class SimpleMessageBalloon
{
    /// <summary>
    ///     Property that contains balloon text.
    /// </summary>
    public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register(
        "BalloonText",
        typeof(string),
        typeof(SimpleMessageBalloon),
        new FrameworkPropertyMetadata(""));

    /// <summary>
    ///     Whether it's currently in closing state (and ignores any mouse events).
    /// </summary>
    private bool _isClosing;

    /// <summary>
    /// Balloon text
    /// </summary>
    public string BalloonText
    {
        get => (string)GetValue(BalloonTextProperty);
        set => SetValue(BalloonTextProperty, value);
    }

    /// <summary>
    ///     Initializes the control.
    /// </summary>
    public SimpleMessageBalloon()
    {
        InitializeComponent();
        // Attaches the handler for the routed closing event so the fade-out can run before the
        // popup is removed.
        TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
    }

    /// <summary>
    ///     Handles the balloon close animation.
    ///     Needed since the TaskbarIcon does not support actually waiting for the
    ///     animation to finish before removing the baloon's popup from the visual tree.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event arguments.</param>
    private void OnBalloonClosing(object sender, RoutedEventArgs e)
    {
        // Marking it handled stops TaskbarIcon from closing the popup at once; closing is left to
        // the end of the fade-out storyboard.
        e.Handled = true; // suppresses TaskbarIcon's internal application of the BalloonClosingEvent
        _isClosing = true; // suppresses tooltip popup as long as the balloon uses the fade-out animation 
    }

    /// <summary>
    ///     Closes the popup once the fade-out animation completes.
    /// </summary>
    private void OnFadeOutCompleted(object sender, EventArgs e)
    {
        // Assumes the balloon is hosted directly in a Popup; any other parent makes this cast
        // throw.
        var popup = (Popup)Parent;
        popup.IsOpen = false;
    }

    /// <summary>
    /// Close balloon
    /// </summary>
    private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only works while the balloon sits under a TaskbarIcon; CloseBalloon raises the closing
        // event that starts the fade-out.
        var taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
        taskbar.CloseBalloon();
    }

    /// <summary>
    /// Hover for balloon.
    /// </summary>
    private void grid_MouseEnter(object sender, MouseEventArgs e)
    {
        // Once closing has begun, hovering must not restart the close timer, or the fading balloon
        // could be kept alive.
        if (_isClosing)
        {
            return;
        }

        // Hover restarts the close timer, keeping the balloon open while the pointer is over it.
        TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
    }
}
