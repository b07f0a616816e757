namespace caltevia.empower.DataClient.Plugins.Shared.Tasks;

/// <summary>
/// Starts work for a plug-in.
/// </summary>
public static class LongRunningPluginTask
{
    /// <summary>
    /// Runs the work at once; nothing cancels it, so its token never fires.
    /// </summary>
    public static LongRunningPluginTask<T> Start<T>(Func<CancellationToken, Task<T>> work)
        => new(work(CancellationToken.None));
}
