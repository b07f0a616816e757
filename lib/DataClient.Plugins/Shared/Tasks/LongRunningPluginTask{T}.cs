namespace caltevia.empower.DataClient.Plugins.Shared.Tasks;

/// <summary>
/// Work running for a plug-in, and its result.
/// </summary>
public class LongRunningPluginTask<T>
{
    public LongRunningPluginTask(Task<T> task)
    {
        Task = task;
    }

    public Task<T> Task { get; }
}
