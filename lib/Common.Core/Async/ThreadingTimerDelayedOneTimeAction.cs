namespace caltevia.Common.Core.Async;

/// <summary>
/// DelayedOneTimeAction on a System.Threading.Timer. The action is posted to the given
/// synchronization context, or runs on the timer thread when there is none.
/// </summary>
public class ThreadingTimerDelayedOneTimeAction : DelayedOneTimeAction
{
    private readonly TimeSpan _delay;
    private readonly Action _action;
    private readonly SynchronizationContext _synchronizationContext;
    private readonly Timer _timer;

    public ThreadingTimerDelayedOneTimeAction(TimeSpan delay, Action action, SynchronizationContext synchronizationContext)
    {
        _delay = delay;
        _action = action;
        _synchronizationContext = synchronizationContext;
        _timer = new Timer(_ => Run());
    }

    public override void Start()
    {
        _timer.Change(_delay, Timeout.InfiniteTimeSpan);
    }

    private void Run()
    {
        if (_synchronizationContext == null)
        {
            _action();
            return;
        }

        _synchronizationContext.Post(_ => _action(), null);
    }
}
