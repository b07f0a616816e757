namespace caltevia.empower.DataClient.Plugins.Shared.Tasks;

/// <summary>
/// Work running for a plug-in: its result and a way to cancel it. A proxy to it can cross
/// application domains.
/// </summary>
public class LongRunningPluginTask<T> : MarshalByRefObject
{
    private readonly CancellationTokenSource _cancellationTokenSource;

    public LongRunningPluginTask(Task<T> task, CancellationTokenSource cancellationTokenSource)
    {
        Task = task;
        _cancellationTokenSource = cancellationTokenSource;
    }

    public Task<T> Task { get; }

    public void Cancel() => _cancellationTokenSource.Cancel();
}
