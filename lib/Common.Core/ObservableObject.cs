using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core;

/// <summary>
/// Base class for objects that notify bindings about property changes.
/// </summary>
public abstract class ObservableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
