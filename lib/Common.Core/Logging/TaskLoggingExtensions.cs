namespace caltevia.Common.Core.Logging;

/// <summary>
/// Fire-and-forget helpers for tasks whose failures must still be logged.
/// </summary>
public static class TaskLoggingExtensions
{
    /// <summary>
    /// Lets the task run on without awaiting it; a fault is logged through the given wrapper.
    /// </summary>
    public static void DoNotAwait(this Task task, ILogWrapper logWrapper)
    {
        task.ContinueWith(t => logWrapper.Error(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
    }
}
