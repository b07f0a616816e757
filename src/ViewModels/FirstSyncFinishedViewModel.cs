/*
 * Success view after a first sync whose accept command tells listeners the message was dismissed
 * and then closes the tray popup.
 */
using System.Windows.Input;
using caltevia.Common.Core.Logging;
using caltevia.Common.Wpf.Mvvm.Commands;
using Caltevia.Empower.DataClient.Sync.Events;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class FirstSyncFinishedViewModel : HostedControlBaseViewModel
{
    private readonly ILogWrapper _logWrapper;
    private readonly IRaiseSyncUiEvents _raiseSyncUiEvents;
    public override string Title => SyncResources.Sync_Title_Succeded;
    public ICommand AcceptMessageCommand { get; set; }

    public FirstSyncFinishedViewModel(ILogWrapper logWrapper, IRaiseSyncUiEvents raiseSyncUiEvents)
    {
        _logWrapper = logWrapper;
        _raiseSyncUiEvents = raiseSyncUiEvents;
        AcceptMessageCommand = new RelayCommand(AcceptMessage);
    }
    
    private void AcceptMessage(object obj)
    {
        try
        {
            // The event is raised before the popup closes; if raising throws, the popup stays open
            // and the error is only logged.
            _raiseSyncUiEvents.RaiseFirstSyncFinishedViewDismissed();
            CloseWindow();
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
        
    }

    private void CloseWindow()
    {
        // When the app has no notify icon, the null-conditional skips the assignment and nothing
        // is closed.
        App.CurrentApp.NotifyIcon?.TrayPopupResolved.IsOpen = false;   
    }

}
