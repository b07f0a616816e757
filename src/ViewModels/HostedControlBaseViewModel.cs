using caltevia.Common.Wpf.Mvvm.ViewModels.Base;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
/// <summary>
/// Base for every screen hosted in the tray window. Each subclass provides the title shown in the
/// header.
/// </summary>
public abstract class HostedControlBaseViewModel : ViewModelBase
{
    public abstract string Title { get; }
    //Defines, if a message should be closed by clicking on the icon / x 
    public virtual bool ShouldBeCollapsedOnWindowClosed => false;
}
