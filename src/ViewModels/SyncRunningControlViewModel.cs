using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.EventHandlers;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Panel shown while the first sync runs; follows the sync progress events.
/// </summary>
public class SyncRunningControlViewModel : HostedControlBaseViewModel
{
    private readonly ILogWrapper _logWrapper;
    private int _progress;

    public SyncRunningControlViewModel(IRegisterSyncProgressEvents registerSyncProgressEvents, ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
        registerSyncProgressEvents.SyncProgressChanged += OnSyncProgressChanged;
    }

    public override string Title => SyncResources.Sync_Title_Running;

    /// <summary>Progress of the running sync in percent.</summary>
    public int Progress
    {
        get => _progress;
        private set
        {
            _progress = value;
            RaisePropertyChanged();
        }
    }

    private void OnSyncProgressChanged(int percent)
    {
        try
        {
            Progress = Math.Clamp(percent, 0, 100);
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
    }
}
