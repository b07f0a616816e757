using caltevia.Common.Wpf.Mvvm.ViewModels.Base;

namespace Caltevia.Empower.DataClient.Sync.Balloons.ViewModels;

/// <summary>
///     View model for a balloon that has a message and header text
/// </summary>
public class SimpleMessageBalloonViewModel : ViewModelBase
{
    /// <summary>
    ///     Balloon Header
    /// </summary>
    private string _header;

    /// <summary>
    ///     Balloon Message
    /// </summary>
    private string _message;

    /// <summary>
    ///     Balloon Header
    /// </summary>
    public string Header
    {
        get => _header;
        // Raises a change notification on every set, even when the value is unchanged.
        set
        {
            _header = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    ///     Balloon Message
    /// </summary>
    public string Message
    {
        get => _message;
        // Raises a change notification on every set, even when the value is unchanged.
        set
        {
            _message = value;
            RaisePropertyChanged();
        }
    }
}
