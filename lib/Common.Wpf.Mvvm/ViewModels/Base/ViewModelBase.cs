using caltevia.Common.Core;

namespace caltevia.Common.Wpf.Mvvm.ViewModels.Base;

/// <summary>
/// Base class of the view models.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
}
