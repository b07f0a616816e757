/*
 * Holds a replaceable ViewModelLocator and raises a property change each time a locator is
 * assigned.
 */
using caltevia.Common.Core;

namespace Caltevia.Empower.DataClient.Sync.IoC;

public class ViewModelLocatorProvider : ObservableObject
{
    private ViewModelLocator _locator;

    public ViewModelLocator Locator
    {
        get => _locator;
        set
        {
            _locator = value;
            // Raised after the field is stored so listeners read the new locator; assigning the
            // same instance again still notifies.
            RaisePropertyChanged();
        }
    }
}
