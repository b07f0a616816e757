using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace Caltevia.Empower.DataClient.Sync.UI;

/// <summary>
/// Upload balloon: a header and a message from its upload notification view model; a click closes it.
/// </summary>
public partial class FancyBalloon : UserControl
{
    public FancyBalloon()
    {
        InitializeComponent();
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        TaskbarIcon.GetParentTaskbarIcon(this)?.CloseBalloon();
    }
}
