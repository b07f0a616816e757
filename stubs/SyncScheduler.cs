// Stand-in for the sync scheduler, which syncs with the server at intervals and on request.
// Instead it syncs nothing: 10 seconds after start, then every 15 minutes and on each sync
// request, it raises the sync states of a run (Starting, Running, NotRunningNoError).
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model.SyncState;
using Caltevia.Empower.DataClient.Shared.SyncState;

namespace Caltevia.Empower.DataClient.Service.Sync;

/// <summary>
/// Raises the sync states of a run without syncing.
/// </summary>
public class SyncScheduler : IDisposable
{
    private static readonly TimeSpan FirstRunDelay = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(15);
    private static readonly TimeSpan StepDelay = TimeSpan.FromSeconds(1);

    private readonly IRaiseSyncStateEvents _raiseSyncStateEvents;
    private readonly IRegisterSyncStateEvents _registerSyncStateEvents;
    private readonly ILogWrapper _logWrapper;
    private readonly Timer _timer;
    private int _running;

    /// <summary>
    /// The first run waits, so the tray is listening when its states come.
    /// </summary>
    public SyncScheduler(IRaiseSyncStateEvents raiseSyncStateEvents, IRegisterSyncStateEvents registerSyncStateEvents, ILogWrapper logWrapper)
    {
        _raiseSyncStateEvents = raiseSyncStateEvents;
        _registerSyncStateEvents = registerSyncStateEvents;
        _logWrapper = logWrapper;
        _logWrapper.Info("Sync scheduler stand-in: nothing is synced; runs only raise their sync states.");

        _registerSyncStateEvents.SyncRequested += OnSyncRequested;
        _timer = new Timer(_ => Run().DoNotAwait(_logWrapper), null, FirstRunDelay, Interval);
    }

    public void Dispose()
    {
        _registerSyncStateEvents.SyncRequested -= OnSyncRequested;
        _timer.Dispose();
    }

    private void OnSyncRequested() => Run().DoNotAwait(_logWrapper);

    /// <summary>
    /// A run that comes while one is going is dropped.
    /// </summary>
    private async Task Run()
    {
        if (Interlocked.Exchange(ref _running, 1) == 1)
        {
            return;
        }

        try
        {
            Raise(SyncState.Starting);
            await Task.Delay(StepDelay);
            Raise(SyncState.Running);
            await Task.Delay(StepDelay);
            Raise(SyncState.NotRunningNoError);
        }
        finally
        {
            Interlocked.Exchange(ref _running, 0);
        }
    }

    private void Raise(SyncState syncState) =>
        _raiseSyncStateEvents.RaiseSyncStateChanged(new SyncStateChangeNotification(syncState, false, 0));
}
