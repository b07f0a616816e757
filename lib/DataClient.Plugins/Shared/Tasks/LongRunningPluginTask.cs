namespace caltevia.empower.DataClient.Plugins.Shared.Tasks;

/// <summary>
/// Starts work for a plug-in that the plug-in may cancel.
/// </summary>
public static class LongRunningPluginTask
{
    /// <summary>
    /// Runs the work at once with a cancellation source of its own.
    /// </summary>
    public static LongRunningPluginTask<T> Start<T>(Func<CancellationTokenSource, Task<T>> work)
    {
        var cancellationTokenSource = new CancellationTokenSource();

        return new LongRunningPluginTask<T>(work(cancellationTokenSource), cancellationTokenSource);
    }
}
